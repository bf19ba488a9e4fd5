/*
 * A content control for a notification bubble with an arrow; its styled properties carry the arrow
 * side, a show flag, the text, a horizontal offset, a target URL and an opened flag. The arrow
 * side decides PlacementMode, which is always the opposite side and is kept in step both by a
 * class change handler and by the CLR setter. A tap while the bubble is shown hides it and, when a
 * URL is set, opens that URL through BrowserCommand and marks IsOpened.
 */
using System;
using CefNet.Avalonia;
using CefNet.Avalonia.PrivotecCef;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Transformation;
using Avalonia.Styling;

namespace DrabeTia.Widgets
{
    public class Bubble : ContentControl
    {
        public static readonly StyledProperty<Dock> ArrowDirectionProperty =
            AvaloniaProperty.Register<Bubble, Dock>(nameof(ArrowDirectionProperty), Dock.Bottom, false,
                BindingMode.OneWay);

        /// <summary>
        /// Registers a class handler so that every change of ArrowDirection recomputes
        /// PlacementMode, including changes from bindings or styles that never pass through the CLR
        /// setter.
        /// </summary>
        static Bubble()
        {
            ArrowDirectionProperty.Changed.AddClassHandler<Bubble>((x, _) => x.UpdatePlacementMode());
        }

        /// <summary>
        /// Maps the arrow side to the opposite placement; for example, an arrow on Left places the
        /// bubble Right. Bottom and any other value fall into the default arm and give Top.
        /// </summary>
        private void UpdatePlacementMode()
        {
            PlacementMode = ArrowDirection switch
            {
                Dock.Left => PlacementMode.Right,
                Dock.Top => PlacementMode.Bottom,
                Dock.Right => PlacementMode.Left,
                _ => PlacementMode.Top
            };
        }

        public Dock ArrowDirection
        {
            get => GetValue(ArrowDirectionProperty);
            set
            {
                SetValue(ArrowDirectionProperty, value);
                // Repeats the mapping of UpdatePlacementMode for direct assignment, but a value
                // outside the four Dock members reaches the throw arm here instead of mapping to
                // Top.
                PlacementMode = value switch
                {
                    Dock.Left => PlacementMode.Right,
                    Dock.Top => PlacementMode.Bottom,
                    Dock.Right => PlacementMode.Left,
                    Dock.Bottom => PlacementMode.Top,
                    _ => throw new ArgumentOutOfRangeException(nameof(value))
                };
            }
        }

        #region ShowBubble

        public static readonly StyledProperty<bool> ShowBubbleProperty =
            AvaloniaProperty.Register<Bubble, bool>(nameof(ShowBubbleProperty), false,
                false,
                BindingMode.OneWay);

        public bool ShowBubble
        {
            get => GetValue(ShowBubbleProperty);
            set { SetValue(ShowBubbleProperty, value); }
        }

        #endregion

        #region BubbleText

        public static readonly StyledProperty<string> BubbleTextProperty =
            AvaloniaProperty.Register<Bubble, string>(nameof(BubbleTextProperty), null,
                false,
                BindingMode.OneWay);

        public string BubbleText
        {
            get => GetValue(BubbleTextProperty);
            set { SetValue(BubbleTextProperty, value); }
        }

        #endregion

        #region HorizontalOffsetProperty

        public static readonly StyledProperty<int> HorizontalOffsetProperty =
            AvaloniaProperty.Register<Bubble, int>(nameof(HorizontalOffset), 0,
                false,
                BindingMode.OneWay);

        public int HorizontalOffset
        {
            get => GetValue(HorizontalOffsetProperty);
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        #endregion

        #region Url

        public static readonly StyledProperty<string> UrlProperty =
            AvaloniaProperty.Register<Bubble, string>(nameof(UrlProperty), null,
                false,
                BindingMode.OneWay);

        public string Url
        {
            get => GetValue(UrlProperty);
            set { SetValue(UrlProperty, value); }
        }

        #endregion

        #region IsOpened

        public static readonly StyledProperty<bool> IsOpenedProperty =
            AvaloniaProperty.Register<Bubble, bool>(nameof(IsOpenedProperty), false,
                false,
                BindingMode.OneWay);

        public bool IsOpened
        {
            get => GetValue(IsOpenedProperty);
            set { SetValue(IsOpenedProperty, value); }
        }

        #endregion

        /// <summary>
        /// A plain CLR property with no change notification, written only by UpdatePlacementMode
        /// and the ArrowDirection setter. Its Top default matches the Bottom default of
        /// ArrowDirection.
        /// </summary>
        public PlacementMode PlacementMode { get; private set; } = PlacementMode.Top;

        public Bubble()
        {
            // Loads the XAML markup paired with this class, which builds the control's visual
            // content.
            AvaloniaXamlLoader.Load(this);
        }


        /// <summary>
        /// Acts only while ShowBubble is true, so a later tap after hiding does nothing. The URL is
        /// opened only when it is non-empty, and only in that case is IsOpened set to true.
        /// </summary>
        private void Bubble_Tapped(object sender, RoutedEventArgs e)
        {
            //实现通知框显示一次后，就不再显示功能。
            if (ShowBubble)
            {
                ShowBubble = false;
                if (!string.IsNullOrEmpty(Url))
                {
                    BrowserCommand.OpenUrl(Url);
                    IsOpened = true;
                }
            }
        }

        /// <summary>
        /// Hides the bubble without opening the URL and leaves IsOpened unchanged.
        /// </summary>
        private void ClosedPrivotecIcon_Click(object sender, RoutedEventArgs e)
        {
            //实现通知框显示一次后，就不再显示功能。
            ShowBubble = false;
        }
    }
}
