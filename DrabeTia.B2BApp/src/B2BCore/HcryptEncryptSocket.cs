/*
 * The B2B login's encrypted request to a TCP auth centre. Frames on the connection are a 4-byte
 * little-endian length and that many bytes. The centre first sends its RSA public key (DER); the
 * client sends the request fields (GBK text), then the passwords behind a fresh AES-128 session
 * key ("sessionkey=<hex>&" + the password fields), RSA-encrypted with the centre's key through
 * libhcrypt (pkcEncrypt, PKCS#1 v1.5, in blocks); the centre's reply frame is returned as it came
 * and HcryptBentchSession decrypts it with the session key. Any failure gives null.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Privotec.Core.Protocols;

namespace DrabeTia.B2BApp.B2BCore
{
    static class HcryptEncryptSocket
    {
        const int PkcRsa = 1, PkcLoadPublicKey = 1, PkcKeySize = 3, PkcPaddingPkcs1 = 1;
        const int TimeOutMilliseconds = 10000;

        /// <summary>The platform's crypto library (set by the platform manager).</summary>
        public static IHcrypt Hcrypt { get; set; }

        public static async Task<byte[]> StartSendDataTask(IPEndPoint ipEnd, string otherInfo, string pwdInfo)
        {
            try
            {
                using var cts = new CancellationTokenSource(TimeOutMilliseconds);
                using var client = new TcpClient();
                await client.ConnectAsync(ipEnd, cts.Token);
                var stream = client.GetStream();
                var publicKey = await ReadFrame(stream, cts.Token);
                var sessionKey = RandomNumberGenerator.GetBytes(16);
                var secret = Encrypt(publicKey, $"sessionkey={Convert.ToHexString(sessionKey)}&{pwdInfo}");
                if (secret == null)
                {
                    return null;
                }
                await WriteFrame(stream, PrivotecHelper.GbkEncoding.GetBytes(otherInfo), cts.Token);
                await WriteFrame(stream, secret, cts.Token);
                var reply = await ReadFrame(stream, cts.Token);
                HcryptBentchSession.SessionKey = sessionKey;
                return reply;
            }
            catch (Exception ex)
            {
                Logger.Error($"{ipEnd} 认证请求失败: {ex.Message}");
                return null;
            }
        }

        static byte[] Encrypt(byte[] publicKey, string text)
        {
            Hcrypt.HcryptInit();
            IntPtr ctx = IntPtr.Zero;
            if (Hcrypt.PkcCreate(PkcRsa, ref ctx) != 0)
            {
                return null;
            }
            IntPtr key = Marshal.AllocHGlobal(publicKey.Length), output = IntPtr.Zero;
            try
            {
                Marshal.Copy(publicKey, 0, key, publicKey.Length);
                if (Hcrypt.PkcCtrl(ctx, PkcLoadPublicKey, publicKey.Length, key, IntPtr.Zero, IntPtr.Zero) != 0)
                {
                    Logger.Error("认证中心公钥无效");
                    return null;
                }
                int blockSize = Hcrypt.PkcCtrl(ctx, PkcKeySize, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                int length = Encoding.UTF8.GetByteCount(text);
                int outLength = (length / (blockSize - 11) + 1) * blockSize;
                output = Marshal.AllocHGlobal(outLength);
                if (Hcrypt.PkcEncrypt(ctx, text, length, output, ref outLength, PkcPaddingPkcs1) != 0)
                {
                    Logger.Error("认证请求加密失败");
                    return null;
                }
                var result = new byte[outLength];
                Marshal.Copy(output, result, 0, outLength);
                return result;
            }
            finally
            {
                Marshal.FreeHGlobal(key);
                if (output != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(output);
                }
                Hcrypt.PkcDestroy(ctx);
            }
        }

        internal static async Task WriteFrame(Stream stream, byte[] data, CancellationToken token)
        {
            await stream.WriteAsync(BitConverter.GetBytes(data.Length), token);
            await stream.WriteAsync(data, token);
        }

        internal static async Task<byte[]> ReadFrame(Stream stream, CancellationToken token)
        {
            var head = new byte[4];
            await stream.ReadExactlyAsync(head, token);
            int length = BitConverter.ToInt32(head);
            if (length < 0 || length > 1 << 20)
            {
                throw new InvalidDataException("bad frame length " + length);
            }
            var data = new byte[length];
            await stream.ReadExactlyAsync(data, token);
            return data;
        }
    }
}
