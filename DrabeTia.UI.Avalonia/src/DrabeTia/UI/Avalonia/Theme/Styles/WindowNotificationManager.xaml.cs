/*
 * Builds Avalonia styles in code for WindowNotificationManager: a base style gives the manager a
 * margin and a control template, and four corner styles place the item panel inside that template.
 * Build makes a new Styles collection and passes it to Populate, which appends five styles in a
 * fixed order. Populate can also be called on an existing collection, which it only adds to. The
 * corner styles differ only in the pseudoclass they match and the alignments they set, and the two
 * bottom ones also reverse the panel's order.
 */
namespace DrabeTia.UI.Avalonia.Theme.Styles
{
    internal static class WindowNotificationManagerStyles
    {
        public static void Populate(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            // Base style matching any WindowNotificationManager; the null first argument means
            // there is no parent selector, so it applies wherever the manager appears.
            var managerStyle = new global::Avalonia.Styling.Style();
            managerStyle.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Notifications.WindowNotificationManager));
            var marginSetter = new global::Avalonia.Styling.Setter();
            marginSetter.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
            // Thickness takes left, top, right, bottom in that order, so this leaves 8 units on
            // the right and bottom edges and none on the left or top.
            marginSetter.Value = new global::Avalonia.Thickness(0, 0, 8, 8);
            managerStyle.Setters.Add(marginSetter);
            var templateSetter = new global::Avalonia.Styling.Setter();
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            // The template factory receives the templated manager and a name scope, uses neither,
            // and returns a new ItemsControl each time the template is applied.
            templateSetter.Value = new global::Avalonia.Controls.Templates.FuncControlTemplate<global::Avalonia.Controls.Notifications.WindowNotificationManager>(
                (manager, scope) => new global::Avalonia.Controls.ItemsControl());
            managerStyle.Setters.Add(templateSetter);
            styles.Add(managerStyle);

            var topLeftStyle = new global::Avalonia.Styling.Style();
            // Read the selector from the inside out: a WindowNotificationManager with the :topleft
            // pseudoclass, then Template steps into its applied template, then it matches a
            // ReversibleStackPanel named PART_Items there. The leading colon makes Class match a
            // pseudoclass rather than a style class.
            topLeftStyle.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Notifications.WindowNotificationManager)), ":topleft")), typeof(global::Avalonia.Controls.ReversibleStackPanel)), "PART_Items");
            var topLeftVertical = new global::Avalonia.Styling.Setter();
            topLeftVertical.Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty;
            // Top and Left together pin the panel to the upper-left corner of the space the
            // manager gives it.
            topLeftVertical.Value = global::Avalonia.Layout.VerticalAlignment.Top;
            topLeftStyle.Setters.Add(topLeftVertical);
            var topLeftHorizontal = new global::Avalonia.Styling.Setter();
            topLeftHorizontal.Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty;
            topLeftHorizontal.Value = global::Avalonia.Layout.HorizontalAlignment.Left;
            topLeftStyle.Setters.Add(topLeftHorizontal);
            styles.Add(topLeftStyle);

            var topRightStyle = new global::Avalonia.Styling.Style();
            // Same selector shape as the top-left style with :topright in place of :topleft; only
            // the horizontal alignment below differs.
            topRightStyle.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Notifications.WindowNotificationManager)), ":topright")), typeof(global::Avalonia.Controls.ReversibleStackPanel)), "PART_Items");
            var topRightVertical = new global::Avalonia.Styling.Setter();
            topRightVertical.Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty;
            topRightVertical.Value = global::Avalonia.Layout.VerticalAlignment.Top;
            topRightStyle.Setters.Add(topRightVertical);
            var topRightHorizontal = new global::Avalonia.Styling.Setter();
            topRightHorizontal.Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty;
            topRightHorizontal.Value = global::Avalonia.Layout.HorizontalAlignment.Right;
            topRightStyle.Setters.Add(topRightHorizontal);
            styles.Add(topRightStyle);

            var bottomLeftStyle = new global::Avalonia.Styling.Style();
            bottomLeftStyle.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Notifications.WindowNotificationManager)), ":bottomleft")), typeof(global::Avalonia.Controls.ReversibleStackPanel)), "PART_Items");
            var bottomLeftReverse = new global::Avalonia.Styling.Setter();
            bottomLeftReverse.Property = global::Avalonia.Controls.ReversibleStackPanel.ReverseOrderProperty;
            // ReverseOrder true makes the panel lay out its children in reverse order, which flips
            // the stacking order compared with the top-corner styles that leave it unset.
            bottomLeftReverse.Value = true;
            bottomLeftStyle.Setters.Add(bottomLeftReverse);
            var bottomLeftVertical = new global::Avalonia.Styling.Setter();
            bottomLeftVertical.Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty;
            bottomLeftVertical.Value = global::Avalonia.Layout.VerticalAlignment.Bottom;
            bottomLeftStyle.Setters.Add(bottomLeftVertical);
            var bottomLeftHorizontal = new global::Avalonia.Styling.Setter();
            bottomLeftHorizontal.Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty;
            bottomLeftHorizontal.Value = global::Avalonia.Layout.HorizontalAlignment.Left;
            bottomLeftStyle.Setters.Add(bottomLeftHorizontal);
            styles.Add(bottomLeftStyle);

            var bottomRightStyle = new global::Avalonia.Styling.Style();
            // Mirror of the bottom-left style with :bottomright; the reverse and vertical setters
            // are the same, and only HorizontalAlignment changes to Right.
            bottomRightStyle.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Notifications.WindowNotificationManager)), ":bottomright")), typeof(global::Avalonia.Controls.ReversibleStackPanel)), "PART_Items");
            var bottomRightReverse = new global::Avalonia.Styling.Setter();
            bottomRightReverse.Property = global::Avalonia.Controls.ReversibleStackPanel.ReverseOrderProperty;
            bottomRightReverse.Value = true;
            bottomRightStyle.Setters.Add(bottomRightReverse);
            var bottomRightVertical = new global::Avalonia.Styling.Setter();
            bottomRightVertical.Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty;
            bottomRightVertical.Value = global::Avalonia.Layout.VerticalAlignment.Bottom;
            bottomRightStyle.Setters.Add(bottomRightVertical);
            var bottomRightHorizontal = new global::Avalonia.Styling.Setter();
            bottomRightHorizontal.Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty;
            bottomRightHorizontal.Value = global::Avalonia.Layout.HorizontalAlignment.Right;
            bottomRightStyle.Setters.Add(bottomRightHorizontal);
            // Each corner selector requires a different pseudoclass, so a manager in only one of
            // those states gets a single set of panel alignments.
            styles.Add(bottomRightStyle);
        }

        /// <summary>
        /// Returns a new collection holding exactly the five styles Populate adds. Each call builds
        /// new Style and Setter objects, so separate calls share no instances.
        /// </summary>
        public static global::Avalonia.Styling.Styles Build(global::System.IServiceProvider serviceProvider)
        {
            var styles = new global::Avalonia.Styling.Styles();
            Populate(serviceProvider, styles);
            return styles;
        }
    }
}
