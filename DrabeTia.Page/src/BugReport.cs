/*
 * Turns an exception into a crash-report email and sends it over SMTP. TrySend builds the subject
 * from the report ID of the body MakeBody builds, and sends through a client built for each send.
 * MakeBody builds the ID by hashing the stack trace plus the current server time with CaculateMD5.
 * Failures while building the message or starting the send are caught and logged, so calling
 * TrySend from an error path does not throw.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Util;
using System;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace DrabeTia.Page
{
    /// <summary>
    /// BugReport
    /// </summary>
    public class BugReport
    {
        /// <summary>
        /// Holds the server host. TrySend builds a separate client on this host for each send and
        /// sets its settings before sending.
        /// </summary>
        private static SmtpClient smtp_client { get; } = new SmtpClient(Smtp("Host") ?? "mail.bugreport.example");

        /// <summary>The Smtp section of Appsettings.xml (Host, Port, EnableSsl); null where it is not set.</summary>
        private static string Smtp(string key) => Privotec.Util.ConfigurationManager.Configuration?["Smtp:" + key];

        /// <summary>
        /// Hashes the UTF-16 bytes of the text and returns the digest as 32 uppercase hex digits.
        /// For example, BitConverter gives "9E-10-…" and removing the dashes leaves "9E10…".
        /// </summary>
        public static string CaculateMD5(string source_string)
        {
            try
            {
                MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
                byte[] source = MD5.ComputeHash(Encoding.Unicode.GetBytes(source_string));
                string md5 = BitConverter.ToString(source);
                string val = string.Join("", md5.Split(new char[] { '-' }));
                return val;
            }
            catch (Exception)
            {
                // If hashing throws, a fixed string is returned so the report still carries an ID.
                string md5 = "111111";
                string val = string.Join("", md5.Split(new char[] { '-' }));
                return val + "AABBCCDDEEFFGGHHIIGG";
            }
        }

        public static void TrySend(Exception exception, string uploadString)
        {
            try
            {
                string message = string.Empty;
                if (!string.IsNullOrEmpty(exception.Message))
                {
                    message = exception.Message;
                }
                message += exception.StackTrace;
                string bodyStr = BugReport.MakeBody(exception, "");
                // The body's second line is its ReportId line, so the subject carries the same ID.
                string reportId = bodyStr.Split(new[] { "\r\n" }, StringSplitOptions.None)[1];

                MailAddress fromAddress = new MailAddress("bugreport@bugreport.example", "bugreport");
                MailAddress toAddress = new MailAddress("bugreport@bugreport.example");

                MailMessage mailSourceMessage = new MailMessage(fromAddress, toAddress);
                mailSourceMessage.Subject = $"[{reportId}][{"hevo"}][{"1.0.0"}]";
                mailSourceMessage.BodyEncoding = Encoding.UTF8;
                mailSourceMessage.Body = bodyStr;

                // The Timeout set here also bounds the wait after the send is started.
                var client = new SmtpClient(smtp_client.Host);
                client.Timeout = 3000;
                client.EnableSsl = !bool.TryParse(Smtp("EnableSsl"), out var ssl) || ssl;
                client.Port = int.TryParse(Smtp("Port"), out var port) ? port : 25;
                client.UseDefaultCredentials = false;
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                client.Credentials = new NetworkCredential("bugreport", "<SMTP_PASSWORD>");
                var ret = client.SendMailAsync(mailSourceMessage);
                // WaitAny returns when the send finishes or 3000 ms pass, whichever comes first.
                // It does not rethrow the send's exception, so the catch covers only building the
                // message and starting the send.
                Task.WaitAny(ret, Task.Delay(client.Timeout));
            }
            catch (Exception)
            {
                Logger.Info($"发送bugreport异常", true);
            }
        }

        /// <summary>
        /// Builds the body as one "Key:value" line per field, joined by CRLF in a fixed order. It
        /// starts with MailVersion:Ver4 and ends with the call stack, which may itself span many
        /// lines.
        /// </summary>
        public static string MakeBody(Exception exception, string uploadString)
        {
            string version = "MailVersion:Ver4";
            string timeStr = $"Time:{DataCenter.Current.ServerTimeV2}";
            string reportId = "ReportId:" + BugReport.CaculateMD5(exception.StackTrace + timeStr);
            string username = "";
            // If the user ID can't be read, the UserID line is sent empty and the report still
            // goes out.
            try
            {
                username = ApplicationHelpers.GetUserID();
            }
            catch (Exception)
            {
                //ignored
            }

            string UserID = "UserID:" + username;
            string stackTrace = exception.StackTrace;
            // The message is placed directly in front of the stack trace, with no separator.
            if (!string.IsNullOrEmpty(exception.Message))
            {
                stackTrace = exception.Message + exception.StackTrace;
            }

            if (string.IsNullOrEmpty(uploadString))
            {
                uploadString = "";
            }
            string Callstack = "callstack:" + stackTrace;
            string ProductName = "ProductName:hevo";
            string ProductVersion = "ProductVersion:" + ApplicationHelpers.GetExeVersion();
            string ExceptionCode = $"ExceptionCode:{exception.HResult}";
            string ExceptionType = $"ExceptionType:{exception.GetType()}";
            string ExceptionAddress = $"ExceptionAddress:LR";
            string ComputerName = $"ComputerName:" + Environment.MachineName;
            string ClrVersion = $"CLRVersion:{Environment.Version}";
            string body = string.Join("\r\n", version, reportId, UserID, ProductName, ProductVersion, timeStr,
                ExceptionCode, ExceptionType, ExceptionAddress, ClrVersion, ComputerName, Callstack
                );
            return body;
        }
    }
}
