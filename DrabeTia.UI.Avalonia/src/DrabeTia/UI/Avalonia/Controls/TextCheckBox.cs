/*
 * Check box that uses its own type as its style key and adds a styled Text property, which
 * templates and bindings can read.
 */
using Avalonia;
using Avalonia.Controls;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class TextCheckBox : CheckBox
    {
        protected override Type StyleKeyOverride => typeof(TextCheckBox);
        /// <summary>
        /// The default value is not set here, so it stays null.
        /// </summary>
        public static readonly StyledProperty<string> TextProperty =
           AvaloniaProperty.Register<TextCheckBox, string>(nameof(Text));
        public string Text
        {
            get { return GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
