/*
 * Builds a plain-text crash report for an exception and e-mails it. TrySend asks MakeBody for the
 * body, takes the report id from it, and configures an SMTP client built for this send. It then
 * sends, waiting no longer than the client timeout. MakeBody makes the id from the stack trace and
 * the server time. Failures are swallowed: sending only logs, and hashing or user-id errors fall
 * back to fixed values.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using Hevo.Core.Operations;
using Hevo.Core.Protocols;
using DrabeTia.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Hevo.Core;
using Timestamp = System.Int64;

namespace  DrabeTia.Page
{

    public class BugReport
    {
        /// <summary>
        /// Hashes the UTF-16 bytes of the string (Encoding.Unicode), not UTF-8. BitConverter gives
        /// dash-separated pairs like "A1-B2-...", and removing the dashes leaves 32 uppercase hex
        /// characters.
        /// </summary>
        public static string CaculateMD5(string source_string)
        {
            try
            {
                System.Security.Cryptography.MD5CryptoServiceProvider mD5_Provider = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] bytes = System.Text.Encoding.Unicode.GetBytes(source_string);
                string BitResult = BitConverter.ToString(mD5_Provider.ComputeHash(bytes));
                return string.Join("", BitResult.Split('-'));
            }
            catch (System.Exception)
            {
                // Any hashing failure returns a fixed string instead of throwing, so callers
                // always get a non-null id.
                string default_string = "111111";
                return string.Join("", default_string.Split('-')) + "AABBCCDDEEFFGGHHIIGG";
            }
        }


        public static void TrySend(Exception exception, string uploadString)
        {
            try
            {
                var rawString = string.Empty;
                if (!string.IsNullOrEmpty(exception.Message))
                {
                    rawString = exception.Message;
                }
                rawString += exception.StackTrace;
                string body_message = MakeBody(exception, "");
                // The body's second line is its ReportId line, so the subject carries the same id.
                string key_str = body_message.Split(new[] { "\r\n" }, StringSplitOptions.None)[1];
                System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress("bugreport@mail.example", "bugreport");
                System.Net.Mail.MailAddress to = new System.Net.Mail.MailAddress("bugreport@mail.example");
                System.Net.Mail.MailMessage myMail = new System.Net.Mail.MailMessage(from, to);
                myMail.Subject = "[" + key_str + "]"+ "[hevo]" + "[1.0.0]";
                myMail.BodyEncoding = System.Text.Encoding.UTF8;
                myMail.Body = body_message;
                // This timeout also serves below as the wait limit for the asynchronous send.
                var client = new SmtpClient(smtp_client.Host);
                client.Timeout = 3000;
                client.EnableSsl = true;
                client.Port = 25;
                client.UseDefaultCredentials = false;
                client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
                client.Credentials = new System.Net.NetworkCredential("<SMTP_USER>", "<SMTP_PASSWORD>");
                var sendTask = client.SendMailAsync(myMail);
                // Waits for whichever finishes first, the send or a 3000 ms delay. If the delay
                // wins, the method returns while the send is still running, so the caller is never
                // held much longer than the timeout.
                Task.WaitAny(sendTask, Task.Delay(client.Timeout));
            }
            catch (System.Exception)
            {
                // Any failure while building or sending is only logged, including a null exception
                // that throws on Message. Reporting therefore never throws into the crash path.
                Logger.Info("发送bugreport异常", true);
            }
        }

        /// <summary>
        /// Returns one "Key:value" field per CRLF-separated line in a fixed order. The call stack
        /// comes last because it may itself span several lines.
        /// </summary>
        public static string MakeBody(Exception exception, string uploadString)
        {
            var mailVersion = "MailVersion:Ver4";
            string time_str = string.Format("Time:{0}", Hevo.Core.DataCenter.Current.ServerTimeV2);
            string key_str = "ReportId:" + CaculateMD5(exception.StackTrace + time_str);
            string userId = "";
            try 
            {
                // If the user id can't be read, it stays empty and the report is still built.
                userId = ApplicationHelpers.GetUserID();
            }
            catch (Exception) 
            {
                
            }
            var userId_str = "UserID:" + userId;
            // With an empty message the callstack field holds only the stack trace. Otherwise the
            // message and the trace are joined with no separator between them.
            var rawString = exception.StackTrace;
            if (!string.IsNullOrEmpty(exception.Message))
            {
                rawString = exception.Message + exception.StackTrace;
            }
            if (string.IsNullOrEmpty(uploadString))
            {
                uploadString = "";
            }
            var callStack_str = "callstack:" + rawString;
            var productName = "ProductName:hevo";
            var productVersion = "ProductVersion:" + HealthReport.GetExeVersion();
            var exceptionCode = string.Format("ExceptionCode:{0}", exception.HResult);
            var exceptionType = string.Format("ExceptionType:{0}", exception.GetType());
            var exceptionAddress = "ExceptionAddress:LR";
            var computerName = "ComputerName:" + Environment.MachineName;
            var cLRVersion = string.Format("CLRVersion:{0}", Environment.Version);
            return string.Join("\r\n", mailVersion, key_str, userId_str, productName, productVersion, time_str, exceptionCode, exceptionType, exceptionAddress, cLRVersion, computerName, callStack_str);
        }

        /// <summary>
        /// Holds the server host. TrySend builds a separate client on this host for each send and
        /// sets its options before sending.
        /// </summary>
        static SmtpClient smtp_client { get; } = new SmtpClient("mail.example");
    }
}
