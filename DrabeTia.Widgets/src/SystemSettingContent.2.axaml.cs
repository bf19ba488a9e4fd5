/*
 * Loads its XAML layout and, if the markup has a RadioButtonStackPanel named
 * "RadioButtonStackPanel", selects index 0 so the settings open on the first entry.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class SystemSettingContent : UserControl
    {
        public SystemSettingContent()
        {
            InitializeComponent();
            var rsp = this.FindControl<RadioButtonStackPanel>("RadioButtonStackPanel");
            if (rsp != null)
            {
                rsp.SelectedIndex = 0;
            }
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
