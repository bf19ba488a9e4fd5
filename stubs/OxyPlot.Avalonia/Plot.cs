/*
 * Stand-in for the plot control of OxyPlot's Avalonia renderer (not served by NuGet), written
 * from the project's callers. Plot keeps the Series and Axes declared in XAML as logical children
 * (so their bindings and resources resolve), builds one OxyPlot.Core PlotModel from them on each
 * render and draws it through AvaloniaRenderContext. It has no mouse controller or tracker: the
 * charts do their own pointer handling.
 */
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Metadata;
using Avalonia.Threading;

[assembly: XmlnsDefinition("http://oxyplot.org/avalonia", "OxyPlot.Avalonia")]

namespace OxyPlot.Avalonia;

public class Plot : TemplatedControl, IPlotView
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

    static Plot()
    {
        AffectsRender<Plot>(PlotMarginsProperty, PlotAreaBorderColorProperty, PlotAreaBorderThicknessProperty, TextColorProperty);
    }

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

    public Thickness PlotMargins
    {
        get => GetValue(PlotMarginsProperty);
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

    /// <summary>The model built from Series and Axes; its InvalidatePlot repaints this control.</summary>
    public PlotModel ActualModel => model;

    Model IView.ActualModel => model;

    IController IView.ActualController => null;

    public OxyRect ClientArea => new OxyRect(0, 0, Bounds.Width, Bounds.Height);

    /// <summary>
    /// Asks for a repaint from any thread. Every render copies the wrappers onto the model and
    /// reads the series data again, so updateData makes no difference here.
    /// </summary>
    public void InvalidatePlot(bool updateData = true)
    {
        if (Dispatcher.UIThread.CheckAccess())
            InvalidateVisual();
        else
            Dispatcher.UIThread.Post(InvalidateVisual);
    }

    public override void Render(DrawingContext context)
    {
        var size = Bounds.Size;
        if (Background != null)
            context.FillRectangle(Background, new Rect(size));
        SynchronizeModel();
        ((IPlotModel)model).Update(true);
        ((IPlotModel)model).Render(new AvaloniaRenderContext(context), size.Width, size.Height);
    }

    private void SynchronizeModel()
    {
        model.Series.Clear();
        foreach (var s in Series)
            model.Series.Add(s.CreateModel());
        model.Axes.Clear();
        foreach (var a in Axes)
            model.Axes.Add(a.CreateModel());
        model.PlotMargins = PlotMargins.ToOxyThickness();
        model.PlotAreaBorderColor = PlotAreaBorderColor.ToOxyColor();
        model.PlotAreaBorderThickness = PlotAreaBorderThickness.ToOxyThickness();
        model.TextColor = TextColor.ToOxyColor();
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

    void IPlotView.HideTracker() { }

    void IPlotView.ShowTracker(TrackerHitResult trackerHitResult) { }

    void IPlotView.SetClipboardText(string text) { }

    void IView.SetCursorType(CursorType cursorType) { }

    void IView.HideZoomRectangle() { }

    void IView.ShowZoomRectangle(OxyRect rectangle) { }
}
