/*
 * Radio button that only fixes its style key to PrivotecRadioButton, so styles for that type apply.
 */
using System;
using Avalonia;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecRadioButton : RadioButton, IStyleable
    {
        Type IStyleable.StyleKey => typeof(PrivotecRadioButton);
    }
}
