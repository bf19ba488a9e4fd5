/*
 * Finds the window that hosts a user control by walking up its Parent chain.
 */
using Avalonia.Controls;

namespace DrabeTia.UI.Avalonia.Helpers
{
    public static partial class Helper
    {
        public static Window GetParentWindow(UserControl userControl)
        {
            IControl currentControl = userControl;
            // At most ten ancestors are checked, so a window nested deeper than that is not found.
            for (int i = 0; i < 10; i++)
            {
                if (currentControl == null)
                    break;

                var parentControl = currentControl.Parent;
                if (parentControl != null && parentControl is Window)
                {
                    return parentControl as Window;
                }
                currentControl = parentControl;
            }
            // Never returns null: when no ancestor window is found, a new Window attached to
            // nothing is returned.
            return new Window();
        }
    }
}
