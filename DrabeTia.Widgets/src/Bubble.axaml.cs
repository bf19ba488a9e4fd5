/*
 * Shows its content with a popup tip anchored to it. The tip's placement is derived from
 * ArrowDirection. The XAML template binds ShowBubble two-way to the popup's IsOpen, so setting it
 * shows or hides the tip, and a light-dismiss click outside writes false back. Tapping the tip
 * hides it and, when Url is non-empty, opens that address through BrowserCommand and marks
 * IsOpened. The close icon only hides it.
 */
using System;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Media;

using CefNet.Avalonia.PrivotecCef;

using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets;

    public partial class Bubble : ContentControl
    {

        private void InitializeComponent() => Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);

        public Bubble()
        {
            // Loads the markup whose style supplies the template, the popup and the handlers wired
            // below.
            InitializeComponent();
        }

        public static readonly StyledProperty<Dock> ArrowDirectionProperty =
            AvaloniaProperty.Register<Bubble, Dock>(nameof(ArrowDirectionProperty), Dock.Bottom);
        /// <summary>
        /// Bound two-way to Popup.IsOpen, so it also turns false when the popup closes itself by
        /// light dismiss.
        /// </summary>
        public static readonly StyledProperty<bool> ShowBubbleProperty =
            AvaloniaProperty.Register<Bubble, bool>(nameof(ShowBubbleProperty));
        public static readonly StyledProperty<string> BubbleTextProperty =
            AvaloniaProperty.Register<Bubble, string>(nameof(BubbleTextProperty));
        /// <summary>
        /// Passed to the popup's HorizontalOffset to shift the tip sideways from its placement.
        /// </summary>
        public static readonly StyledProperty<int> HorizontalOffsetProperty =
            AvaloniaProperty.Register<Bubble, int>(nameof(HorizontalOffset), 0);
        public static readonly StyledProperty<string> UrlProperty =
            AvaloniaProperty.Register<Bubble, string>(nameof(UrlProperty));
        public static readonly StyledProperty<bool> IsOpenedProperty =
            AvaloniaProperty.Register<Bubble, bool>(nameof(IsOpenedProperty));

        /// <summary>
        /// Starts as Top to match the default ArrowDirection of Bottom. The template binds
        /// Popup.Placement to this value.
        /// </summary>
        public PlacementMode PlacementMode { get; private set; } = PlacementMode.Top;

        /// <summary>
        /// Bubble指示的方向
        /// </summary>
        public Dock ArrowDirection
        {
            get => GetValue(ArrowDirectionProperty);
            set
            {
                SetValue(ArrowDirectionProperty, value);
                // The popup goes on the side opposite the arrow so the arrow points back at the
                // content. For example, Dock.Left gives PlacementMode.Right. SetValue has already
                // run, so Dock.Fill is stored before the throw.
                PlacementMode = value switch
                {
                    (Dock.Bottom) => PlacementMode.Top,
                    (Dock.Top) => PlacementMode.Bottom,
                    (Dock.Left) => PlacementMode.Right,
                    (Dock.Right) => PlacementMode.Left,
                    _ => throw new ArgumentOutOfRangeException(nameof(value))
                }; ;
            }
        }

        /// <summary>
        /// 是否显示气泡
        /// </summary>
        public bool ShowBubble
        {
            get => GetValue(ShowBubbleProperty);
            set => SetValue(ShowBubbleProperty, value);
        }

        /// <summary>
        /// Bubble显示的文本
        /// </summary>
        public string BubbleText
        {
            get => GetValue(BubbleTextProperty);
            set => SetValue(BubbleTextProperty, value);
        }

        /// <summary>
        /// 气泡的水平偏移量
        /// </summary>
        public int HorizontalOffset
        {
            get => GetValue(HorizontalOffsetProperty);
            set => SetValue(HorizontalOffsetProperty, value);
        }

        /// <summary>
        /// 链接类型bubble设置该属性才会响应
        /// </summary>
        public string Url
        {
            get => GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        /// <summary>
        /// 跳转状态
        /// </summary>
        public bool IsOpened
        {
            get => GetValue(IsOpenedProperty);
            set => SetValue(IsOpenedProperty, value);
        }

        /// <summary>
        /// 用于控制气泡的点击
        /// </summary>
        private void Bubble_Tapped(object? sender, TappedEventArgs e)
        {
            // Taps while the tip is hidden do nothing. The tip is hidden before any page is
            // opened.
            if (ShowBubble)
            {
                ShowBubble = false;

                // A null or empty Url makes a plain tip, and a tap only hides it.
                if (!string.IsNullOrEmpty(Url))
                {
                    BrowserCommand.OpenUrl(Url);
                    // Set only after OpenUrl returns, and nothing in this class resets it to
                    // false.
                    IsOpened = true;
                }
            }
        }

        /// <summary>
        /// Hides the tip without opening Url or changing IsOpened.
        /// </summary>
        private void ClosedPrivotecIcon_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            ShowBubble = false;
        }
    }
