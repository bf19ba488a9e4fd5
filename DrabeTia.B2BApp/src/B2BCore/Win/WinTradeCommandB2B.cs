/*
 * Supplies the Windows trade executable name, which carries the .exe suffix that the Linux variant
 * lacks.
 */
namespace DrabeTia.B2BApp.B2BCore.Win
{
    class WinTradeCommandB2B : ITradeB2BCommand
    {
        public string TradeExe { get; } = "blazer_front_flutter.exe";
    }
}
