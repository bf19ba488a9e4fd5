/*
 * Exposes a view model and a stock count as direct properties that the loaded markup reaches by
 * looking up this control as a parent: Count fills the header text and ViewModel becomes the
 * grid's DataContext.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets;

public partial class ConstituentStockBoard : PrivotecControl
{
    private object _viewModel;
    private int _count;

    public object ViewModel
    {
        get => _viewModel;
        // SetAndRaise notifies only when the value actually changes, and that notification is what
        // re-evaluates the grid's DataContext binding.
        set => SetAndRaise(ViewModelProperty, ref _viewModel, value);
    }

    public int Count
    {
        get => _count;
        set => SetAndRaise(CountProperty, ref _count, value);
    }

    public ConstituentStockBoard()
    {
        InitializeComponent();
    }


    /// <summary>
    /// Passing false skips loading the markup, leaving the control without its header and grid.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }

    /// <summary>
    /// Defaults to null, so the grid has no DataContext until a view model is assigned.
    /// </summary>
    public static readonly DirectProperty<ConstituentStockBoard, object> ViewModelProperty =
        AvaloniaProperty.RegisterDirect<ConstituentStockBoard, object>(nameof(ViewModel), component => component.ViewModel, (component, data) => component.ViewModel = data, null, BindingMode.OneWay, true);

    /// <summary>
    /// Defaults to 0, so the header reports zero stocks until a count is supplied.
    /// </summary>
    public static readonly DirectProperty<ConstituentStockBoard, int> CountProperty =
        AvaloniaProperty.RegisterDirect<ConstituentStockBoard, int>(nameof(Count), component => component.Count, (component, data) => component.Count = data, 0, BindingMode.OneWay, true);
}
