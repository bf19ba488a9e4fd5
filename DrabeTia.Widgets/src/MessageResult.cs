/*
 * The button a confirm or prompt box was closed with; Unknown when it closed without one.
 */
namespace DrabeTia.Widgets
{
    public enum MessageResult
    {
        Unknown,
        Yes,
        YES = Yes,
        No,
        Cancel,
        Ok,
        OK = Ok,
        YesToAll
    }
}
