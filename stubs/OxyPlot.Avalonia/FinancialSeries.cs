/*
 * Stand-in for the candle and bar series wrappers of OxyPlot's Avalonia renderer, written from the
 * charts' markup: XAML-side series whose data fields and colours are copied onto OxyPlot.Core's
 * CandleStickSeries and LinearBarSeries when the owning Plot renders (see Series.cs).
 */
using Avalonia;
using Avalonia.Media;

namespace OxyPlot.Avalonia;

public class CandleStickSeries : XYAxisSeries
{
    private static readonly OxyPlot.Series.CandleStickSeries D = new OxyPlot.Series.CandleStickSeries();

    public static readonly StyledProperty<string> DataFieldXProperty = AvaloniaProperty.Register<CandleStickSeries, string>(nameof(DataFieldX));
    public static readonly StyledProperty<string> DataFieldOpenProperty = AvaloniaProperty.Register<CandleStickSeries, string>(nameof(DataFieldOpen));
    public static readonly StyledProperty<string> DataFieldHighProperty = AvaloniaProperty.Register<CandleStickSeries, string>(nameof(DataFieldHigh));
    public static readonly StyledProperty<string> DataFieldLowProperty = AvaloniaProperty.Register<CandleStickSeries, string>(nameof(DataFieldLow));
    public static readonly StyledProperty<string> DataFieldCloseProperty = AvaloniaProperty.Register<CandleStickSeries, string>(nameof(DataFieldClose));
    public static readonly StyledProperty<Color> IncreasingColorProperty = AvaloniaProperty.Register<CandleStickSeries, Color>(nameof(IncreasingColor), D.IncreasingColor.ToColor());
    public static readonly StyledProperty<Color> DecreasingColorProperty = AvaloniaProperty.Register<CandleStickSeries, Color>(nameof(DecreasingColor), D.DecreasingColor.ToColor());

    public CandleStickSeries()
    {
        InternalSeries = new OxyPlot.Series.CandleStickSeries();
    }

    public string DataFieldX { get => GetValue(DataFieldXProperty); set => SetValue(DataFieldXProperty, value); }
    public string DataFieldOpen { get => GetValue(DataFieldOpenProperty); set => SetValue(DataFieldOpenProperty, value); }
    public string DataFieldHigh { get => GetValue(DataFieldHighProperty); set => SetValue(DataFieldHighProperty, value); }
    public string DataFieldLow { get => GetValue(DataFieldLowProperty); set => SetValue(DataFieldLowProperty, value); }
    public string DataFieldClose { get => GetValue(DataFieldCloseProperty); set => SetValue(DataFieldCloseProperty, value); }
    public Color IncreasingColor { get => GetValue(IncreasingColorProperty); set => SetValue(IncreasingColorProperty, value); }
    public Color DecreasingColor { get => GetValue(DecreasingColorProperty); set => SetValue(DecreasingColorProperty, value); }

    protected override void SynchronizeProperties(OxyPlot.Series.Series series)
    {
        base.SynchronizeProperties(series);
        var s = (OxyPlot.Series.CandleStickSeries)series;
        s.DataFieldX = DataFieldX;
        s.DataFieldOpen = DataFieldOpen;
        s.DataFieldHigh = DataFieldHigh;
        s.DataFieldLow = DataFieldLow;
        s.DataFieldClose = DataFieldClose;
        s.IncreasingColor = IncreasingColor.ToOxyColor();
        s.DecreasingColor = DecreasingColor.ToOxyColor();
    }
}

public class LinearBarSeries : XYAxisSeries
{
    private static readonly OxyPlot.Series.LinearBarSeries D = new OxyPlot.Series.LinearBarSeries();

    public static readonly StyledProperty<string> DataFieldXProperty = AvaloniaProperty.Register<LinearBarSeries, string>(nameof(DataFieldX));
    public static readonly StyledProperty<string> DataFieldYProperty = AvaloniaProperty.Register<LinearBarSeries, string>(nameof(DataFieldY));
    public static readonly StyledProperty<Color> FillColorProperty = AvaloniaProperty.Register<LinearBarSeries, Color>(nameof(FillColor), D.FillColor.ToColor());
    public static readonly StyledProperty<Color> NegativeFillColorProperty = AvaloniaProperty.Register<LinearBarSeries, Color>(nameof(NegativeFillColor), D.NegativeFillColor.ToColor());

    public LinearBarSeries()
    {
        InternalSeries = new OxyPlot.Series.LinearBarSeries();
    }

    public string DataFieldX { get => GetValue(DataFieldXProperty); set => SetValue(DataFieldXProperty, value); }
    public string DataFieldY { get => GetValue(DataFieldYProperty); set => SetValue(DataFieldYProperty, value); }
    public Color FillColor { get => GetValue(FillColorProperty); set => SetValue(FillColorProperty, value); }
    public Color NegativeFillColor { get => GetValue(NegativeFillColorProperty); set => SetValue(NegativeFillColorProperty, value); }

    protected override void SynchronizeProperties(OxyPlot.Series.Series series)
    {
        base.SynchronizeProperties(series);
        var s = (OxyPlot.Series.LinearBarSeries)series;
        s.DataFieldX = DataFieldX;
        s.DataFieldY = DataFieldY;
        s.FillColor = FillColor.ToOxyColor();
        s.NegativeFillColor = NegativeFillColor.ToOxyColor();
    }
}
