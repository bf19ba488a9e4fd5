/*
 * Stand-in for the axis wrappers of OxyPlot's Avalonia renderer: XAML-side axes whose styled
 * properties (bindable, resource-aware) are copied onto one OxyPlot.Core axis each time the
 * owning Plot renders. A property change repaints the plot. An automatic (NaN) Minimum or
 * Maximum reads as the range the last render showed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using OxyPlot.Axes;

namespace OxyPlot.Avalonia;

public abstract class Axis : Control
{
    private static readonly OxyPlot.Axes.LinearAxis Defaults = new OxyPlot.Axes.LinearAxis();

    public static readonly StyledProperty<string> KeyProperty = AvaloniaProperty.Register<Axis, string>(nameof(Key));
    public static readonly StyledProperty<AxisPosition> PositionProperty = AvaloniaProperty.Register<Axis, AxisPosition>(nameof(Position), Defaults.Position);
    public static readonly StyledProperty<double> MinimumProperty = AvaloniaProperty.Register<Axis, double>(nameof(Minimum), Defaults.Minimum);
    public static readonly StyledProperty<double> MaximumProperty = AvaloniaProperty.Register<Axis, double>(nameof(Maximum), Defaults.Maximum);
    public static readonly StyledProperty<bool> IsZoomEnabledProperty = AvaloniaProperty.Register<Axis, bool>(nameof(IsZoomEnabled), Defaults.IsZoomEnabled);
    public static readonly StyledProperty<bool> IsPanEnabledProperty = AvaloniaProperty.Register<Axis, bool>(nameof(IsPanEnabled), Defaults.IsPanEnabled);
    public static readonly StyledProperty<string> StringFormatProperty = AvaloniaProperty.Register<Axis, string>(nameof(StringFormat));
    public static readonly StyledProperty<TickStyle> TickStyleProperty = AvaloniaProperty.Register<Axis, TickStyle>(nameof(TickStyle), Defaults.TickStyle);
    public static readonly StyledProperty<LineStyle> MajorGridlineStyleProperty = AvaloniaProperty.Register<Axis, LineStyle>(nameof(MajorGridlineStyle), Defaults.MajorGridlineStyle);
    public static readonly StyledProperty<Color> MajorGridlineColorProperty = AvaloniaProperty.Register<Axis, Color>(nameof(MajorGridlineColor), Defaults.MajorGridlineColor.ToColor());
    public static readonly StyledProperty<double> IntervalLengthProperty = AvaloniaProperty.Register<Axis, double>(nameof(IntervalLength), Defaults.IntervalLength);
    public static readonly StyledProperty<Func<double, string>> LabelFormatterProperty = AvaloniaProperty.Register<Axis, Func<double, string>>(nameof(LabelFormatter));

    /// <summary>The OxyPlot.Core axis this wrapper feeds; set once by the derived class.</summary>
    public OxyPlot.Axes.Axis InternalAxis { get; protected set; }

    public string Key { get => GetValue(KeyProperty); set => SetValue(KeyProperty, value); }
    public AxisPosition Position { get => GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
    /// <summary>The bound or set limit; left automatic (NaN), the limit the last render showed, as the charts' cross line reads it.</summary>
    public double Minimum { get => Shown(GetValue(MinimumProperty), InternalAxis?.ActualMinimum); set => SetValue(MinimumProperty, value); }
    public double Maximum { get => Shown(GetValue(MaximumProperty), InternalAxis?.ActualMaximum); set => SetValue(MaximumProperty, value); }
    public bool IsZoomEnabled { get => GetValue(IsZoomEnabledProperty); set => SetValue(IsZoomEnabledProperty, value); }
    public bool IsPanEnabled { get => GetValue(IsPanEnabledProperty); set => SetValue(IsPanEnabledProperty, value); }
    public string StringFormat { get => GetValue(StringFormatProperty); set => SetValue(StringFormatProperty, value); }
    public TickStyle TickStyle { get => GetValue(TickStyleProperty); set => SetValue(TickStyleProperty, value); }
    public LineStyle MajorGridlineStyle { get => GetValue(MajorGridlineStyleProperty); set => SetValue(MajorGridlineStyleProperty, value); }
    public Color MajorGridlineColor { get => GetValue(MajorGridlineColorProperty); set => SetValue(MajorGridlineColorProperty, value); }
    public double IntervalLength { get => GetValue(IntervalLengthProperty); set => SetValue(IntervalLengthProperty, value); }
    public Func<double, string> LabelFormatter { get => GetValue(LabelFormatterProperty); set => SetValue(LabelFormatterProperty, value); }

    public virtual OxyPlot.Axes.Axis CreateModel()
    {
        SynchronizeProperties(InternalAxis);
        return InternalAxis;
    }

    protected virtual void SynchronizeProperties(OxyPlot.Axes.Axis axis)
    {
        axis.Key = Key;
        axis.Position = Position;
        axis.Minimum = GetValue(MinimumProperty);
        axis.Maximum = GetValue(MaximumProperty);
        axis.IsZoomEnabled = IsZoomEnabled;
        axis.IsPanEnabled = IsPanEnabled;
        axis.StringFormat = StringFormat;
        axis.TickStyle = TickStyle;
        axis.MajorGridlineStyle = MajorGridlineStyle;
        axis.MajorGridlineColor = MajorGridlineColor.ToOxyColor();
        axis.IntervalLength = IntervalLength;
        axis.LabelFormatter = LabelFormatter;
        axis.IsAxisVisible = IsVisible;
    }

    private static double Shown(double value, double? rendered) => double.IsNaN(value) ? rendered ?? value : value;

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        (Parent as Plot)?.InvalidatePlot(false);
    }
}

public class LinearAxis : Axis
{
    public LinearAxis()
    {
        InternalAxis = new OxyPlot.Axes.LinearAxis();
    }
}
