/*
 * Stand-in for the series wrappers of OxyPlot's Avalonia renderer: XAML-side series whose styled
 * properties and ItemsSource are copied onto one OxyPlot.Core series (InternalSeries, kept for the
 * wrapper's lifetime, so hit tests see what was drawn) each time the owning Plot renders. Any
 * property change repaints the plot. Derived wrappers set InternalSeries in their constructor and
 * extend SynchronizeProperties.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using OxyPlot.Series;

namespace OxyPlot.Avalonia;

public abstract class Series : ItemsControl
{
    public static readonly StyledProperty<string> TitleProperty = AvaloniaProperty.Register<Series, string>(nameof(Title));

    /// <summary>Copied to the model only when set, so OxyPlot's own default stays otherwise.</summary>
    public static readonly StyledProperty<string> TrackerFormatStringProperty = AvaloniaProperty.Register<Series, string>(nameof(TrackerFormatString));

    public OxyPlot.Series.Series InternalSeries { get; protected set; }

    public string Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public string TrackerFormatString { get => GetValue(TrackerFormatStringProperty); set => SetValue(TrackerFormatStringProperty, value); }

    /// <summary>Repaints the plot that holds the changed series.</summary>
    public static void AppearanceChanged(AvaloniaObject d, AvaloniaPropertyChangedEventArgs e)
    {
        ((d as Control)?.Parent as Plot)?.InvalidatePlot(false);
    }

    public virtual OxyPlot.Series.Series CreateModel()
    {
        SynchronizeProperties(InternalSeries);
        return InternalSeries;
    }

    protected virtual void SynchronizeProperties(OxyPlot.Series.Series series)
    {
        series.Title = Title;
        series.IsVisible = IsVisible;
        if (TrackerFormatString != null)
            series.TrackerFormatString = TrackerFormatString;
        if (series is ItemsSeries items)
            items.ItemsSource = ItemsSource;
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        AppearanceChanged(this, change);
    }
}

public abstract class XYAxisSeries : Series
{
    public static readonly StyledProperty<string> XAxisKeyProperty = AvaloniaProperty.Register<XYAxisSeries, string>(nameof(XAxisKey));
    public static readonly StyledProperty<string> YAxisKeyProperty = AvaloniaProperty.Register<XYAxisSeries, string>(nameof(YAxisKey));

    public string XAxisKey { get => GetValue(XAxisKeyProperty); set => SetValue(XAxisKeyProperty, value); }
    public string YAxisKey { get => GetValue(YAxisKeyProperty); set => SetValue(YAxisKeyProperty, value); }

    protected override void SynchronizeProperties(OxyPlot.Series.Series series)
    {
        base.SynchronizeProperties(series);
        var s = (OxyPlot.Series.XYAxisSeries)series;
        s.XAxisKey = XAxisKey;
        s.YAxisKey = YAxisKey;
    }
}

public class LineSeries : XYAxisSeries
{
    private static readonly OxyPlot.Series.LineSeries D = new OxyPlot.Series.LineSeries();

    public static readonly StyledProperty<Color> ColorProperty = AvaloniaProperty.Register<LineSeries, Color>(nameof(Color), D.Color.ToColor());
    public static readonly StyledProperty<string> DataFieldXProperty = AvaloniaProperty.Register<LineSeries, string>(nameof(DataFieldX));
    public static readonly StyledProperty<string> DataFieldYProperty = AvaloniaProperty.Register<LineSeries, string>(nameof(DataFieldY));
    public static readonly StyledProperty<bool> CanTrackerInterpolatePointsProperty = AvaloniaProperty.Register<LineSeries, bool>(nameof(CanTrackerInterpolatePoints), D.CanTrackerInterpolatePoints);
    public static readonly StyledProperty<double> StrokeThicknessProperty = AvaloniaProperty.Register<LineSeries, double>(nameof(StrokeThickness), D.StrokeThickness);
    public static readonly StyledProperty<LineStyle> LineStyleProperty = AvaloniaProperty.Register<LineSeries, LineStyle>(nameof(LineStyle), D.LineStyle);
    public static readonly StyledProperty<LineJoin> LineJoinProperty = AvaloniaProperty.Register<LineSeries, LineJoin>(nameof(LineJoin), D.LineJoin);
    public static readonly StyledProperty<double[]> DashesProperty = AvaloniaProperty.Register<LineSeries, double[]>(nameof(Dashes), D.Dashes);
    public static readonly StyledProperty<Color> BrokenLineColorProperty = AvaloniaProperty.Register<LineSeries, Color>(nameof(BrokenLineColor), D.BrokenLineColor.ToColor());
    public static readonly StyledProperty<LineStyle> BrokenLineStyleProperty = AvaloniaProperty.Register<LineSeries, LineStyle>(nameof(BrokenLineStyle), D.BrokenLineStyle);
    public static readonly StyledProperty<double> BrokenLineThicknessProperty = AvaloniaProperty.Register<LineSeries, double>(nameof(BrokenLineThickness), D.BrokenLineThickness);
    public static readonly StyledProperty<Action<List<ScreenPoint>, List<ScreenPoint>>> DecimatorProperty = AvaloniaProperty.Register<LineSeries, Action<List<ScreenPoint>, List<ScreenPoint>>>(nameof(Decimator), D.Decimator);
    public static readonly StyledProperty<double> MinimumSegmentLengthProperty = AvaloniaProperty.Register<LineSeries, double>(nameof(MinimumSegmentLength), D.MinimumSegmentLength);
    public static readonly StyledProperty<MarkerType> MarkerTypeProperty = AvaloniaProperty.Register<LineSeries, MarkerType>(nameof(MarkerType), D.MarkerType);
    public static readonly StyledProperty<double> MarkerSizeProperty = AvaloniaProperty.Register<LineSeries, double>(nameof(MarkerSize), D.MarkerSize);
    public static readonly StyledProperty<Color> MarkerFillProperty = AvaloniaProperty.Register<LineSeries, Color>(nameof(MarkerFill), D.MarkerFill.ToColor());
    public static readonly StyledProperty<Color> MarkerStrokeProperty = AvaloniaProperty.Register<LineSeries, Color>(nameof(MarkerStroke), D.MarkerStroke.ToColor());
    public static readonly StyledProperty<double> MarkerStrokeThicknessProperty = AvaloniaProperty.Register<LineSeries, double>(nameof(MarkerStrokeThickness), D.MarkerStrokeThickness);
    public static readonly StyledProperty<int> MarkerResolutionProperty = AvaloniaProperty.Register<LineSeries, int>(nameof(MarkerResolution), D.MarkerResolution);
    public static readonly StyledProperty<ScreenPoint[]> MarkerOutlineProperty = AvaloniaProperty.Register<LineSeries, ScreenPoint[]>(nameof(MarkerOutline), D.MarkerOutline);
    public static readonly StyledProperty<string> LabelFormatStringProperty = AvaloniaProperty.Register<LineSeries, string>(nameof(LabelFormatString), D.LabelFormatString);

    public LineSeries()
    {
        InternalSeries = new OxyPlot.Series.LineSeries();
    }

    public Color Color { get => GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    public string DataFieldX { get => GetValue(DataFieldXProperty); set => SetValue(DataFieldXProperty, value); }
    public string DataFieldY { get => GetValue(DataFieldYProperty); set => SetValue(DataFieldYProperty, value); }
    public bool CanTrackerInterpolatePoints { get => GetValue(CanTrackerInterpolatePointsProperty); set => SetValue(CanTrackerInterpolatePointsProperty, value); }
    public double StrokeThickness { get => GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    public LineStyle LineStyle { get => GetValue(LineStyleProperty); set => SetValue(LineStyleProperty, value); }
    public LineJoin LineJoin { get => GetValue(LineJoinProperty); set => SetValue(LineJoinProperty, value); }
    public double[] Dashes { get => GetValue(DashesProperty); set => SetValue(DashesProperty, value); }
    public Color BrokenLineColor { get => GetValue(BrokenLineColorProperty); set => SetValue(BrokenLineColorProperty, value); }
    public LineStyle BrokenLineStyle { get => GetValue(BrokenLineStyleProperty); set => SetValue(BrokenLineStyleProperty, value); }
    public double BrokenLineThickness { get => GetValue(BrokenLineThicknessProperty); set => SetValue(BrokenLineThicknessProperty, value); }
    public Action<List<ScreenPoint>, List<ScreenPoint>> Decimator { get => GetValue(DecimatorProperty); set => SetValue(DecimatorProperty, value); }
    public double MinimumSegmentLength { get => GetValue(MinimumSegmentLengthProperty); set => SetValue(MinimumSegmentLengthProperty, value); }
    public MarkerType MarkerType { get => GetValue(MarkerTypeProperty); set => SetValue(MarkerTypeProperty, value); }
    public double MarkerSize { get => GetValue(MarkerSizeProperty); set => SetValue(MarkerSizeProperty, value); }
    public Color MarkerFill { get => GetValue(MarkerFillProperty); set => SetValue(MarkerFillProperty, value); }
    public Color MarkerStroke { get => GetValue(MarkerStrokeProperty); set => SetValue(MarkerStrokeProperty, value); }
    public double MarkerStrokeThickness { get => GetValue(MarkerStrokeThicknessProperty); set => SetValue(MarkerStrokeThicknessProperty, value); }
    public int MarkerResolution { get => GetValue(MarkerResolutionProperty); set => SetValue(MarkerResolutionProperty, value); }
    public ScreenPoint[] MarkerOutline { get => GetValue(MarkerOutlineProperty); set => SetValue(MarkerOutlineProperty, value); }
    public string LabelFormatString { get => GetValue(LabelFormatStringProperty); set => SetValue(LabelFormatStringProperty, value); }

    protected override void SynchronizeProperties(OxyPlot.Series.Series series)
    {
        base.SynchronizeProperties(series);
        var s = (OxyPlot.Series.LineSeries)series;
        s.Color = Color.ToOxyColor();
        s.DataFieldX = DataFieldX;
        s.DataFieldY = DataFieldY;
        s.CanTrackerInterpolatePoints = CanTrackerInterpolatePoints;
        s.StrokeThickness = StrokeThickness;
        s.LineStyle = LineStyle;
        s.LineJoin = LineJoin;
        s.Dashes = Dashes;
        s.BrokenLineColor = BrokenLineColor.ToOxyColor();
        s.BrokenLineStyle = BrokenLineStyle;
        s.BrokenLineThickness = BrokenLineThickness;
        s.Decimator = Decimator;
        s.MinimumSegmentLength = MinimumSegmentLength;
        s.MarkerType = MarkerType;
        s.MarkerSize = MarkerSize;
        s.MarkerFill = MarkerFill.ToOxyColor();
        s.MarkerStroke = MarkerStroke.ToOxyColor();
        s.MarkerStrokeThickness = MarkerStrokeThickness;
        s.MarkerResolution = MarkerResolution;
        s.MarkerOutline = MarkerOutline;
        s.LabelFormatString = LabelFormatString;
    }
}

/// <summary>
/// The line series the charts declare for their price, average and indicator lines and look up
/// by Tag or Title; it draws as a LineSeries.
/// </summary>
public class TrendSeries : LineSeries
{
}

public class PieSeries : Series
{
    private static readonly OxyPlot.Series.PieSeries D = new OxyPlot.Series.PieSeries();

    public static readonly StyledProperty<double> InnerDiameterProperty = AvaloniaProperty.Register<PieSeries, double>(nameof(InnerDiameter), D.InnerDiameter);
    public static readonly StyledProperty<double> StrokeThicknessProperty = AvaloniaProperty.Register<PieSeries, double>(nameof(StrokeThickness), D.StrokeThickness);
    public static readonly StyledProperty<Color> InsideLabelColorProperty = AvaloniaProperty.Register<PieSeries, Color>(nameof(InsideLabelColor), D.InsideLabelColor.ToColor());
    public static readonly StyledProperty<double> StartAngleProperty = AvaloniaProperty.Register<PieSeries, double>(nameof(StartAngle), D.StartAngle);
    public static readonly StyledProperty<double> AngleSpanProperty = AvaloniaProperty.Register<PieSeries, double>(nameof(AngleSpan), D.AngleSpan);
    public static readonly StyledProperty<string> LabelFieldProperty = AvaloniaProperty.Register<PieSeries, string>(nameof(LabelField), D.LabelField);
    public static readonly StyledProperty<string> ValueFieldProperty = AvaloniaProperty.Register<PieSeries, string>(nameof(ValueField), D.ValueField);
    public static readonly StyledProperty<string> ColorFieldProperty = AvaloniaProperty.Register<PieSeries, string>(nameof(ColorField), D.ColorField);

    public PieSeries()
    {
        InternalSeries = new OxyPlot.Series.PieSeries();
    }

    public double InnerDiameter { get => GetValue(InnerDiameterProperty); set => SetValue(InnerDiameterProperty, value); }
    public double StrokeThickness { get => GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    public Color InsideLabelColor { get => GetValue(InsideLabelColorProperty); set => SetValue(InsideLabelColorProperty, value); }
    public double StartAngle { get => GetValue(StartAngleProperty); set => SetValue(StartAngleProperty, value); }
    public double AngleSpan { get => GetValue(AngleSpanProperty); set => SetValue(AngleSpanProperty, value); }
    public string LabelField { get => GetValue(LabelFieldProperty); set => SetValue(LabelFieldProperty, value); }
    public string ValueField { get => GetValue(ValueFieldProperty); set => SetValue(ValueFieldProperty, value); }
    public string ColorField { get => GetValue(ColorFieldProperty); set => SetValue(ColorFieldProperty, value); }

    protected override void SynchronizeProperties(OxyPlot.Series.Series series)
    {
        base.SynchronizeProperties(series);
        var s = (OxyPlot.Series.PieSeries)series;
        s.InnerDiameter = InnerDiameter;
        s.StrokeThickness = StrokeThickness;
        s.InsideLabelColor = InsideLabelColor.ToOxyColor();
        s.StartAngle = StartAngle;
        s.AngleSpan = AngleSpan;
        s.LabelField = LabelField;
        s.ValueField = ValueField;
        s.ColorField = ColorField;
    }
}
