/*
 * Shows a list of market-change entries passed in through a direct property, and labels the panel
 * with the date of the first entry. A second direct property holds a command that the tag
 * templates in the markup reach through a binding to their parent board. The constructor must find
 * both named controls first, because the collection setter writes to them.
 */
using Avalonia;
using Avalonia.Controls;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util.Inherit;
using System.Windows.Input;


namespace DrabeTia.Widgets
{
    public partial class MarketChangeBoard : PrivotecControl
    {
        public static readonly DirectProperty<MarketChangeBoard, PrivotecObservableCollection<MarketChangeData>> MarketChangeDatasProperty =
        AvaloniaProperty.RegisterDirect<MarketChangeBoard, PrivotecObservableCollection<MarketChangeData>>(
            nameof(MarketChangeDatas),
            component => component.MarketChangeDatas,
            (component, data) => component.MarketChangeDatas = data,
            enableDataValidation: true);



        private readonly TextBlock _date;
        private readonly ListBox _list;
        private PrivotecObservableCollection<MarketChangeData> _marketChangeDatas;
        public PrivotecObservableCollection<MarketChangeData> MarketChangeDatas
        {
            get => _marketChangeDatas;
            set
            {
                SetAndRaise(MarketChangeDatasProperty, ref _marketChangeDatas, value);
                _list.ItemsSource = value;
                // If the value is null or empty, the previous date text stays. Otherwise the date
                // comes from index zero, not from comparing times.
                if (value != null && value.Count > 0)
                {
                    // Formats as a four-digit year, two-digit month and two-digit day, joined by
                    // hyphens.
                    _date.Text = value[0].Time.ToString("yyyy-MM-dd");
                }

            }
        }



        /// <summary>
        /// Registered as ChangeSecurityCommand, so bindings must use that name.
        /// </summary>
        public static readonly DirectProperty<MarketChangeBoard, ICommand> ChanageSecurityCommandProperty =
            AvaloniaProperty.RegisterDirect<MarketChangeBoard, ICommand>(
                nameof(ChangeSecurityCommand),
                control => control.ChangeSecurityCommand,
                (control, command) => control.ChangeSecurityCommand = command,
                enableDataValidation: true);

        private ICommand _changeSecurityCommand;
        public ICommand ChangeSecurityCommand
        {
            get => _changeSecurityCommand;
            set => SetAndRaise(ChanageSecurityCommandProperty, ref _changeSecurityCommand, value);
        }





        public MarketChangeBoard()
        {
            InitializeComponent();
            _date = this.FindControl<TextBlock>("date_panel");
            _list = this.FindControl<ListBox>("list");
        }


    }


}
