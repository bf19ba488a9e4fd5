/*
 * Stand-in for the PlotView control of OxyPlot's Avalonia renderer (not served by NuGet): draws a
 * PlotModel given in code (Model), through PlotBase. DrabeTia.UI.Avalonia's Default.xaml styles it.
 */
using Avalonia;

namespace OxyPlot.Avalonia;

public class PlotView : PlotBase
{
    public static readonly StyledProperty<PlotModel> ModelProperty = AvaloniaProperty.Register<PlotView, PlotModel>(nameof(Model));

    public PlotModel Model
    {
        get => GetValue(ModelProperty);
        set => SetValue(ModelProperty, value);
    }

    public override PlotModel ActualModel => Model;

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property != ModelProperty)
            return;
        ((IPlotModel)change.GetOldValue<PlotModel>())?.AttachPlotView(null);
        ((IPlotModel)change.GetNewValue<PlotModel>())?.AttachPlotView(this);
        InvalidatePlot();
    }
}
