/*
 * Converts a hex string to bytes, taking two digits per byte.
 */
using System;

namespace Syleren.Identity.Client.Application.Auth.V1
{
    public static class HevoUtil
    {
        public static byte[] HexStringToBytes(string hexString)
        {
            var result = hexString;
            // An odd length gets a leading zero, so abc becomes 0abc and gives 0x0A, 0xBC; any
            // non-hex character makes Convert.ToByte throw.
            if (result.Length % 2 != 0)
            {
                result = "0" + result;
            }
            byte[] bytes = new byte[result.Length / 2];
            for (int i = 0; i < result.Length / 2; i++)
            {
                bytes[i] = Convert.ToByte(result.Substring(i * 2, 2), 16);
            }
            return bytes;
        }
    }
}
