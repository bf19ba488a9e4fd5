/*
 * Stand-in for the plot control of OxyPlot's Avalonia renderer (not served by NuGet), written
 * from the project's callers. Plot keeps the Series and Axes declared in XAML as logical children
 * (so their bindings and resources resolve), builds one OxyPlot.Core PlotModel from them on each
 * render and draws it through PlotBase. It has no mouse controller or tracker: the charts do their
 * own pointer handling.
 */
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Metadata;

[assembly: XmlnsDefinition("http://oxyplot.org/avalonia", "OxyPlot.Avalonia")]

namespace OxyPlot.Avalonia;

public class Plot : PlotBase
{
    private static readonly PlotModel Defaults = new PlotModel();

    public static readonly StyledProperty<Thickness> PlotMarginsProperty =
        AvaloniaProperty.Register<Plot, Thickness>(nameof(PlotMargins), Defaults.PlotMargins.ToThickness());

    public static readonly StyledProperty<Color> PlotAreaBorderColorProperty =
        AvaloniaProperty.Register<Plot, Color>(nameof(PlotAreaBorderColor), Defaults.PlotAreaBorderColor.ToColor());

    public static readonly StyledProperty<Thickness> PlotAreaBorderThicknessProperty =
        AvaloniaProperty.Register<Plot, Thickness>(nameof(PlotAreaBorderThickness), Defaults.PlotAreaBorderThickness.ToThickness());

    public static readonly StyledProperty<Color> TextColorProperty =
        AvaloniaProperty.Register<Plot, Color>(nameof(TextColor), Defaults.TextColor.ToColor());

    /// <summary>Kept for the XAML that sets it; the stand-in never zooms on the wheel anyway.</summary>
    public static readonly StyledProperty<bool> IsMouseWheelEnabledProperty =
        AvaloniaProperty.Register<Plot, bool>(nameof(IsMouseWheelEnabled), true);

    private readonly PlotModel model = new PlotModel();

    public Plot()
    {
        ((IPlotModel)model).AttachPlotView(this);
        Series.ResetBehavior = ResetBehavior.Remove;
        Axes.ResetBehavior = ResetBehavior.Remove;
        Series.CollectionChanged += ChildrenChanged;
        Axes.CollectionChanged += ChildrenChanged;
    }

    public AvaloniaList<Series> Series { get; } = new AvaloniaList<Series>();

    public AvaloniaList<Axis> Axes { get; } = new AvaloniaList<Axis>();

    /// <summary>
    /// The margins set; a side left automatic (NaN) reads as the margin the last render gave it,
    /// from which the charts' cross line measures the plot area.
    /// </summary>
    public Thickness PlotMargins
    {
        get
        {
            var set = GetValue(PlotMarginsProperty);
            var actual = model.ActualPlotMargins;
            static double Side(double value, double rendered) => double.IsNaN(value) ? rendered : value;
            return new Thickness(Side(set.Left, actual.Left), Side(set.Top, actual.Top), Side(set.Right, actual.Right), Side(set.Bottom, actual.Bottom));
        }
        set => SetValue(PlotMarginsProperty, value);
    }

    public Color PlotAreaBorderColor
    {
        get => GetValue(PlotAreaBorderColorProperty);
        set => SetValue(PlotAreaBorderColorProperty, value);
    }

    public Thickness PlotAreaBorderThickness
    {
        get => GetValue(PlotAreaBorderThicknessProperty);
        set => SetValue(PlotAreaBorderThicknessProperty, value);
    }

    public Color TextColor
    {
        get => GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    public bool IsMouseWheelEnabled
    {
        get => GetValue(IsMouseWheelEnabledProperty);
        set => SetValue(IsMouseWheelEnabledProperty, value);
    }

    /// <summary>The model built from Series and Axes.</summary>
    public override PlotModel ActualModel => model;

    protected override void UpdateModel()
    {
        model.Series.Clear();
        foreach (var s in Series)
            model.Series.Add(s.CreateModel());
        model.Axes.Clear();
        foreach (var a in Axes)
            model.Axes.Add(a.CreateModel());
        model.PlotMargins = GetValue(PlotMarginsProperty).ToOxyThickness();
        model.PlotAreaBorderColor = PlotAreaBorderColor.ToOxyColor();
        model.PlotAreaBorderThickness = PlotAreaBorderThickness.ToOxyThickness();
        model.TextColor = TextColor.ToOxyColor();
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == PlotMarginsProperty || change.Property == PlotAreaBorderColorProperty
            || change.Property == PlotAreaBorderThicknessProperty || change.Property == TextColorProperty)
            InvalidatePlot();
    }

    private void ChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.OldItems != null)
            foreach (ILogical child in e.OldItems)
                LogicalChildren.Remove(child);
        if (e.NewItems != null)
            foreach (ILogical child in e.NewItems)
                LogicalChildren.Add(child);
        InvalidatePlot();
    }
}
