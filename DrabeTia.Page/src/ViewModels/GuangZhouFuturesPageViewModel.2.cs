/*
 * Shows one exchange's contracts grouped by product kind. The kind list is fetched once into a
 * cache and handed to the view through InitKindBarHandle, and each kind selection fills the grid
 * from that cache. InitData creates the selection command, sets the grid up on local_securities
 * sorted by full_code, and then starts the asynchronous kind load.
 */
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.Page.Interfaces;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;

namespace DrabeTia.Page.ViewModels
{
    public class GuangZhouFuturesPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Maps each kind name to its contracts. It stays empty until InitKindBarData finishes, so
        /// a selection made before then gives the grid an empty list.
        /// </summary>
        private Dictionary<string, List<Security>> _kindLinkSecuritiesCache = new Dictionary<string, List<Security>>();

        public SecurityGridViewModel SecurityGridWidgetViewModel { get; private set; } = null;
        public List<DataField> DisplayQuoteFields { get; set; }
        private readonly Block _currentBlock = Blocks.GuangZhouFutures;

        FuturesKindDataHandle _initKindBarHandle;
        public FuturesKindDataHandle InitKindBarHandle
        {
            get { return _initKindBarHandle; }
            set { this.RaiseAndSetIfChanged(ref _initKindBarHandle, value); }
        }

        private ReactiveCommand<string, Unit> _kindSelectionChangedCommand = null;
        public ReactiveCommand<string, Unit> KindSelectionChangedCommand
        {
            get { return _kindSelectionChangedCommand; }
            set { this.RaiseAndSetIfChanged(ref _kindSelectionChangedCommand, value); }
        }


        public GuangZhouFuturesPageViewModel()
        {
            SecurityGridWidgetViewModel = new SecurityGridViewModel();
        }


        public void InitData()
        {
            KindSelectionChangedCommand = ReactiveCommand.Create<string>(KindSelectionChanged);
            SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, Privotec.Core.Blocks.local_securities, Privotec.Core.QuoteFields.full_code, Privotec.Sdk.GRID_TYPE.Board_GuangZhouFutures);

            this.InitKindBarData();
        }

        /// <summary>
        /// 子品种选中发生变化
        /// </summary>
        /// <param name="name"></param>
        public void KindSelectionChanged(string name)
        {
            ILocalSecurityList localSecurityList = SecurityGridWidgetViewModel.FetchSecurityList as ILocalSecurityList;
            List<Security> lstSecurities = new List<Security>();
            // A name that is not a key selects every kind, concatenated in dictionary order. A
            // null name makes ContainsKey throw ArgumentNullException.
            if (_kindLinkSecuritiesCache.ContainsKey(name))
            {
                lstSecurities.AddRange(_kindLinkSecuritiesCache[name]);
            }
            else
            {
                foreach (var item in _kindLinkSecuritiesCache)
                {
                    lstSecurities.AddRange(item.Value);
                }
            }

            if (localSecurityList != null)
            {
                localSecurityList.LocalSecurities = lstSecurities;
            }
            // Refreshes the grid after its local list has been replaced.
            SecurityGridWidgetViewModel.RequestSecurityData(null, true);

            //品种看板更改标题
            SecurityGridWidgetViewModel.CurrentTitle = name;
        }

        /// <summary>
        /// 加载大品种数据
        /// </summary>
        public async void InitKindBarData()
        {
            //获取大品种列表          
            var kindLinkSecuritiesCache = await FuturesHelps.RequestKindBarData(_currentBlock);
            // Replaces the cache only when the number of kinds differs. Example: on the first load
            // 0 cached keys differ from 6 returned, so the cache is swapped and the handler gets
            // the 6 names. A later load that returns 6 again changes nothing and does not call the
            // handler.
            if (_kindLinkSecuritiesCache.Keys.Count != kindLinkSecuritiesCache.Count)
            {
                this._kindLinkSecuritiesCache = kindLinkSecuritiesCache;
                InitKindBarHandle?.Invoke(_kindLinkSecuritiesCache.Keys.ToList() , _currentBlock);
            }
        }
    }
}
