/*
 * Loads the settings panel from its markup, then selects the first side-list entry.
 */
using Avalonia.Controls;

namespace DrabeTia.Widgets;

public partial class SystemSettingContent : UserControl
{
    public SystemSettingContent()
    {
        InitializeComponent();
        // Entry 0 is basic settings, selected again each time the panel is created.
        if (RadioButtonStackPanel != null)
            RadioButtonStackPanel.SelectedIndex = 0;
    }
}
