/*
 * Picks the name colour for an instrument. It uses the watch-list brush when the security is in
 * the main controller's current self-selected list, and the normal name brush otherwise. One
 * method returns the brush and the other the resource key for the same choice.
 */
using Avalonia.Media;
using DrabeTia.Page.Controller;
using DrabeTia.UI;
using Privotec.Core;
using System;
using System.Linq;

namespace DrabeTia.Page
{
    public static class SecurityExtensions
    {
        public static IBrush SecurityForeground(this Security security)
        {
            // Membership goes through the list's Contains, so it depends on how Security defines
            // equality.
            if (MainController.Instance.SelfStock.CurrentSecuities.Contains(security))
            {
                return PrivotecTheme.Brushes[BrushKeys.SelfSecurityName];
            }
            else
            {
                return PrivotecTheme.Brushes[BrushKeys.SecurityName];
            }
        }

        public static string SecurityForegroundKey(this Security security)
        {
            string sKey;
            if (MainController.Instance.SelfStock.CurrentSecuities.Contains(security))
            {
                sKey = BrushKeys.SelfSecurityName;
            }
            else
            {
                sKey = BrushKeys.SecurityName;
            }
            return sKey;
        }
    }
}
