using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace DrabeTia.Tests
{
    // DrabeTia.B2BApp's Linux platform services over the native libraries (lib/*.so stand-ins): the RSA encryption of
    // the B2B login request, the machine details the request carries, and the SIGSEGV handler kept
    // around CEF's start. The classes are internal to DrabeTia.B2BApp, so they are reached by name.
    public class NativeTests
    {
        private static readonly Assembly B2BApp = Assembly.Load("DrabeTia.B2BApp");

        private static object Create(string name) =>
            Activator.CreateInstance(B2BApp.GetType("DrabeTia.B2BApp.B2BCore.Linux." + name, true), true);

        private static object Call(object target, string method, params object[] args) =>
            (target as Type ?? target.GetType()).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                .Invoke(target is Type ? null : target, args);

        [Fact]
        public void Hcrypt_EncryptsLoginPasswordsWithServerKey()
        {
            var hcrypt = Create("X11HcryptApi");
            using var rsa = RSA.Create(1024);
            var key = rsa.ExportSubjectPublicKeyInfo();
            var keyPtr = Marshal.AllocHGlobal(key.Length);
            var outPtr = Marshal.AllocHGlobal(512);
            Marshal.Copy(key, 0, keyPtr, key.Length);
            try
            {
                Assert.Equal(0, Call(hcrypt, "HcryptInit"));
                var create = new object[] { 1, IntPtr.Zero };
                Assert.Equal(0, Call(hcrypt, "PkcCreate", create));
                var ctx = (IntPtr)create[1];
                Assert.Equal(0, Call(hcrypt, "PkcCtrl", ctx, 1, key.Length, keyPtr, IntPtr.Zero, IntPtr.Zero));

                // Longer than one RSA block (117 bytes), so it goes in two.
                string pwdInfo = "wt_jymm=密码-" + new string('x', 60) + "&lg_tradepwd=" + new string('x', 60) + "&lg_commpwd=&wt_txmm=&dynpwd=&dynpwd2=";
                int length = Encoding.UTF8.GetByteCount(pwdInfo);
                var small = new object[] { ctx, pwdInfo, length, outPtr, 128, 1 };
                Assert.Equal(-2, Call(hcrypt, "PkcEncrypt", small));
                Assert.Equal(256, small[4]);

                var enc = new object[] { ctx, pwdInfo, length, outPtr, 512, 1 };
                Assert.Equal(0, Call(hcrypt, "PkcEncrypt", enc));
                var cipher = new byte[(int)enc[4]];
                Marshal.Copy(outPtr, cipher, 0, cipher.Length);
                var plain = cipher.Chunk(128).SelectMany(block => rsa.Decrypt(block, RSAEncryptionPadding.Pkcs1)).ToArray();
                Assert.Equal(pwdInfo, Encoding.UTF8.GetString(plain));
                Call(hcrypt, "PkcDestroy", ctx);
            }
            finally
            {
                Marshal.FreeHGlobal(keyPtr);
                Marshal.FreeHGlobal(outPtr);
            }
        }

        [Fact]
        public void HardInfo_ReadsThisMachine()
        {
            var info = Call(Create("X11HardInfoApi"), "GetHardwareInfo");
            string Field(string name) => (string)info.GetType().GetField(name).GetValue(info);

            Assert.Equal(Dns.GetHostName(), Field("ComputerName"));
            Assert.NotEmpty(Field("OSName"));
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                var mac = nic.GetPhysicalAddress().GetAddressBytes();
                if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && mac.Length == 6)
                {
                    Assert.Contains(string.Join("-", mac.Select(b => b.ToString("X2"))), Field("AllMACAddress"));
                }
            }
        }

        [Fact]
        public void SigsegHandler_RuntimeHandlerBackAfterRestore()
        {
            var handler = B2BApp.GetType("DrabeTia.B2BApp.B2BCore.Linux.X11SigsegHandler", true);
            Call(handler, "SaveSigsegvHandler");
            Call(handler, "RestoreSigsegvHandler");
            string none = null;
            Assert.Throws<NullReferenceException>(() => none.Length);
        }
    }
}
