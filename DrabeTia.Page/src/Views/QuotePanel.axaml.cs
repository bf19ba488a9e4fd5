/*
 * Passes requests to start and stop refreshing on to the view model's commands, and when the page
 * info changes it sets finance and key-data strategies built from the new security info. Every
 * method finds the view model through DataContext.
 */
using System;
using Avalonia.Controls;
using DrabeTia.Glue;
using DrabeTia.Page.Pages;
using DrabeTia.Page.Strategy;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using reactive = DrabeTia.Page.ViewModels.QuoteViewModel;

namespace DrabeTia.Page.Views
{
    public partial class QuotePanel : PrivotecControl, IHotKey
    {
        public QuotePanel() : base()
        {
            InitializeComponent();
        }

        public override void MarketChanged(string market)
        {
        }

        public override void StartRefreshData()
        {
            var vm = DataContext as reactive;
            if (vm == null) { return; }
            // ReactiveCommand.Execute returns a cold observable, so Subscribe is what runs the
            // command; the null-conditional skips an unset command.
            vm.StartRefreshDataCommand?.Execute().Subscribe();
        }

        public override void StopRefreshData()
        {
            var vm = DataContext as reactive;
            if (vm == null) { return; }
            vm.StopRefreshDataCommand?.Execute().Subscribe();
        }

        protected override void OnPageInfoChanged(Avalonia.AvaloniaPropertyChangedEventArgs args)
        {
            base.OnPageInfoChanged(args);
            var viewModel = DataContext as reactive;
            // Both strategies come from the same new value; if that value isn't a
            // SecurityPageInfo, the as-cast hands the factory null.
            viewModel.HandicapViewModel.FinancePanel.FinanceStrategy = StrategyFactory.CreateFinanceDataStrategy(args.NewValue as SecurityPageInfo);
            viewModel.HandicapViewModel.WatchBoard.ImportantDataStrategy = StrategyFactory.CreateImportantDataStrategy(args.NewValue as SecurityPageInfo);
        }
    }
}
