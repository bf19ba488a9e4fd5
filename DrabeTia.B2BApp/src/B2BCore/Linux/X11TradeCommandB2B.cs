/*
 * Supplies the Linux trade executable name, which has no file extension.
 */
namespace DrabeTia.B2BApp.B2BCore.Linux
{
    class X11TradeCommandB2B : ITradeB2BCommand
    {
        public string TradeExe { get; } = "blazer_front_flutter";
    }
}
