/*
 * Builds a control template in code: a layout-transform root holding a border that holds a content
 * host. Create wraps Build so each templated control gets a fresh tree, and Build ties the border
 * and content to the templated control through template bindings.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;

namespace DrabeTia.UI.Theme
{
    public static class NotificationCardTemplate
    {
        public static IControlTemplate Create()
        {
            // The parent argument is ignored; only the name scope reaches Build.
            return new FuncControlTemplate((parent, scope) => Build(scope));
        }

        public static Control Build(INameScope scope)
        {
            var layoutTransform = new LayoutTransformControl();
            layoutTransform.BeginInit();
            layoutTransform.Name = "PART_LayoutTransformControl";
            // The null check lets Build run without a scope; the Name is set either way.
            scope?.Register("PART_LayoutTransformControl", layoutTransform);
            layoutTransform.UseRenderTransform = true;

            var border = new Border();
            border.BeginInit();
            layoutTransform.Child = border;
            // Background, border brush and thickness follow whatever the templated control sets on
            // itself.
            BindToTemplate(border, Border.BackgroundProperty, TemplatedControl.BackgroundProperty);
            BindToTemplate(border, Border.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
            BindToTemplate(border, Border.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
            // Fixed left and top margin of 8, not bound to the templated control.
            border.Margin = new Thickness(8, 8, 0, 0);

            var content = new ContentControl();
            content.BeginInit();
            border.Child = content;
            content.Name = "PART_Content";
            scope?.Register("PART_Content", content);
            BindToTemplate(content, ContentControl.ContentProperty, ContentControl.ContentProperty);
            content.EndInit();

            border.EndInit();
            layoutTransform.EndInit();

            return layoutTransform;
        }

        private static void BindToTemplate(AvaloniaObject target, AvaloniaProperty property, AvaloniaProperty templateProperty)
        {
            // ProvideValue turns the template binding into an IBinding that Bind can attach to the
            // target property.
            IBinding binding = new TemplateBinding(templateProperty).ProvideValue();
            AvaloniaObjectExtensions.Bind(target, property, binding, null);
        }
    }
}
