/*
 * A tab control that keeps standard TabControl behaviour and adds styled properties for its
 * template: a switch to hide the selected tab's content and two slots for extra content on the
 * left and right.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Styling;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecTabControl:TabControl, IStyleable
    {
        /// <summary>
        /// Returning its own type as the style key means styles targeting TabControl by type are
        /// not applied to it.
        /// </summary>
        Type IStyleable.StyleKey => typeof(PrivotecTabControl);

        /// <summary>
        /// Defaults to true, so tab content shows unless turned off.
        /// </summary>
        public static readonly StyledProperty<bool> IsContentVisibleProperty =
          AvaloniaProperty.Register<PrivotecTabControl, bool>(nameof(IsContentVisibleProperty),true);

        public bool IsContentVisible
        {
            get => GetValue(IsContentVisibleProperty);
            set => SetValue(IsContentVisibleProperty, value);
        }

        public static readonly StyledProperty<object> LeftControlContentProperty =
          AvaloniaProperty.Register<PrivotecTabControl, object>(nameof(LeftControlContentProperty));

        public object LeftControlContent
        {
            get => GetValue(LeftControlContentProperty);
            set => SetValue(LeftControlContentProperty, value);
        }

        public static readonly StyledProperty<object> RightControlContentProperty =
         AvaloniaProperty.Register<PrivotecTabControl, object>(nameof(RightControlContentProperty));
        public object RightControlContent
        {
            get => GetValue(RightControlContentProperty);
            set => SetValue(RightControlContentProperty, value);
        }
    }
}
