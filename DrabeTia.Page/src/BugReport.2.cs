/*
 * Emails a crash report for an exception through an SMTP client per send. TrySend forms the subject
 * from a report ID, takes its body from MakeBody, and sends the message. The report ID is the MD5
 * hex digest, from CaculateMD5, of the stack trace followed by "Time:" and the server time.
 * MakeBody writes fixed "Key:value" lines joined by CRLF. Every failure is absorbed, by a log
 * entry or a fallback value, so a crash handler can call in without its own try.
 */
using Hevo.Core;
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using Hevo.Core.DataModel;
using System.Security.Cryptography;
using DrabeTia.Util;
using Hevo.Core.Operations;
using Hevo.Core.Protocols;

namespace DrabeTia.Page
{
    public class BugReport
    {
        /// <summary>
        /// Hashes the UTF-16 (Encoding.Unicode) bytes of the input and returns the 16-byte digest
        /// as 32 uppercase hex digits. If anything throws, it returns a fixed string instead.
        /// </summary>
        public static string CaculateMD5(string source_string)
        {
            try
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                //md5哈希计算，输入字节，输出长度为16字节的数组
                byte[] t = md5.ComputeHash(Encoding.Unicode.GetBytes(source_string));
                //将MD5字节数组各数字拼接，加上横线"-"
                string des = BitConverter.ToString(t);
                // BitConverter writes "0F-A1-…", which is 47 characters for 16 bytes, and removing
                // the dashes leaves "0FA1…" with 32 characters.
                string result = string.Join("",des.Split('-'));
                return result;
            }catch (Exception)
            {
                // The fallback holds no dash, so the split and join leave it as it is, and every
                // failed hash returns this same value.
                string f = "111111";
                var e= string.Join("",f.Split('-'));
                return e + "AABBCCDDEEFFGGHHIIGG";
            }
        }
        /// <summary>
        /// Holds the server host. TrySend builds a separate client on this host for each send and
        /// sets its options before sending.
        /// </summary>
        private static SmtpClient smtp_client { get; } = new SmtpClient("mail.bugreport.example");
        /// <summary>
        /// A null exception throws inside the try and ends as the log entry, so no mail is sent.
        /// </summary>
        public static void TrySend(Exception exception, string uploadString)
        {
            try
            {
                var content = string.Empty;
                if (!string.IsNullOrEmpty(exception.Message))
                {
                    content = exception.Message;
                }
                content += exception.StackTrace;

                // The ID uses the server's time rather than the local clock.
                var currentTime = DataCenter.Current.ServerTimeV2;
                string realTime = $"Time:{currentTime}";
                //报错id，用栈跟踪和时间转MD5
                var body = MakeBody(exception, "");
                // The body's second line is its ReportId line, so the subject carries the same ID.
                string reportId = body.Split(new[] { "\r\n" }, StringSplitOptions.None)[1];
                MailAddress from = new MailAddress("bugreport@bugreport.example", "bugreport");
                MailAddress to = new MailAddress("bugreport@bugreport.example");
                MailMessage message = new MailMessage(from, to);
                // Gives, for example, "[ReportId:<32 hex>][hevo][1.0.0]".
                message.Subject = "[" + reportId + "]" + "[hevo]" + "[1.0.0]";
                message.BodyEncoding = System.Text.Encoding.UTF8;
                message.Body = body;
                // These 3000 ms also bound the wait further down.
                var client = new SmtpClient(smtp_client.Host);
                client.Timeout = 3000;                
                client.EnableSsl = true;
                client.Port = 25;
                client.UseDefaultCredentials = false;
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                client.Credentials = new NetworkCredential("bugreport", "<SMTP_PASSWORD>");
                var task = client.SendMailAsync(message);
                // Blocks for at most about 3 seconds. If the delay finishes first, the send goes
                // on unobserved. WaitAny does not rethrow a faulted send, so SMTP errors never
                // reach the catch below.
                Task.WaitAny(task, Task.Delay(client.Timeout));
            }
            catch (Exception)
            {
                Logger.Info("发送bugreport异常", true);
            }
        }

        /// <summary>
        /// Returns twelve lines in a fixed order, beginning "MailVersion:Ver4", then "ReportId:…"
        /// and "UserID:…", and ending with "callstack:…".
        /// </summary>
        public static string MakeBody(Exception exception,string uploadString)
        {
            var mailversion = "MailVersion:Ver4";
            var currentTime = DataCenter.Current.ServerTimeV2;
            string realTime = $"Time:{currentTime}";
            //报错id，用栈跟踪和时间转MD5
            string reportId = "ReportId:" + CaculateMD5(exception.StackTrace + realTime);
            string userId = "";
            // If the user ID can't be read, the line stays "UserID:" and the report is still
            // built.
            try
            {
                userId = ApplicationHelpers.GetUserID();
            }
            catch (Exception)
            {
            }

            string customerId = "UserID:" + userId;
            string productname = "ProductName:hevo";
            string productversion = "ProductVersion:" + HealthReport.GetExeVersion();
            var exceptioncode = $"ExceptionCode:{exception.HResult}";
            var exceptiontype = $"ExceptionType:{exception.GetType()}";
            var exceptionaddress = $"ExceptionAddress:LR";
            if (string.IsNullOrEmpty(uploadString))
                uploadString = "";
            
            string callstackstring = exception.StackTrace;
            // The message goes in front of the trace only when it is non-empty. An exception that
            // was never thrown has a null trace, which gives "callstack:" followed by the message
            // alone, or nothing.
            if (!string.IsNullOrEmpty(exception.Message))
            {
                callstackstring = exception.Message + exception.StackTrace;
            }
            string callstack = "callstack:" + callstackstring;
            string computername = "ComputerName:" + Environment.MachineName;
            string clrversion = $"CLRVersion:{Environment.Version}";

            return string.Join("\r\n", mailversion,
                reportId,
                customerId,
                productname,
                productversion,
                realTime,
               exceptioncode,
               exceptiontype,
               exceptionaddress,
               clrversion,
               computername,
               callstack
               );
        }
    }
}
