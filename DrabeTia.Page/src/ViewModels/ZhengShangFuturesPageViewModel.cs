/*
 * Fills a grid with one futures block's contracts, filtered by kind. InitData builds the kind
 * command, prepares the grid for a local contract list and starts InitKindBarData. The fetched
 * kind-to-contracts map becomes the cache, and its kind names go to InitKindBarHandle along with
 * the block so the view can list them. KindSelectionChanged turns a name into a contract list from
 * that cache, stores it as the grid's local list, then triggers a data request and a title change.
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
    public class ZhengShangFuturesPageViewModel : ViewModelBase
    {
        public SecurityGridViewModel? SecurityGridWidgetViewModel { get; private set; }

        public List<DataField>? DisplayQuoteFields { get; set; }

        /// <summary>
        /// Empty until the fetch returns, then replaced by the fetched map, so an early selection
        /// shows an empty grid.
        /// </summary>
        private Dictionary<string, List<Security>> _kindLinkSecuritiesCache = new Dictionary<string, List<Security>>();

        private FuturesKindDataHandle? _initKindBarHandle;
        public FuturesKindDataHandle? InitKindBarHandle { get => _initKindBarHandle; set => this.RaiseAndSetIfChanged(ref _initKindBarHandle, value); }


        private readonly Block _currentBlock = Blocks.zheng_shang_futures;
        public ReactiveCommand<string, Unit>? KindSelectionChangedCommand { get => _kindSelectionChangedCommand; set => this.RaiseAndSetIfChanged(ref _kindSelectionChangedCommand, value); }

        private ReactiveCommand<string, Unit>? _kindSelectionChangedCommand = null;

        public ZhengShangFuturesPageViewModel()
        {
            SecurityGridWidgetViewModel = new SecurityGridViewModel();
        }
        public void InitData()
        {
            KindSelectionChangedCommand = ReactiveCommand.Create<string>(KindSelectionChanged);

            SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, Blocks.local_securities, QuoteFields.full_code, GRID_TYPE.FutureZhengShangSecurity);

            InitKindBarData();
        }

        public void KindSelectionChanged(string name)
        {
            var localSecurityList = SecurityGridWidgetViewModel.FetchSecurityList as ILocalSecurityList;

            List<Security> subSecurities = new List<Security>();

            // An exact key match shows one kind, and every other name shows all kinds merged in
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

            // The refresh runs after the list is replaced, whichever branch was taken.
            SecurityGridWidgetViewModel.RequestSecurityData();

            SecurityGridWidgetViewModel.CurrentTitle = name;

        }
        public async void InitKindBarData()
        {
            Dictionary<string, List<Security>> dicLinkCache = await FuturesHelps.RequestKindBarData(_currentBlock);

            // The cache is swapped for every freshly fetched map, and the handle receives its
            // kind names each time.
            if (!ReferenceEquals(_kindLinkSecuritiesCache, dicLinkCache))
            {
                _kindLinkSecuritiesCache = dicLinkCache;
                InitKindBarHandle?.Invoke(_kindLinkSecuritiesCache.Keys.ToList(), _currentBlock);
            }
        }
    }
}
