/*
 * Avalonia view that loads its markup when built and, once attached to the visual tree, has the
 * main controller switch to a fixed default security if the quote view model watches none.
 */
using DrabeTia.Glue;
using DrabeTia.Mvvm.Controller;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Interactivity;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Core;
using System;
using Avalonia;
using Avalonia.Styling;
using Avalonia.Layout;
using Avalonia.Input;

namespace DrabeTia.Mvvm.Views
{
    public partial class QuotePanel : PrivotecControl
    {
        public QuotePanel()
        {
            this.InitializeComponent();
            // The handler runs on every attach, but the null check limits the switch to when
            // nothing is watched.
            this.AttachedToVisualTree += QuotePanel_AttachedToVisualTree;
        }

        private async void QuotePanel_AttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            if (MainController.Instance.MainViewModel.QuoteViewModel.WatchSecurity == null)
            {
                // The handler is async void, so the await does not delay the attach event.
                await MainController.Instance.SwitchSecurity(new SecurityBase
                {
                    Security = new Security("USHI1A0001")
                });
            }
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
