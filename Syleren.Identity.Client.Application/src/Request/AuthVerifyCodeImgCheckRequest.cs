/*
 * UrlParam is pasted raw after '?' in the getTicket URL, ahead of phrase.
 */
namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthVerifyCodeImgCheckRequest : AuthRequestBase
    {
        public string UrlParam { get; set; }
        public string Phrase { get; set; }
    }
}
