/*
 * Lets a window expose a settable true/false dialog outcome.
 */
namespace DrabeTia.B2BApp.B2BBase
{
    public interface IWindowDialogResult
    {
        bool DialogResult { get; set; }
    }
}
