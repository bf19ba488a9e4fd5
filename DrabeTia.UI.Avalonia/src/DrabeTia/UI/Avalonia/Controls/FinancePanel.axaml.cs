/*
 * Hosts a finance view as a control. It creates its own FinanceViewModel as the data context,
 * keeps the FinanceDatas property in that view model, and forwards market changes and refresh
 * start and stop requests to commands, passing the current security for refresh.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class FinancePanel : PrivotecControl
    {
        private readonly FinanceViewModel viewModel;
        /// <summary>
        /// The value is stored in the view model, not in this control. Assigning null is ignored
        /// and keeps the current data.
        /// </summary>
        public static readonly DirectProperty<FinancePanel, FinanceData> FinanceDatasProperty =
            AvaloniaProperty.RegisterDirect<FinancePanel, FinanceData>(
                nameof(FinanceDatas),
                component => component.viewModel.FinanceDatas,
                (component, data) =>
                {
                    if (data != null)
                        component.viewModel.FinanceDatas = data;
                });

        public FinanceData FinanceDatas
        {
            get { return GetValue(FinanceDatasProperty); }
            set { SetValue(FinanceDatasProperty, value); }
        }

        public FinancePanel()
        {
            InitializeComponent();
            viewModel = new FinanceViewModel();
            this.DataContext = viewModel;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public override void MarketChanged(string market)
        {
            this.MarketChangedCommand?.Execute(market);
        }

        public override void StartRefreshData()
        {
            // With no security there is nothing to refresh, so the command is skipped.
            if (Security != null)
            {
                this.StartRefreshDataCommand?.Execute(Security.Security);
            }
        }

        public override void StopRefreshData()
        {
            if (Security != null)
            {
                this.StopRefreshDataCommand?.Execute(Security.Security);
            }
        }
    }
}
