/*
 * Drop-down box that uses its own type as its style key.
 */
using Avalonia.Controls;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 下拉框
    /// </summary>
    public class PrivotecComboBox : ComboBox
    {
        protected override Type StyleKeyOverride => typeof(PrivotecComboBox);
    }
}
