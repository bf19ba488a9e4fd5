/*
 * Styles collection whose entries come from paired XAML. Both constructors end in
 * AvaloniaXamlLoader.Load, which fills this instance in place and receives the service provider
 * unchanged.
 */
using System;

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
    public class NotificationCard : Styles
    {
        /// <summary>
        /// The parameterless form passes null as the provider, so loading runs without one.
        /// </summary>
        public NotificationCard()
            : this(null)
        {
        }

        public NotificationCard(IServiceProvider serviceProvider)
        {
            AvaloniaXamlLoader.Load(serviceProvider, this);
        }
    }
}
