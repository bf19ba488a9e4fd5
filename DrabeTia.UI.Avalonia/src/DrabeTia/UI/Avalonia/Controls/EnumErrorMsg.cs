/*
 * Maps each named sign-in or verification failure to a fixed negative integer code.
 */
namespace DrabeTia.UI.Avalonia.Controls
{
    internal enum EnumErrorMsg
    {
        网络错误 = -100,
        图片请求失败 = -101,
        预处理解析失败 = -200,
        发送短信失败 = -201,
        滑块验证解析出错 = -200,
        发送验证码解析出错 = -199,
        验证失败 = -198,
    }
}
