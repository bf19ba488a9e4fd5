/*
 * Declares a window contract whose only member is a settable Content holding one IPrivotecControl.
 */
namespace DrabeTia.UI.Interfaces
{
    public interface IPrivotecWindow
    {
        public IPrivotecControl Content { get; set; }
    }
}
