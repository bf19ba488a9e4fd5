/*
 * Shows a turnover string in the TextBlock named "data_panel" from the loaded markup. The Turnover
 * direct property stores the value and raises a change notice, then copies the value straight into
 * that TextBlock, so the text follows every set without a binding.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class TurnoverBoard : PrivotecControl
    {
        public static readonly DirectProperty<TurnoverBoard, string> TurnoverProperty =
            AvaloniaProperty.RegisterDirect<TurnoverBoard, string>("Turnover",
                component => component.Turnover,
                (component, data) => component.Turnover = data);

        private readonly TextBlock _turnoverData;

        private string _turnover;

        public TurnoverBoard()
        {
            AvaloniaXamlLoader.Load(this);
            // The lookup must come after the markup is loaded, and the Turnover setter relies on
            // this field being found.
            _turnoverData = this.FindControl<TextBlock>("data_panel");
        }

        public string Turnover
        {
            get => _turnover;
            set
            {
                SetAndRaise(TurnoverProperty, ref _turnover, value);
                // The text is written even when SetAndRaise finds the value unchanged, so the
                // display always shows the last value set.
                _turnoverData.Text = value;
            }
        }
    }
}
