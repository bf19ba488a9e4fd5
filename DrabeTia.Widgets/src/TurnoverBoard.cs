/*
 * Shows a turnover value as text beside a fixed label for the two exchanges. The Turnover setter
 * raises the property change and then copies the string unchanged into the named text block, so
 * bound updates reach the screen with no formatting step.
 */
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace DrabeTia.Widgets;
public partial class TurnoverBoard : PrivotecControl
{
    public static readonly DirectProperty<TurnoverBoard, string> TurnoverProperty =
        AvaloniaProperty.RegisterDirect<TurnoverBoard, string>(nameof(Turnover),
            component => component.Turnover,
            (component, data) => component.Turnover = data,
            defaultBindingMode: BindingMode.OneWay,
            enableDataValidation: true);

    private readonly TextBlock _turnoverData;

    private string _turnover;
    public string Turnover
    {
        get => _turnover;
        set
        {
            SetAndRaise(TurnoverProperty, ref _turnover, value);
            // The text block is found in the constructor, which always runs before any property
            // set.
            _turnoverData.Text = value;
        }
    }

    private void InitializeComponent() => Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);

    public TurnoverBoard()
    {
        InitializeComponent();
        _turnoverData = this.FindControl<TextBlock>("data_panel");
    }
}
