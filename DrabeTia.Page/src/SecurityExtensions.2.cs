/*
 * Picks the colour for a security's name. Securities found in the current list of MainController's
 * SelfStock get the SelfSecurityName brush, and all others get SecurityName. Both methods use the
 * same membership test, so the brush and the key always agree. The list is checked on each call,
 * and nothing here reacts when it changes.
 */
using Avalonia.Controls.Documents;
using Avalonia.Media;
using Hevo.Api.Entities;
using Hevo.Core;
using Hevo.Core.Protocols.Qmessages;
using Hevo.Core.QuoteData;
using DrabeTia.Glue.Config;
using DrabeTia.Page.Controller;
using DrabeTia.Resources;
using DrabeTia.Util;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive.Disposables;
using DrabeTia.UI;

namespace DrabeTia.Page
{
    public static class SecurityExtensions
    {
        public static IBrush SecurityForeground(this Security security)
        {
            if (MainController.Instance.SelfStock.CurrentSecuities.Contains(security))
            {
                return HevoTheme.Brushes[BrushKeys.SelfSecurityName]!;
            }
            else
            {
                return HevoTheme.Brushes[BrushKeys.SecurityName]!;
            }
        }
        /// <summary>
        /// Returns the key rather than the brush, for callers that look the brush up in HevoTheme
        /// themselves.
        /// </summary>
        public static string SecurityForegroundKey(this Security security)
        {
            if (MainController.Instance.SelfStock.CurrentSecuities.Contains(security))
            {
                return BrushKeys.SelfSecurityName;
            }
            else
            {
                return BrushKeys.SecurityName;
            }
        }
    }
}
