/*
 * A plain radio button whose only change is its own style key, so themes keyed to
 * PrivotecRadioButton apply.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Metadata;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecRadioButton : RadioButton
    {
        protected override Type StyleKeyOverride => typeof(PrivotecRadioButton);

        public PrivotecRadioButton()
        {

        }
    }
}
