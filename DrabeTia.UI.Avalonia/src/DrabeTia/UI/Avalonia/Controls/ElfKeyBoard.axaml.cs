/*
 * Loads the control's XAML, locates a named text box, and, on each key-down event from the
 * helper's instance, focuses that box, replaces its text with the key string and puts the caret at
 * the end.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Privotec.Sdk;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class ElfKeyBoard : PrivotecControl
    {
        private TextBox tb;

        public ElfKeyBoard()
        {
            this.InitializeComponent();

            // The lookup has to come after InitializeComponent, because the named box only exists
            // once the XAML is loaded.
            tb = this.FindControl<TextBox>("ElfInputBox");
            EventHelper.Instance.KeyDownEvent += UIBaseStaticEventRegistry_KeyDownEvent;
        }

        private void UIBaseStaticEventRegistry_KeyDownEvent(string key)
        {
            tb.Focusable = true;
            tb.Focus();
            tb.Text = key;
            // For example, key "A" makes Text "A" and CaretIndex 1, so the caret sits after the
            // text.
            tb.CaretIndex = tb.Text.Length;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
