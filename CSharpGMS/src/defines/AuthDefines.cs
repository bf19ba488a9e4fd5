using CSharpGMS.Business.Auth;

namespace CSharpGMS.defines
{
    /// <summary>
    /// GMS 登陆相关的配置必须传入
    /// </summary>
    class AuthDefines
    {

    }
}
