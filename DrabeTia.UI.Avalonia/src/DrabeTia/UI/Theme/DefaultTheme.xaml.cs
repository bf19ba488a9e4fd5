/*
 * Empty Styles subclass that adds no members and loads no XAML, so a new instance starts with no
 * styles until some are added.
 */
using Avalonia;
using Avalonia.Controls.Generators;
using Avalonia.Styling;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Metadata;
using Avalonia.Styling;
using Avalonia.Media;
using Avalonia.Threading;

using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;

namespace DrabeTia.UI.Theme
{
    public class DefaultTheme : Styles
    {
    }
}
