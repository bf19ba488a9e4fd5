/*
 * Builds the calendar's control template in code: a stretched, clipping stack panel named "Root"
 * that holds one CalendarItem, whose background, border and header background follow the templated
 * calendar through template bindings.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;

namespace DrabeTia.UI.Avalonia.Theme.Styles
{
    // Template content of the calendar style in Theme/Styles/Calendar.xaml
    internal static class CalendarTemplate
    {
        public static StackPanel Build(INameScope nameScope)
        {
            var root = new StackPanel();
            root.Name = "Root";
            // With a null nameScope both names are left unregistered, but the controls are still
            // built.
            nameScope?.Register("Root", root);
            root.HorizontalAlignment = HorizontalAlignment.Stretch;
            // Clipping keeps the calendar item from drawing outside the panel's bounds.
            root.ClipToBounds = true;

            var calendarItem = new CalendarItem();
            root.Children.Add(calendarItem);
            calendarItem.Name = "CalendarItem";
            nameScope?.Register("CalendarItem", calendarItem);
            calendarItem.Bind(TemplatedControl.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
            calendarItem.Bind(TemplatedControl.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
            calendarItem.Bind(TemplatedControl.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
            // The source is Calendar's own header background property, so the value comes from the
            // calendar being templated.
            calendarItem.Bind(CalendarItem.HeaderBackgroundProperty, new TemplateBinding(Calendar.HeaderBackgroundProperty));

            return root;
        }
    }
}
