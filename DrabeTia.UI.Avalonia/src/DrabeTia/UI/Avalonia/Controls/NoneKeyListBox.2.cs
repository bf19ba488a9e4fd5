/*
 * Swallows key-down input: the base list handling is skipped, so keys cannot move its selection.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class NoneKeyListBox : ListBox
    {
        static NoneKeyListBox()
        {
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            e.Handled = true;
        }
    }
}
