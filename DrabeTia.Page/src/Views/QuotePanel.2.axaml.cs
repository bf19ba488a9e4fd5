/*
 * Loads its XAML layout and forwards refresh start and stop requests to the QuoteViewModel held in
 * DataContext by executing its commands. When page info changes, it builds finance and
 * important-data strategies from the new SecurityPageInfo and assigns them to the handicap
 * sub-view-models.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.Glue;
using DrabeTia.Page.Pages;
using DrabeTia.Page.Strategy;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Controls;
using System.Reactive;

namespace DrabeTia.Page.Views
{
    public class QuotePanel : PrivotecControl
    {
        
        public QuotePanel()
        {
            InitializeComponent();
        }


        public override void MarketChanged(string market)
        {
            
        }

        public override void StartRefreshData()
        {
            var vm = DataContext as QuoteViewModel;
            // The null-conditional chain makes this a no-op when DataContext is not a
            // QuoteViewModel or the command is unset.
            vm?.StartRefreshDataCommand?.Execute(Unit.Default)?.Subscribe();
        }

        public override void StopRefreshData()
        {
            var vm = DataContext as QuoteViewModel;
            vm?.StopRefreshDataCommand?.Execute(Unit.Default)?.Subscribe();

        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        protected override void OnPageInfoChanged(AvaloniaPropertyChangedEventArgs args)
        {
            base.OnPageInfoChanged(args);
            var vm =  DataContext as QuoteViewModel;

            // The `as` cast passes null to the factory when the new value is not a
            // SecurityPageInfo.
            vm.HandicapViewModel.FinancePanel.FinanceStrategy = StrategyFactory.CreateFinanceDataStrategy(args.NewValue as SecurityPageInfo);

            vm.HandicapViewModel.WatchBoard.ImportantDataStrategy = StrategyFactory.CreateImportantDataStrategy(args.NewValue as SecurityPageInfo);
        }
    }
}
