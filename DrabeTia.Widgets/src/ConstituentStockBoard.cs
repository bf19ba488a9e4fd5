/*
 * An Avalonia control that exposes two bindable direct properties, ViewModel and Count, whose
 * setters raise change notifications through SetAndRaise; the constructor loads the control's XAML
 * content.
 */
using Avalonia;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class ConstituentStockBoard : PrivotecControl
    {
        /// <summary>
        /// Direct property backed by _viewModel; it binds one-way by default and has data
        /// validation enabled.
        /// </summary>
        public static readonly DirectProperty<ConstituentStockBoard, object> ViewModelProperty = AvaloniaProperty.RegisterDirect<ConstituentStockBoard, object>(nameof(ViewModel), component => component.ViewModel, (component, data) => component.ViewModel = data, defaultBindingMode: Avalonia.Data.BindingMode.OneWay, enableDataValidation: true);

        /// <summary>
        /// Same pattern as ViewModel, with a default value of 0.
        /// </summary>
        public static readonly DirectProperty<ConstituentStockBoard, int> CountProperty =
            AvaloniaProperty.RegisterDirect<ConstituentStockBoard, int>(nameof(Count), component => component.Count,
                (component, data) => component.Count = data, 0, Avalonia.Data.BindingMode.OneWay, true);

        private object _viewModel;
        private int _count;

        public object ViewModel
        {
            get => _viewModel;
            // SetAndRaise updates the field and notifies bindings when the value changes.
            set => SetAndRaise(ViewModelProperty, ref _viewModel, value);
        }

        public int Count
        {
            get => _count;
            set => SetAndRaise(CountProperty, ref _count, value);
        }

        public ConstituentStockBoard()
        {
            // Loads the XAML markup that belongs to this class.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
    }
}
