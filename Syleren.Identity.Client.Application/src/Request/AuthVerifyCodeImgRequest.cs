/*
 * UrlParam is pasted raw into the getImg query, and ImgUID is sent as iuk.
 */
namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthVerifyCodeImgRequest : AuthRequestBase
    {
        public string ImgUID { get; set; }
        public string UrlParam { get; set; }
    }
}
