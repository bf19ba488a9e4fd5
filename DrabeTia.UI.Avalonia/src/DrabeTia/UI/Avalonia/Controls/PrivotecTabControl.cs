/*
 * Extends TabControl with three styled properties for a control template to bind to: a flag that
 * shows or hides the content area and two content slots placed beside the tabs. The control adds
 * no logic of its own, so all layout comes from its theme.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecTabControl : TabControl
    {
        /// <summary>
        /// Styles are matched against this type rather than TabControl, so a theme keyed to
        /// PrivotecTabControl must exist or the control renders without a template.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(PrivotecTabControl);

        public bool IsContentVisible
        {
            get { return GetValue(IsContentVisibleProperty); }
            set { SetValue(IsContentVisibleProperty, value); }
        }

        public object LeftControlContent
        {
            get { return GetValue(LeftControlContentProperty); }
            set { SetValue(LeftControlContentProperty, value); }
        }

        public object RightControlContent
        {
            get { return GetValue(RightControlContentProperty); }
            set { SetValue(RightControlContentProperty, value); }
        }

        /// <summary>
        /// The default of true keeps content shown unless a caller turns it off.
        /// </summary>
        public static readonly StyledProperty<bool> IsContentVisibleProperty =
            AvaloniaProperty.Register<PrivotecTabControl, bool>(nameof(IsContentVisibleProperty), defaultValue: true);

        public static readonly StyledProperty<object> LeftControlContentProperty =
            AvaloniaProperty.Register<PrivotecTabControl, object>(nameof(LeftControlContentProperty));

        public static readonly StyledProperty<object> RightControlContentProperty =
            AvaloniaProperty.Register<PrivotecTabControl, object>(nameof(RightControlContentProperty));
    }
}
