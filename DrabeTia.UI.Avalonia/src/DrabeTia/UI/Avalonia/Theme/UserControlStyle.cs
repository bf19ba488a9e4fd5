/*
 * Builds an Avalonia style that gives UserControl a template holding one named ContentPresenter
 * bound to the control's Content. Build makes a fresh Style, and Populate fills in its selector
 * and template setter.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Theme
{
    internal static partial class UserControlStyle
    {
        public static void Populate(Style style)
        {
            // Is, unlike OfType, also matches types derived from UserControl.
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

        private static object BuildTemplate(IServiceProvider serviceProvider)
        {
            var scope = new NameScope();
            var presenter = new ContentPresenter { Name = "PART_ContentPresenter", [!ContentPresenter.ContentProperty] = new TemplateBinding(ContentControl.ContentProperty) };
            // Registering the name in the returned scope lets the control look up the presenter by
            // its PART_ name.
            scope.Register(presenter.Name, presenter);
            return new TemplateResult<Control>(presenter, scope);
        }
    }
}
