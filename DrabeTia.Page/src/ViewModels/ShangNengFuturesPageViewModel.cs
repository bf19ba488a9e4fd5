/*
 * Shows one block's futures, grouped by kind, in a grid that takes its contracts from a local
 * list. InitData creates the kind command, sets up the grid and starts InitKindBarData. That
 * method fetches a kind-to-contracts map for the block, caches it, and hands the kind names and
 * the block to InitKindBarHandle. KindSelectionChanged reads that cache, writes the chosen
 * contracts into the grid's local list and requests fresh data.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.SelfStock.Common;
using DrabeTia.Glue;
using DrabeTia.Page.Interfaces;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;

namespace DrabeTia.Page.ViewModels
{
    public class ShangNengFuturesPageViewModel : ViewModelBase
    {
        public SecurityGridViewModel? SecurityGridWidgetViewModel { get; private set; }

        public List<DataField>? DisplayQuoteFields { get; set; }

        /// <summary>
        /// Replaced as a whole, never merged. Until the fetch completes it is empty, so every
        /// selection yields an empty grid.
        /// </summary>
        private Dictionary<string, List<Security>> _kindLinkSecuritiesCache = new Dictionary<string, List<Security>>();

        private FuturesKindDataHandle? _initKindBarHandle;
        public FuturesKindDataHandle? InitKindBarHandle
        {
            get => _initKindBarHandle;
            set => this.RaiseAndSetIfChanged(ref _initKindBarHandle, value);
        }


        private readonly Block _currentBlock = Blocks.ShanghaiEngery;
        public ReactiveCommand<string, Unit>? KindSelectionChangedCommand { get => _kindSelectionChangedCommand; set => this.RaiseAndSetIfChanged(ref _kindSelectionChangedCommand, value); }

        private ReactiveCommand<string, Unit>? _kindSelectionChangedCommand = null;
        public ShangNengFuturesPageViewModel() 
        {
            SecurityGridWidgetViewModel = new SecurityGridViewModel();
        }
        public void InitData()
        {
            KindSelectionChangedCommand = ReactiveCommand.Create<string>(KindSelectionChanged);

            SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, Blocks.local_securities, QuoteFields.full_code, GRID_TYPE.FutureShangNengSecurity);

            InitKindBarData();
        }
        public void KindSelectionChanged(string name)
        {
            var localSecurityList = SecurityGridWidgetViewModel.FetchSecurityList as ILocalSecurityList;

            List<Security> subSecurities = new List<Security>();

            // Any name that is not a key gets every kind's contracts, joined in dictionary order.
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
            var dicLinkCache = await FuturesHelps.RequestKindBarData(_currentBlock);

            // Compares only the number of kinds. The empty starting cache plus a reply of, say, 5
            // kinds replaces the cache and calls the handle with 5 names. A reply with the same
            // count keeps the old cache and skips the handle.
            if (_kindLinkSecuritiesCache.Keys.Count != dicLinkCache.Count)
            {
                _kindLinkSecuritiesCache = dicLinkCache;
                InitKindBarHandle?.Invoke(_kindLinkSecuritiesCache.Keys.ToList(), _currentBlock);
            }
        }
    }
}
