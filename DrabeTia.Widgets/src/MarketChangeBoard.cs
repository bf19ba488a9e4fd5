/*
 * Shows a dated list of market-change entries and holds a command for switching the selected
 * security. Assigning MarketChangeDatas pushes the collection straight into the templated ListBox
 * and stamps the date header from the first entry. The named controls are looked up right after
 * the XAML loads, so the property setter depends on the constructor having run first.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using DrabeTia.Glue;
using Privotec.Core;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class MarketChangeBoard : PrivotecControl
    {

        
        private TextBlock _date;
        private ListBox _list;
        private ObservableCollection<MarketChangeData> _marketChangeDatas;
        
        private ICommand _changeSecurityCommand;

        /// <summary>
        /// Direct property, so bindings read and write the backing field through the getter and
        /// setter lambdas rather than the styled-value store.
        /// </summary>
        public static readonly DirectProperty<MarketChangeBoard, ObservableCollection<MarketChangeData>> MarketChangeDatasProperty =
            AvaloniaProperty.RegisterDirect<MarketChangeBoard, ObservableCollection<MarketChangeData>>(nameof(MarketChangeDatas),
                component => component.MarketChangeDatas,
                (component, data) => component.MarketChangeDatas = data, enableDataValidation: true); 
        
        public static readonly DirectProperty<MarketChangeBoard,ICommand> ChanageSecurityCommandProperty =
            AvaloniaProperty.RegisterDirect<MarketChangeBoard, ICommand>(nameof(ChangeSecurityCommand),
                control => control.ChangeSecurityCommand, (control, command) => control.ChangeSecurityCommand = command, enableDataValidation: true);
        
        public ObservableCollection<MarketChangeData> MarketChangeDatas
        {
            get => _marketChangeDatas;
            set
            {
              // Raises the change notification before touching the list, so listeners see the new
              // collection even if the later steps throw.
              SetAndRaise(MarketChangeDatasProperty,ref _marketChangeDatas,value);
                _list.Items = value;

                // For a null or empty collection the date text keeps whatever it showed before.
                // Otherwise the first entry's Time is used, e.g. a time on 5 March 2024 shows
                // "2024-03-05".
                if (value != null && value.Count > 0)
                {
                     _date.Text = value[0].Time.ToString("yyyy-MM-dd");
                }
            }
        }
        
        public ICommand ChangeSecurityCommand
        {
            get => _changeSecurityCommand;
            set => SetAndRaise(ChanageSecurityCommandProperty, ref _changeSecurityCommand, value);
        }
        
        public MarketChangeBoard()
        {
            // Must come first: FindControl only finds "date_panel" and "list" once the XAML has
            // built them.
            InitializeComponent();
            _date = this.FindControl<TextBlock>("date_panel");
            _list = this.FindControl<ListBox>("list");
            // Replaces the default items panel with a virtualizing stack panel, so large lists do
            // not create a container per entry up front.
            _list.ItemsPanel = new FuncTemplate<IPanel>(() => new PrivotecVirtualizingStackPanel());
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
