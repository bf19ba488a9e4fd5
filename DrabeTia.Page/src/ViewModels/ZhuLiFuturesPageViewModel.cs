/*
 * Shows the latest main contracts in a grid with a fixed title. InitData puts the grid in
 * local-securities mode, sets the title and starts RequestSecurityByHttp. That method awaits the
 * contract list and keeps a copy in a cache. It writes the list to the grid's local list only on
 * the first load or when the list has changed, then always asks the grid for data.
 */
using Privotec.Core;
using Privotec.Sdk;
using Privotec.SelfStock.Common;
using DrabeTia.Glue;
using DrabeTia.Page.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.Page.ViewModels
{
    public class ZhuLiFuturesPageViewModel : ViewModelBase
    {
        public SecurityGridViewModel? SecurityGridWidgetViewModel { get; private set; }

        public List<DataField>? DisplayQuoteFields { get; set; }

        /// <summary>
        /// Holds the last list pushed to the grid, which each new reply is compared against.
        /// </summary>
        List<Security> _zhuLisecuritiesCache = new List<Security>();

        public ZhuLiFuturesPageViewModel()
        {
            SecurityGridWidgetViewModel = new SecurityGridViewModel();
        }

        public void InitData()
        {

            SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, Blocks.local_securities, QuoteFields.zero, GRID_TYPE.ZhuLiSecurity, SortOrder.Asc);

            SecurityGridWidgetViewModel.CurrentTitle = "主力合约";

            RequestSecurityByHttp();
        }
        public async void RequestSecurityByHttp()
        {
            var fetcheLocalList = SecurityGridWidgetViewModel.FetchSecurityList as ILocalSecurityList;

            List<Security> mainSecurities = await MainContractClass.Getinstance().GetLastestMainContractSecutiry();

            List<Security> newMainSecurities = mainSecurities.ToList();

            if (fetcheLocalList != null)
            {
                if (fetcheLocalList.LocalSecurities == null)
                {
                    fetcheLocalList.LocalSecurities = mainSecurities.ToList();

                    _zhuLisecuritiesCache = newMainSecurities;
                }
                else
                {
                    // SequenceEqual compares item by item, in order, using Security's equality, so
                    // a reordered reply counts as changed and is pushed.
                    if (!_zhuLisecuritiesCache.SequenceEqual(newMainSecurities))
                    {
                        _zhuLisecuritiesCache = newMainSecurities.ToList();

                        fetcheLocalList.LocalSecurities = newMainSecurities;
                    }
                }
            }

            SecurityGridWidgetViewModel.RequestSecurityData();
        }

    }
    
}
