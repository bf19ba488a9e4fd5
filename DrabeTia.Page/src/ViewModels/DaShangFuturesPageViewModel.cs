/*
 * Shows the contracts of Blocks.da_shang_futures in one grid, filtered by product kind. InitData
 * builds the kind command, points the grid at a local security list sorted by full_code ascending,
 * and starts InitKindBarData without waiting for it. That fetch fills a kind-to-contracts cache
 * and passes the kind names and block to InitKindBarHandle. When a kind is picked,
 * KindSelectionChanged feeds that kind's contracts, or all of them, to the grid and asks it for
 * fresh data.
 */
using System.Reactive;
using System.Reactive.Linq;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using ReactiveUI;
using DrabeTia.Page.Interfaces;

namespace DrabeTia.Page.ViewModels;

public class DaShangFuturesPageViewModel : ViewModelBase
{
    /// <summary>
    /// Maps a kind name to its contracts. It starts empty, so a selection made before the fetch
    /// finishes gives the grid an empty list.
    /// </summary>
    private Dictionary<string, List<Security>> _kindLinkSecuritiesCache = new();
    public SecurityGridViewModel SecurityGridWidgetViewModel { get; private set; }

    public List<DataField> DisplayQuoteFields  { get; set; }

    private readonly Block _currentBlock = Blocks.da_shang_futures;

    private FuturesKindDataHandle _initKindBarHandle;
    public FuturesKindDataHandle InitKindBarHandle
    {
        get => _initKindBarHandle;
        set => this.RaiseAndSetIfChanged(ref _initKindBarHandle, value);
    }

    private ReactiveCommand<string, Unit> _kindSelectionChangedCommand = null;
    public ReactiveCommand<string, Unit> KindSelectionChangedCommand
    {
        get => _kindSelectionChangedCommand;
        set => this.RaiseAndSetIfChanged(ref _kindSelectionChangedCommand, value);
    }

    public DaShangFuturesPageViewModel()
    {
        SecurityGridWidgetViewModel = new SecurityGridViewModel();
    }

    public void InitData()
    {
        KindSelectionChangedCommand = ReactiveCommand.Create<string>(KindSelectionChanged);
        SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, Blocks.local_securities, QuoteFields.full_code, GRID_TYPE.ZIXUAN_GRID, SortOrder.Ascending);
        InitKindBarData();
    }
    
    public void KindSelectionChanged(string name)
    {
        //当值为空的时候 请求全部的合约
        //设置当前的合约地址.
        ILocalSecurityList fetchSecurityList = SecurityGridWidgetViewModel.FetchSecurityList as ILocalSecurityList;
        List<Security> relevantSecurities = new();
        // Any name that is not in the cache takes the union of every kind's list, in dictionary
        // order.
        if (_kindLinkSecuritiesCache.ContainsKey(name))
        {
            relevantSecurities.AddRange(_kindLinkSecuritiesCache[name]);
        }
        else
        {
            //如果没有，请求所有的合约地址.
            foreach (var securityPair in _kindLinkSecuritiesCache)
            {
                relevantSecurities.AddRange(securityPair.Value);
            }
        }
        if (fetchSecurityList!=null)  fetchSecurityList!.LocalSecurities = relevantSecurities;
            
        SecurityGridWidgetViewModel.RequestSecurityData(null, true);
        SecurityGridWidgetViewModel.CurrentTitle = name;
    }

    public async void    InitKindBarData()
    {
        Dictionary<string, List<Security>> linkSecuritiesCache = await FuturesHelps.RequestKindBarData(_currentBlock);
        // An answer with as many kinds as the cache already holds is dropped, so a repeat call
        // does not notify again. On the first call an empty answer also stops here, because 0
        // equals 0.
        if (_kindLinkSecuritiesCache.Keys.Count == linkSecuritiesCache.Count) return;
        _kindLinkSecuritiesCache = linkSecuritiesCache;
        InitKindBarHandle?.Invoke(_kindLinkSecuritiesCache.Keys.ToList(),_currentBlock);
    }
}
