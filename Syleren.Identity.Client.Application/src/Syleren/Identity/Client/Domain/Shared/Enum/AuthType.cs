namespace Syleren.Identity.Client.Domain.Shared.Enum
{
    /// <summary>
    /// 授权方类型
    /// </summary>
    public enum AuthType
    {
        /// <summary>
        /// 普通授权
        /// </summary>
        Normal = 0,

        /// <summary>
        /// 软件授权中心
        /// </summary>
        AuthCenter = 1,

        /// <summary>
        /// 使用易盾加密
        /// </summary>
        Security = 2
    }

    internal enum EnumCaptchaAppid
    {
        pc_yhb,
    }
    internal enum EnumCaptchaType
    {
        /// <summary>
        /// 数字验证码
        /// </summary>
        Number = 1,

        /// <summary>
        /// 文字验证码
        /// </summary>
        Character = 2,

        /// <summary>
        /// 选字验证码
        /// </summary>
        Click = 3,

        /// <summary>
        /// 滑动验证码
        /// </summary>
        Slider = 4,

        /// <summary>
        /// 预处理（滑动验证码的预处理请求）
        /// </summary>
        prehandle = Slider
    }
}
