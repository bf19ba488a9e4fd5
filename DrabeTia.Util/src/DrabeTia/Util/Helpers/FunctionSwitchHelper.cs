/*
 * Holds feature toggles as settable properties. By default the trading button is hidden and every
 * other feature is on.
 */
namespace DrabeTia.Util.Helpers;

public class FunctionSwitchHelper : Singleton<FunctionSwitchHelper>
{
    /// <summary>
    /// This is the only toggle that starts as false.
    /// </summary>
    public bool TradingButtonIsVisible { get; set; } = false;
    public bool UsaPageIsVisible { get; set; } = true;
    public bool FeedBackIsVisible { get; set; } = true;
    public bool HelpCenterVisible { get; set; } = true;
    public bool StockPickingPageIsVisible { get; set; } = true;
    
    /// <summary>
    /// Both onboarding flags start as true.
    /// </summary>
    public bool IsNeedGuestInvitation { get; set; } = true;
    public bool IsNeedNewUserRecommend { get; set; } = true;
    
    public bool SelfBlockVisible { get; set; } = true;
    public bool IsDisplay9ZhuanTip { get; set; } = true;//是否显示9转提示
 
    public bool IsDisplayChips { get; set; } = true;//是否显示筹码分布
}
