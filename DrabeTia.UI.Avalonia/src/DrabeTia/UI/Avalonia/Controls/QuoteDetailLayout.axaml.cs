/*
 * Lays out a quote detail view whose tab buttons report clicks through a bindable TabChange
 * command.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls.Layout;
using System.Windows.Input;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class QuoteDetailLayout : BaseLayout
    {
        private ICommand _tabChange;
        public static readonly DirectProperty<QuoteDetailLayout, ICommand> TabChangeProperty =
           AvaloniaProperty.RegisterDirect<QuoteDetailLayout, ICommand>(
                nameof(TabChangeProperty),
               control => control._tabChange,
              (control, command) => control._tabChange = command);

        public ICommand TabChange
        {
            get { return _tabChange; }
            set { SetAndRaise(TabChangeProperty, ref _tabChange, value); }
        }
        public QuoteDetailLayout() : base()
        {
            InitializeComponent();

            // Runs after the XAML load so the panel can be found. Handling bubbled Click events
            // lets this one handler catch clicks from every child button and pass the routed
            // arguments to TabChange.
            this.FindControl<StackPanel>("pnlButtons").AddHandler(Button.ClickEvent, new System.EventHandler<RoutedEventArgs>((sender, args) =>
                {
                    TabChange?.Execute(args);
                }), global::Avalonia.Interactivity.RoutingStrategies.Direct | global::Avalonia.Interactivity.RoutingStrategies.Bubble);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
