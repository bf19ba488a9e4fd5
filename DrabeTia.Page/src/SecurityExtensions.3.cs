/*
 * Picks the name colour for a security. The watch-list brush is used when the main controller's
 * current self-stock list contains the security, otherwise the ordinary security-name brush. The
 * brush method and the key method must apply the same membership test so that both agree.
 */
using Hevo.Core;
using Avalonia.Media;
using DrabeTia.Page.Controller;
using DrabeTia.UI;

namespace DrabeTia.Page
{
    public static class SecurityExtensions
    {
        public static Brush SecurityForeground(this Security security)
        {
            Brush brush;
            if (MainController.Instance.SelfStock.CurrentSecuities.Contains(security))
            {
                // The cast assumes the theme stores a Brush under this key. A value of another
                // type throws InvalidCastException.
                brush = (Brush)Theme.Brushes[BrushKeys.SelfSecurityName];
            }
            else
            {
                brush = (Brush)Theme.Brushes[BrushKeys.SecurityName];
            }
            return brush;
        }

        public static string SecurityForegroundKey(this Security security)
        {
            string key;
            if (MainController.Instance.SelfStock.CurrentSecuities.Contains(security))
            {
                key = BrushKeys.SelfSecurityName;
            }
            else
            {
                key = BrushKeys.SecurityName;
            }
            return key;
        }
    }
}
