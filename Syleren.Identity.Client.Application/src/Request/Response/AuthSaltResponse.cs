/*
 * Salt reply for password encryption: Dsk is hashed together with crnd, Ssv hides the
 * '$'-separated salt, and Dsv keys the second XOR mask.
 */
namespace Syleren.Identity.Client.Application.Contracts.Request.Response
{
    public class AuthSaltResponse
    {
        public string Code { get; set; }
        public string Msg { get; set; }
        public SaltData Result { get; set; }
    }

    public class SaltData
    {
        public string Dsk { get; set; }
        public string Dsv { get; set; }
        public string Ssv { get; set; }
    }
}
