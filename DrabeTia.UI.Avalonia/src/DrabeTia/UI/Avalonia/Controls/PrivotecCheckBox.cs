/*
 * Check box that uses its own type as its style key.
 */
using Avalonia.Controls;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecCheckBox : CheckBox
    {
        protected override Type StyleKeyOverride => typeof(PrivotecCheckBox);
    }
}
