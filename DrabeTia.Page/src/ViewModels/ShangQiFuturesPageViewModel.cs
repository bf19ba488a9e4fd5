/*
 * Shows the contracts of one futures block, split into kinds, in a grid fed from a local list.
 * InitData wires KindSelectionChanged to a command, sets up the grid and starts InitKindBarData.
 * That fetch fills the kind-to-contracts cache and reports the kind names, together with the
 * block, through InitKindBarHandle. Each selection copies contracts out of the cache into the
 * grid's local list, then asks the grid to fetch data and sets its title.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.SelfStock.Common;
using DrabeTia.Glue;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using DrabeTia.Page.Interfaces;
using ReactiveUI;


namespace DrabeTia.Page.ViewModels
{
    public class ShangQiFuturesPageViewModel : ViewModelBase
    {
        public SecurityGridViewModel? SecurityGridWidgetViewModel { get; private set; }

        public List<DataField>? DisplayQuoteFields { get; set; }

        /// <summary>
        /// Starts empty and is swapped for the fetched map, so selections made before the fetch
        /// finishes show no contracts.
        /// </summary>
        private Dictionary<string, List<Security>> _kindLinkSecuritiesCache = new Dictionary<string, List<Security>>();

        private FuturesKindDataHandle? _initKindBarHandle;
        public FuturesKindDataHandle? InitKindBarHandle { get => _initKindBarHandle; set => this.RaiseAndSetIfChanged(ref _initKindBarHandle, value); }


        private readonly Block _currentBlock = Blocks.shang_futures;
        public ReactiveCommand<string, Unit>? KindSelectionChangedCommand { get => _kindSelectionChangedCommand; set => this.RaiseAndSetIfChanged(ref _kindSelectionChangedCommand, value); }

        private ReactiveCommand<string, Unit>? _kindSelectionChangedCommand = null;

        public ShangQiFuturesPageViewModel()
        {
            SecurityGridWidgetViewModel = new SecurityGridViewModel();
        }
        public void InitData()
        {
            KindSelectionChangedCommand = ReactiveCommand.Create<string>(KindSelectionChanged);

            SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, Blocks.local_securities, QuoteFields.full_code, GRID_TYPE.FutureShangQiSecurity);

            InitKindBarData();
        }
        public void KindSelectionChanged(string name)
        {
            var localSecurityList = SecurityGridWidgetViewModel.FetchSecurityList as ILocalSecurityList;

            List<Security> subSecurities = new List<Security>();

            // A known kind gives only its own contracts, and any other name merges all kinds in
            // the cache's order.
            if (_kindLinkSecuritiesCache.ContainsKey(name))
            {
                subSecurities.AddRange(_kindLinkSecuritiesCache[name]);
            }
            else
            {
                foreach (var item in _kindLinkSecuritiesCache)
                {
                    subSecurities.AddRange(item.Value);
                }
            }

            if (localSecurityList != null)
            {
                localSecurityList.LocalSecurities = subSecurities;
            }

            SecurityGridWidgetViewModel.RequestSecurityData();

            SecurityGridWidgetViewModel.CurrentTitle = name;
        }
        public async void InitKindBarData()
        {
            Dictionary<string, List<Security>> dicLinkCache = await FuturesHelps.RequestKindBarData(_currentBlock);

            // Only a change in the number of kinds counts. For example, 0 cached and 6 fetched
            // swaps in the reply and calls the handle, while 6 and 6 leaves both unchanged even if
            // the contracts differ.
            if (_kindLinkSecuritiesCache.Keys.Count != dicLinkCache.Count)
            {
                _kindLinkSecuritiesCache = dicLinkCache;
                InitKindBarHandle?.Invoke(_kindLinkSecuritiesCache.Keys.ToList(), _currentBlock);
            }
        }
    }
}
