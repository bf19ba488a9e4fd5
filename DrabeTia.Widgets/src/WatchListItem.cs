/*
 * Draws one watch-list row as a Border loaded from XAML, exposing name, name colour, code, latest
 * price, change and change percentage as styled properties. When Latest moves past a small
 * tolerance, the row's background flashes for one second: red on a rise, green on a fall. Each
 * direction's animation is built on first use from an application brush resource and cached in a
 * field, so later flashes replay it. If the resource is missing, that flash is skipped and the
 * build is retried on the next change.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia;
using System;

namespace DrabeTia.Widgets
{
    public class WatchListItem : Border
    {
        #region 内部字段
        /// <summary>
        /// Null until the first rise flash finds its brush. After that, the same Animation instance
        /// is replayed on every rise.
        /// </summary>
        private Animation? _raiseAnimation;
        private Animation? _fallAnimation;
        #endregion 内部字段

        #region 依赖属性


        public static readonly StyledProperty<string> SecurityNameProperty = AvaloniaProperty.Register<WatchListItem, string>(nameof(SecurityName));
        public static readonly StyledProperty<Brush> SecurityNameForegroundProperty = AvaloniaProperty.Register<WatchListItem, Brush>(nameof(SecurityNameForeground));
        public static readonly StyledProperty<string> CodeProperty = AvaloniaProperty.Register<WatchListItem, string>(nameof(Code));

        /// <summary>
        /// Typed as Price rather than a number; Latest_Changed reads PriceValue from both the old
        /// and the new value.
        /// </summary>
        public static readonly StyledProperty<Price> LatestProperty = AvaloniaProperty.Register<WatchListItem, Price>(nameof(Latest));
        public static readonly StyledProperty<Price> RiseProperty = AvaloniaProperty.Register<WatchListItem, Price>(nameof(Rise));
        public static readonly StyledProperty<double> RisePercentageProperty = AvaloniaProperty.Register<WatchListItem, double>(nameof(RisePercentage));

        #endregion 依赖属性

        #region CLR属性

        /// <summary>
        /// 证券名称
        /// </summary>
        public string SecurityName
        {
            get => GetValue(SecurityNameProperty);
            set => SetValue(SecurityNameProperty, value);
        }

        /// <summary>
        /// 证券名称颜色
        /// </summary>
        public Brush SecurityNameForeground
        {
            get => GetValue(SecurityNameForegroundProperty);
            set => SetValue(SecurityNameForegroundProperty, value);
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string Code
        {
            get => GetValue(CodeProperty);
            set => SetValue(CodeProperty, value);
        }

        /// <summary>
        /// 现价
        /// </summary>
        public Price Latest
        {
            get => GetValue(LatestProperty);
            set => SetValue(LatestProperty, value);
        }

        /// <summary>
        /// 涨幅
        /// </summary>
        public Price Rise
        {
            get => GetValue(RiseProperty);
            set => SetValue(RiseProperty, value);
        }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double RisePercentage
        {
            get => GetValue(RisePercentageProperty);
            set => SetValue(RisePercentageProperty, value);
        }
        #endregion CLR属性


        /// <summary>
        /// 上涨或下跌闪烁持续时间
        /// </summary>
        private readonly double _duration = 1.0;
        public WatchListItem() : base()
        {
            InitializeComponent();
        }


        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void CallRaiseAnimation()
        {
            if (_raiseAnimation == null)
            {
                // When Red3 is absent or not a SolidColorBrush, the method returns before caching
                // anything, so no flash shows and the lookup is repeated on the next rise.
                if (!(Application.Current.TryFindResource(BrushKeys.Red3, out var resource) && resource is SolidColorBrush))
                {
                    return;
                }
                if (resource is not SolidColorBrush brush)
                {
                    return;
                }
                // The gradient runs horizontally from transparent black at the midpoint to the
                // resource colour at the right edge. For a 200-pixel row, x=100 is fully
                // transparent and x=200 shows the full Red3 colour, so the tint builds toward the
                // right side.
                var brushAnimation = new LinearGradientBrush
                {
                    StartPoint = new RelativePoint(0.5f, 0.5f, RelativeUnit.Relative),
                    EndPoint = new RelativePoint(1.0f, 0.5f, RelativeUnit.Relative),
                    GradientStops = new GradientStops
                    {
                        new GradientStop(Color.FromArgb(0, 0, 0, 0), 0.0f),
                        new GradientStop(brush.Color, 1.0f)
                    }
                };

                // Both key frames, at cue 0 and cue 1, set the same gradient, so nothing is
                // interpolated. The Background holds that gradient unchanged for _duration, one
                // second, with no fade between.
                _raiseAnimation = new Animation
                {
                    Duration = TimeSpan.FromSeconds(_duration),
                    Children =
                    {
                        new KeyFrame
                        {
                            Cue = new Cue(0.0f),
                            Setters =
                            {
                                new Setter(BackgroundProperty,brushAnimation)
                            }
                        },
                        new KeyFrame
                        {
                            Cue = new Cue(1.0f),
                            Setters =
                            {
                                new Setter(BackgroundProperty,brushAnimation)
                            }
                        }
                    }
                };
            }

            // The task from RunAsync is not awaited, so the price change that triggered the flash
            // completes at once while the animation plays on.
            _raiseAnimation.RunAsync(this);
        }

        private void CallFallAnimation()
        {
            if (_fallAnimation == null)
            {
                // Follows the same rules as the rise path, using the Green3 resource: a missing or
                // non-solid brush means no fall flash and nothing cached.
                if (!(Application.Current.TryFindResource(BrushKeys.Green3, out var resource) && resource is SolidColorBrush))
                {
                    return;
                }
                if (resource is not SolidColorBrush brush)
                {
                    return;
                }
                var brushAnimation = new LinearGradientBrush
                {
                    StartPoint = new RelativePoint(0.5f, 0.5f, RelativeUnit.Relative),
                    EndPoint = new RelativePoint(1.0f, 0.5f, RelativeUnit.Relative),
                    GradientStops = new GradientStops
                    {
                        new GradientStop(Color.FromArgb(0, 0, 0, 0), 0.0f),
                        new GradientStop(brush.Color, 1.0f)
                    }
                };

                _fallAnimation = new Animation
                {
                    Duration = TimeSpan.FromSeconds(_duration),
                    Children =
                    {
                        new KeyFrame
                        {
                            Cue = new Cue(0.0f),
                            Setters = {new Setter(BackgroundProperty,brushAnimation)}
                        },
                        new KeyFrame
                        {
                            Cue = new Cue(1.0f),
                            Setters = {new Setter(BackgroundProperty,brushAnimation)}
                        }
                    }
                };
            }

            _fallAnimation.RunAsync(this);
        }


        //现价更改事件
        private static void Latest_Changed(AvaloniaPropertyChangedEventArgs args)
        {
            // Nothing happens unless both OldValue and NewValue are Price instances.
            if (args.Sender is WatchListItem watchListItem && args.NewValue is Price newPrice && args.OldValue is Price oldPrice)
            {
                // The 1e-05 margin ignores tiny float differences. From 10.00, a new value of
                // 10.000005 causes no flash, 10.01 starts the rise animation and 9.99 the fall
                // animation.
                if (newPrice.PriceValue > oldPrice.PriceValue + 1e-05)
                {
                    watchListItem.CallRaiseAnimation();
                }
                // The two tests exclude each other, so at most one animation starts per change,
                // and a value within the margin starts none.
                if (newPrice.PriceValue < oldPrice.PriceValue - 1e-05)
                {
                    watchListItem.CallFallAnimation();
                }
            }
        }
    }
}
