/*
 * Holds the row's display values as styled properties that the markup binds to, and plays a
 * one-second background flash when the latest price moves. Latest_Changed compares the old and new
 * Price and picks the rise or the fall animation. Each animation is built on first use from an
 * application brush resource, kept in its field, and then rerun on this control for later changes.
 * The rise path uses the Red3 brush and the fall path uses Green3.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;
using DrabeTia.Glue;
using DrabeTia.UI;
using System;
using System.Reactive;

namespace DrabeTia.Widgets;

public partial class WatchListItem : Border
{

    #region Properties
    public static readonly StyledProperty<string> SecurityNameProperty =
       AvaloniaProperty.Register<WatchListItem, string>(nameof(SecurityName));

    public static readonly StyledProperty<Brush> SecurityNameForegroundProperty =
       AvaloniaProperty.Register<WatchListItem, Brush>(nameof(SecurityNameForeground));

    public static readonly StyledProperty<string> CodeProperty =
       AvaloniaProperty.Register<WatchListItem, string>(nameof(Code));

    /// <summary>
    /// Latest drives both the price text and the flash, while Rise and RisePercentage only set the
    /// text and its colour in the markup.
    /// </summary>
    public static readonly StyledProperty<Price> LatestProperty =
       AvaloniaProperty.Register<WatchListItem, Price>(nameof(Latest));

    public static readonly StyledProperty<Price> RiseProperty =
       AvaloniaProperty.Register<WatchListItem, Price>(nameof(Rise));

    public static readonly StyledProperty<double> RisePercentageProperty =
       AvaloniaProperty.Register<WatchListItem, double>(nameof(RisePercentage));

    public string SecurityName
    {
        get => GetValue(SecurityNameProperty);
        set => SetValue(SecurityNameProperty, value);
    }

    public Brush SecurityNameForeground
    {
        get => GetValue(SecurityNameForegroundProperty);
        set => SetValue(SecurityNameForegroundProperty, value);
    }

    public string Code
    {
        get => GetValue(CodeProperty);
        set => SetValue(CodeProperty, value);
    }

    public Price Latest
    {
        get => GetValue(LatestProperty);
        set => SetValue(LatestProperty, value);
    }

    public Price Rise
    {
        get => GetValue(RiseProperty);
        set => SetValue(RiseProperty, value);
    }

    public double RisePercentage
    {
        get => GetValue(RisePercentageProperty);
        set => SetValue(RisePercentageProperty, value);
    }

    #endregion


    #region Animation

    /// <summary>
    /// Length in seconds of both flashes, read only when each animation is first built.
    /// </summary>
    private readonly double _duration = 1.0;

    /// <summary>
    /// Built lazily by CallRaiseAnimation and reused after that; it stays null while the Red3 brush
    /// cannot be found, so each call retries the lookup.
    /// </summary>
    private Animation _raiseAnimation = null;

    /// <summary>
    /// Built lazily by CallFallAnimation from Green3, with the same retry behaviour as the rise
    /// animation.
    /// </summary>
    private Animation _fallAnimation = null;

    private void CallRaiseAnimation()
    {
        if (_raiseAnimation == null)
        {
            // A missing resource, or one that is not a SolidColorBrush, ends the call with no
            // flash and leaves the cache empty.
            if (!Application.Current.TryFindResource(BrushKeys.Red3, out var resource))
            {
                return;
            }
            if (resource is not SolidColorBrush)
            {
                return;
            }
            var brush = resource as SolidColorBrush;

            // The gradient runs from transparent at the horizontal centre to the brush colour at
            // the right edge, so the tint grows toward the price column; under the default pad
            // spread the left half stays transparent.
            var backgroundBrush = new LinearGradientBrush
            {
                StartPoint = new RelativePoint(0.5, 0.5, RelativeUnit.Relative),
                EndPoint = new RelativePoint(1, 0.5, RelativeUnit.Relative),
                GradientStops =
                {
                new GradientStop(new Color(0, 0, 0, 0), 0),
                new GradientStop(brush.Color, 1)
                }
            };

            // Both key frames set the same brush, so the background holds the gradient unchanged
            // for the whole duration instead of fading.
            var firstKeyFrame = new KeyFrame();
            firstKeyFrame.Cue = new Cue(0);
            firstKeyFrame.Setters.Add(new Setter(BackgroundProperty, backgroundBrush));

            var secondKeyFrame = new KeyFrame();
            secondKeyFrame.Cue = new Cue(1);
            secondKeyFrame.Setters.Add(new Setter(BackgroundProperty, backgroundBrush));


            _raiseAnimation = new Animation();
            _raiseAnimation.Duration = TimeSpan.FromSeconds(_duration);
            _raiseAnimation.Children.Add(firstKeyFrame);
            _raiseAnimation.Children.Add(secondKeyFrame);
        }

        // Runs the cached animation against this control's Background without waiting for it to
        // finish.
        _raiseAnimation.RunAsync(this);
    }

    private void CallFallAnimation()
    {
        if (_fallAnimation == null)
        {
            if (!Application.Current.TryFindResource(BrushKeys.Green3, out var resource))
            {
                return;
            }
            if (resource is not SolidColorBrush)
            {
                return;
            }
            var brush = resource as SolidColorBrush;

            // Same gradient shape as the rise flash, coloured from Green3 instead.
            var backgroundBrush = new LinearGradientBrush
            {
                StartPoint = new RelativePoint(0.5, 0.5, RelativeUnit.Relative),
                EndPoint = new RelativePoint(1, 0.5, RelativeUnit.Relative),
                GradientStops =
                {
                    new GradientStop(new Color(0, 0, 0, 0), 0),
                    new GradientStop(brush.Color, 1)
                }
            };

            var firstKeyFrame = new KeyFrame();
            firstKeyFrame.Cue = new Cue(0);
            firstKeyFrame.Setters.Add(new Setter(BackgroundProperty, backgroundBrush));

            var secondKeyFrame = new KeyFrame();
            secondKeyFrame.Cue = new Cue(1);
            secondKeyFrame.Setters.Add(new Setter(BackgroundProperty, backgroundBrush));


            _fallAnimation = new Animation();
            _fallAnimation.Duration = TimeSpan.FromSeconds(_duration);
            _fallAnimation.Children.Add(firstKeyFrame);
            _fallAnimation.Children.Add(secondKeyFrame);
        }

        _fallAnimation.RunAsync(this);
    }

    #endregion

    static WatchListItem() => LatestProperty.Changed.AddClassHandler<WatchListItem>((_, args) => Latest_Changed(args));

    public WatchListItem()
    {
        InitializeComponent();
    }




    /// <summary>
    /// Property-change handler for Latest. It does nothing unless the sender is a WatchListItem and
    /// both the old and new values are Price, so a change from or to null never flashes.
    /// </summary>
    private static void Latest_Changed(AvaloniaPropertyChangedEventArgs args)
    {
        if (args.Sender is WatchListItem && args.NewValue is Price && args.OldValue is Price)
        {
            var newPrice = (Price)args.NewValue;

            var oldPrice = (Price)args.OldValue;

            var item = args.Sender as WatchListItem;

            // The 0.00001 margin ignores tiny moves: from 10.0 to 10.000005 neither branch runs,
            // while 10.0 to 10.01 runs the rise flash.
            if (newPrice.PriceValue > oldPrice.PriceValue + 0.00001)
            {
                item.CallRaiseAnimation();
            }

            // This test and the rise test cannot both be true, so at most one flash starts per
            // change.
            if (newPrice.PriceValue < oldPrice.PriceValue - 0.00001)
            {
                item.CallFallAnimation();
            }

        }
    }


}
