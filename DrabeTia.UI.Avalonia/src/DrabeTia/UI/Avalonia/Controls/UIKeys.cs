/*
 * Three thin subclasses of CheckBox and ComboBox, each reporting its own type as its style key, so
 * a style selector has to name that subclass to match it. TextCheckBox also adds a Text string
 * that can be bound or styled like any other Avalonia property.
 */
using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Styling;

using Avalonia.Input;
using Avalonia.Input.Platform;

namespace DrabeTia.UI.Avalonia.Controls {
    public class PrivotecCheckBox : CheckBox, IStyleable {
        public PrivotecCheckBox() {
        }

        Type IStyleable.StyleKey => typeof(PrivotecCheckBox);
    }

    public class TextCheckBox : CheckBox, IStyleable {

        /// <summary>
        /// As a styled property, Text holds null until something sets it, because no default value
        /// is registered.
        /// </summary>
        public static readonly StyledProperty<string> TextProperty =
            AvaloniaProperty.Register<TextCheckBox, string>(nameof(Text));
        public string Text {
            get { return GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public TextCheckBox() {
        }

        Type IStyleable.StyleKey => typeof(TextCheckBox);
    }

    public class PrivotecComboBox : ComboBox, IStyleable {
        public PrivotecComboBox() {
        }

        Type IStyleable.StyleKey => typeof(PrivotecComboBox);
    }
}
