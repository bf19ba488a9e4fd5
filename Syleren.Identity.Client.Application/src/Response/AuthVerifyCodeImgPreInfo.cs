/*
 * Has no fields; it serves as the Process result type for GetVerifyCodeImgPreHandle.
 */
namespace Syleren.Identity.Client.Application.Contracts.Response
{
    public class AuthVerifyCodeImgPreInfo
    {
    }
}
