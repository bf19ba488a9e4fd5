/*
 * A Button subclass whose style key is its own type, so style selectors match it as HeaderButton
 * rather than as Button.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Metadata;
using Avalonia.Platform;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class HeaderButton : Button, IStyleable
    {
        Type IStyleable.StyleKey => typeof(HeaderButton);
    }
}
