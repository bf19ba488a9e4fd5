namespace CSharpGMS.Business.Auth
{
    /// <summary>
    /// GMS认证的实现接口
    /// </summary>
    public interface IAuthHandler
    {
        /// <summary>
        /// 认证成功回调 -  可理解为传输给API的信息
        /// 传入的内容最最最最好 不要带有 \n特殊字符
        /// </summary>
        AuthInfoModel? AuthInfo { get; set; }
    }
}
