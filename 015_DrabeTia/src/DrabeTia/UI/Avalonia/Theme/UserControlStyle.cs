using System;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Theme
{
    internal static partial class UserControlStyle
    {
        public static void Populate(Style style)
        {
            style.Selector = default(Selector).Is<UserControl>();
            style.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
            {
                Content = (Func<IServiceProvider, object>)BuildTemplate
            }));
        }

        public static Style Build()
        {
            var style = new Style();
            Populate(style);
            return style;
        }
    }
}
