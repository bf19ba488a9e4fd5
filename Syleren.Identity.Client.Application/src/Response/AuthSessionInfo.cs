/*
 * Login result; the passport call requires it to be non-null and not IsBad, and sends its UserID
 * and SessionID.
 */
namespace Syleren.Identity.Client.Application.Contracts.Response
{
    public class AuthSessionInfo
    {
        public bool IsBad { get; set; }
        public string UserID { get; set; }
        public string SessionID { get; set; }
    }
}
