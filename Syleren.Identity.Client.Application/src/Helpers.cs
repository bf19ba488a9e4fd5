/*
 * Static helpers for the request code: a seconds counter, a random digit string, the
 * character-wise XOR used by password encryption, and the argument check that the protocol methods
 * run first.
 */
using Syleren.Identity.Client.Application.Contracts.Request;
using System;
using System.Text;

namespace Syleren.Identity.Client.Application.Contracts
{
    public static class Helpers
    {
        public static long DateTimeToUnixTimeStamp(DateTime date_time)
        {
            // Subtraction ignores Kind, so this counts seconds from 1970-01-01 08:00 on
            // date_time's own clock: 1970-01-01 09:00 gives 3600, and earlier dates give negative
            // values.
            DateTime start_time = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
            return (long)(date_time - start_time).TotalSeconds;
        }
        /// <summary>
        /// 获取随机字符座位
        /// </summary>
        public static string GetCord()
        {
            StringBuilder sb = new StringBuilder();
            Random random = new Random();
            for (int i = 1; i < 10; i++)
            {
                // Pass i draws from [i*10, i*10+9], so the result is nine two-digit numbers, 18
                // digits in all, whose leading digits run 1 to 9 in order.
                sb.Append(random.Next(i * 10, (i + 1) * 10));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 异或操作
        /// </summary>
        public static string HandleXOR(string msg, string key)
        {
            int msgLen = msg.Length;
            int keyLen = key.Length;
            if (msgLen <= 0 || keyLen <= 0)
            {
                return "";
            }
            var bytes = new byte[msg.Length];
            for (int i = 0; i < msgLen; i++)
            {
                // key needs at least msg's length or key[i] throws, and a XOR result over 255
                // makes ToByte throw; bytes over 127 decode as '?'. For example, 'A' (65) ^ 'B'
                // (66) gives byte 3.
                bytes[i] = Convert.ToByte(msg[i] ^ key[i]);
            }
            //返回异或后解码出来的字符串s
            return Encoding.ASCII.GetString(bytes);
        }

        public static void Validate<T>(T req) where T : class
        {
            if (req == null)
            {
                throw new ArgumentNullException(nameof(req));
            }
            // Only AuthRequestBase types get the host check; other classes, such as an ability or
            // a service, are checked for null only.
            if (req is AuthRequestBase authRequest)
            {
                authRequest.Validate();
            }
        }
    }
}
