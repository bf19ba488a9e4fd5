/*
 * Finds the window hosting a user control by following Parent links for up to ten levels. If no
 * Window appears within that depth, or the chain ends first, it returns a new, unopened Window
 * rather than null.
 */
using Avalonia;
using Avalonia.Controls;



namespace DrabeTia.UI.Avalonia.Helpers
{
    public static class Helper
    {
        public static Window GetParentWindow(UserControl userControl)
        {
            IControl control = userControl;


            // Because of the depth cap, a control nested more than ten parents deep never finds
            // its real window.
            int recursionDepth = 10;
            while (recursionDepth > 0)
            {
                if (control != null)
                {
                    IControl parent = control.Parent;
                    if (parent != null && parent is Window)
                    {
                        return parent as Window;
                    }

                    control = parent;
                }

                recursionDepth--;
            }

            return new Window();
        }

    }




}
