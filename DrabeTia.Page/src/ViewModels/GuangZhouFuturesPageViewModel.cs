/*
 * Drives the Guangzhou futures page the same way DaShangFuturesPageViewModel drives its page, but
 * for Blocks.GuangZhouFutures and grid type GUANGZHOUFUTURES. InitData wires the kind command,
 * points the grid at a local security list sorted by full_code ascending, and fires
 * InitKindBarData without waiting. That fetch fills the kind cache and reports the kind names
 * through InitKindBarHandle; if the handle is null, the report is skipped. Later kind picks
 * rebuild the grid's local list and request fresh data.
 */
using System.Reactive;
using System.Reactive.Linq;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using ReactiveUI;
using DrabeTia.Page.Interfaces;

namespace DrabeTia.Page.ViewModels;

public class GuangZhouFuturesPageViewModel : ViewModelBase
{
    private Dictionary<string, List<Security>> _kindLinkSecuritiesCache = new();
    public SecurityGridViewModel SecurityGridWidgetViewModel { get; private set; }

    public List<DataField> DisplayQuoteFields  { get; set; }

    private readonly Block _currentBlock = Blocks.GuangZhouFutures;
    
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

    public GuangZhouFuturesPageViewModel()
    {
        SecurityGridWidgetViewModel = new SecurityGridViewModel();
    }

    public void InitData()
    {
        KindSelectionChangedCommand = ReactiveCommand.Create<string>(KindSelectionChanged);
        SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, Blocks.local_securities, QuoteFields.full_code, GRID_TYPE.GUANGZHOUFUTURES,SortOrder.Ascending);
        InitKindBarData();
    }
    
    public void KindSelectionChanged(string name)
    {
        //当值为空的时候 请求全部的合约
        //设置当前的合约地址.
        ILocalSecurityList fetchSecurityList = SecurityGridWidgetViewModel.FetchSecurityList as ILocalSecurityList;
        List<Security> relevantSecurities = new();
        // A known kind gives only its own contracts. Any other name, including one picked before
        // the fetch ends, takes the union of all cached lists, which is empty while the cache is
        // empty.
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
        // If the grid's fetcher lacks ILocalSecurityList, the list is dropped, but the request and
        // title change below still run.
        if (fetchSecurityList!=null)  fetchSecurityList!.LocalSecurities = relevantSecurities;
        
        SecurityGridWidgetViewModel.RequestSecurityData(null, true);
        SecurityGridWidgetViewModel.CurrentTitle = name;
    }

    public async void    InitKindBarData()
    {
        Dictionary<string, List<Security>> linkSecuritiesCache = await FuturesHelps.RequestKindBarData(_currentBlock);
        // Only the counts are compared, so a new answer with the same number of kinds keeps the
        // old cache and sends no update.
        if (_kindLinkSecuritiesCache.Keys.Count == linkSecuritiesCache.Count) return;
        _kindLinkSecuritiesCache = linkSecuritiesCache;
        InitKindBarHandle?.Invoke(_kindLinkSecuritiesCache.Keys.ToList(),_currentBlock);
    }
}
