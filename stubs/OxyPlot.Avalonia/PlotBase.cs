/*
 * Stand-in for the base of the plot controls of OxyPlot's Avalonia renderer (not served by NuGet),
 * written from the project's callers and styles: draws its PlotModel through AvaloniaRenderContext.
 * When a style gives the control a template with a PART_Panel (as DrabeTia.UI.Avalonia's Default.xaml does), the
 * model is drawn on a surface placed in that panel, so the template's background lies under the
 * plot instead of over it; without such a template the control draws itself. There is no mouse
 * controller, so the zoom rectangle is never shown; its template is kept for the styles that set it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Threading;

namespace OxyPlot.Avalonia;

public abstract class PlotBase : TemplatedControl, IPlotView
{
    public static readonly StyledProperty<ControlTemplate> ZoomRectangleTemplateProperty =
        AvaloniaProperty.Register<PlotBase, ControlTemplate>(nameof(ZoomRectangleTemplate));

    private readonly Surface surface;
    private Panel panel;

    protected PlotBase()
    {
        surface = new Surface(this);
    }

    public ControlTemplate ZoomRectangleTemplate
    {
        get => GetValue(ZoomRectangleTemplateProperty);
        set => SetValue(ZoomRectangleTemplateProperty, value);
    }

    /// <summary>The model drawn; its InvalidatePlot repaints this control.</summary>
    public abstract PlotModel ActualModel { get; }

    Model IView.ActualModel => ActualModel;

    IController IView.ActualController => null;

    public OxyRect ClientArea => new OxyRect(0, 0, Bounds.Width, Bounds.Height);

    /// <summary>
    /// Asks for a repaint from any thread. Every render updates the model again, so updateData
    /// makes no difference here.
    /// </summary>
    public void InvalidatePlot(bool updateData = true)
    {
        if (Dispatcher.UIThread.CheckAccess())
            Repaint();
        else
            Dispatcher.UIThread.Post(Repaint);
    }

    /// <summary>Brings the model up to date with the control before it is drawn.</summary>
    protected virtual void UpdateModel()
    {
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        (surface.Parent as Panel)?.Children.Remove(surface);
        panel = e.NameScope.Find<Panel>("PART_Panel");
        panel?.Children.Add(surface);
    }

    public override void Render(DrawingContext context)
    {
        if (panel != null)
            return;
        if (Background != null)
            context.FillRectangle(Background, new Rect(Bounds.Size));
        Draw(context, Bounds.Size);
    }

    private void Repaint()
    {
        InvalidateVisual();
        surface.InvalidateVisual();
    }

    private void Draw(DrawingContext context, Size size)
    {
        var model = ActualModel;
        if (model == null)
            return;
        UpdateModel();
        ((IPlotModel)model).Update(true);
        ((IPlotModel)model).Render(new AvaloniaRenderContext(context), size.Width, size.Height);
    }

    void IPlotView.HideTracker() { }

    void IPlotView.ShowTracker(TrackerHitResult trackerHitResult) { }

    void IPlotView.SetClipboardText(string text) { }

    void IView.SetCursorType(CursorType cursorType) { }

    void IView.HideZoomRectangle() { }

    void IView.ShowZoomRectangle(OxyRect rectangle) { }

    /// <summary>The templated control's drawing area, inside PART_Panel.</summary>
    private sealed class Surface : Control
    {
        private readonly PlotBase owner;

        public Surface(PlotBase owner)
        {
            this.owner = owner;
        }

        public override void Render(DrawingContext context) => owner.Draw(context, Bounds.Size);
    }
}
