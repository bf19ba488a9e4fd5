namespace Syleren.Identity.Client.Application.Contracts.Dto
{
    /// <summary>
    /// 鉴权枚举
    /// </summary>
    public enum AuthRequestType
    {
        /// <summary>
        /// 广州盐生鉴权
        /// </summary>
        Salt,

        /// <summary>
        /// 广州盐生鉴权正式
        /// </summary>
        SaltDebug,

        /// <summary>
        /// 广州盐生鉴权测试
        /// </summary>
        SaltTest,
    }

}
