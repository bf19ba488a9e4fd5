/*
 * Drives a news panel for the shown security. It builds one fetch task per market-specific info
 * config, awaits them together, and publishes the first two results as the stock news and
 * announcement lists. RefreshNewsHandler proceeds only while the content is visible and isShowing
 * is set, and it rearms a three-minute DispatcherTimer whose ticks call UpdateNews again.
 * Show/hide state lives in the NewsInfoListBox entry of HandicapStateConfig, is mirrored into the
 * icon key and visibility flag, and is announced through MessageChannel except for bonds.
 * SwitchCodeCommand hands the first match of a searched code to the quote screen's watch list.
 */
namespace DrabeTia.Page.ViewModels {

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Avalonia.Interactivity;
using Avalonia.Threading;

using ReactiveUI;

using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Glue;
using Privotec.Sdk;

using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Helpers;
using DrabeTia.Util.Inherit;

public class InfomationViewModel : ViewModelBase
{
    #region Commands

    public ReactiveCommand<RoutedEventArgs, System.Reactive.Unit> LeftControlPointerPressedCommand
    {
        get;
        private set;
    }

    public ReactiveCommand<Avalonia.AvaloniaPropertyChangedEventArgs, System.Reactive.Unit> RefreshNewsCommand
    {
        get;
        private set;
    }

    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> StartRefreshDataCommand
    {
        get;
        private set;
    }

    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> StopRefreshDataCommand
    {
        get;
        private set;
    }

    public ReactiveCommand<string, System.Reactive.Unit> MarketChangedCommand
    {
        get;
        private set;
    }

    public ReactiveCommand<string, System.Reactive.Unit> SwitchCodeCommand
    {
        get;
        private set;
    }

    Privotec.Core.Security security;

    HandicapStateConfig handicapStateConfig;

    /// <summary>
    /// Assigning a config replays its saved NewsInfoListBox state through
    /// HideOrShowNewsInfoContent, so the icon, visibility and timer match it; a config without that
    /// entry leaves the current state alone.
    /// </summary>
    public HandicapStateConfig HandicapStateConfig
    {
        get => handicapStateConfig; set
        {
            handicapStateConfig = value;
            var handicapState = value?.HandicapStates.FirstOrDefault(it => it.Identity == "NewsInfoListBox");

            if (handicapState != null)
            {
                var enumShowOrHide = handicapState.State;
                HideOrShowNewsInfoContent(enumShowOrHide);
            }
        }
    }

    const string BOTTOMPANEL = "DrawingGroup.BottomPanel";
    const string TOPPANEL = "DrawingGroup.TopPanel";

    public bool IsPrivotecTabControlContentVisible
    {
        get => isPrivotecTabControlContentVisible; set => RaiseAndSetIfChanged(ref isPrivotecTabControlContentVisible, value);
    }

    /// <summary>
    /// Set only by StartRefreshDataCommand and cleared by StopRefreshDataHandler; while false,
    /// RefreshNewsHandler does nothing, so no news loads before the start command runs.
    /// </summary>
    bool isShowing = false;
    bool isPrivotecTabControlContentVisible = true;
    string leftIconGeometryKey = BOTTOMPANEL;

    public string LeftIconGeometryKey { get => leftIconGeometryKey; set => RaiseAndSetIfChanged(ref leftIconGeometryKey, value); }

    /// <summary>
    /// Ticks on the UI dispatcher once RefreshNewsHandler has attached the handler and started it;
    /// only RefreshNewsHandler and ClearDataCache stop it.
    /// </summary>
    readonly DispatcherTimer newsTimer = new DispatcherTimer() { Interval = new System.TimeSpan(0, 3, 0) };

    /// <summary>
    /// Incremented by each UpdateNews call; an older call that finishes after a newer one began
    /// leaves the lists alone.
    /// </summary>
    int newsRequestVersion;

    /// <summary>
    /// A bond security always raises Hide and ignores the saved state; any other security replays
    /// the saved NewsInfoListBox state to listeners without changing visibility here.
    /// </summary>
    public Security Security
    {
        get
        {
            return security;
        }
        set
        {
            RaiseAndSetIfChanged(ref security, value);

            if (security != null && security.Market.IsOneofBonds())
            {
                MessageChannel?.Invoke(EnumShowOrHide.Hide);
                return;
            }

            var item = HandicapStateConfig?.HandicapStates.FirstOrDefault(it => it.Identity == "NewsInfoListBox");

            if (item != null)
            {
                var handicapState = item.State;
                MessageChannel?.Invoke(handicapState);
            }
        }
    }

    /// <summary>
    /// Several types share news_fast_even, so they request the same feed type, differing only by
    /// security.
    /// </summary>
    Dictionary<InfoType, NewsType> DicInfoTypeToNewsType = new Dictionary<InfoType, NewsType>
        {
            {InfoType.NewsListGeGuFlashNews, NewsType.news_fast_even},
            {InfoType.NewsListGeGuDTNews, NewsType.news_main_even},
            {InfoType.NewsListGeGuNoticeMajor, NewsType.news_fast_even},
            {InfoType.NewsListGeGuZhuLiZiJin, NewsType.fund_status},
            {InfoType.NewsListGeGuGongGao, NewsType.news_fast_even},
            {InfoType.FixedNews1, NewsType.news_fast_even},
            {InfoType.FixedNews2, NewsType.news_fast_even},
            {InfoType.FixedNews3, NewsType.news_fast_even},
            {InfoType.NewsListGeGuRanking, NewsType.news_fast_even},
            {InfoType.NewsListGeGuXinGuTouZi, NewsType.news_fast_even},
            {InfoType.NewsListGeGuYanBao, NewsType.report},
            {InfoType.CanSlimGeGuSttw, NewsType.operation_sttw},
            {InfoType.CanSlimGeGuLtp, NewsType.operation_ltp},
            {InfoType.CanSlimGeGuKcb, NewsType.operation_kcb},
            {InfoType.BonusPoints, NewsType.bonus_points}
        };

    /// <summary>
    /// Checked before DicInfoTypeToNewsType, so the three CanSlim types listed in both always get
    /// the fixed-operation URL, which carries no security code.
    /// </summary>
    Dictionary<InfoType, NewsType> DicFixedNewsToNewsType = new Dictionary<InfoType, NewsType>
        {
            {InfoType.CanSlimGeGuSttw, NewsType.operation_sttw},
            {InfoType.CanSlimGeGuLtp, NewsType.operation_ltp},
            {InfoType.CanSlimGeGuKcb, NewsType.operation_kcb},
            {InfoType.FixedNews4, NewsType.news_major},
            {InfoType.FixedNews5, NewsType.news_notice},
            {InfoType.FixedNews6, NewsType.news_focus},
            {InfoType.Import_Export_Bill, NewsType.import_export_bill}
        };

    public event MessageChannelDelegate MessageChannel;
    public delegate void MessageChannelDelegate(Privotec.Glue.EnumShowOrHide value);

    #endregion

    #region Partial Properities

    PrivotecObservableCollection<NewsInfo> _stockInfoList;

    public PrivotecObservableCollection<NewsInfo> StockInfoList
    {
        get => _stockInfoList; set
        {
            RaiseAndSetIfChanged(ref _stockInfoList, value);
        }
    }

    NewsInfo selectedStockInfo;

    public NewsInfo SelectedStockInfo
    {
        get => selectedStockInfo; set => RaiseAndSetIfChanged(ref selectedStockInfo, value);
    }

    NewsInfo selectedAnnouncement;

    public NewsInfo SelectedAnnouncement
    {
        get => selectedAnnouncement;

        set => RaiseAndSetIfChanged(ref selectedAnnouncement, value);
    }

    PrivotecObservableCollection<NewsInfo> announcementList;

    public PrivotecObservableCollection<NewsInfo> AnnouncementList
    {
        get => announcementList; set
        {
            RaiseAndSetIfChanged(ref announcementList, value);
        }
    }

    #endregion

    #region Constructors
    public InfomationViewModel()
    {
        MarketChangedCommand = ReactiveCommand.Create<string>(MarketChangedHandler);
        StopRefreshDataCommand = ReactiveCommand.Create(StopRefreshDataHandler);
        // isShowing must be set before the refresh, since RefreshNewsHandler returns at once while
        // it is false.
        StartRefreshDataCommand = ReactiveCommand.Create(() =>
        {
            isShowing = true;
            RefreshNewsHandler(Security);
        });
        // The new value is used only if it is a Security; anything else becomes null and the
        // refresh returns without work.
        RefreshNewsCommand = ReactiveCommand.Create<Avalonia.AvaloniaPropertyChangedEventArgs>(args => RefreshNewsHandler((args?.NewValue) as Security));
        LeftControlPointerPressedCommand = ReactiveCommand.Create<RoutedEventArgs>(LeftControlPointerPressedHandler);
        SwitchCodeCommand = ReactiveCommand.Create<string>(SwitchCodeHandler);
    }

    #endregion

    #region Command Handlers

    private void MarketChangedHandler(string market)
    {
        if (string.IsNullOrEmpty(market)) return;
        // Refreshes only when the security's market string contains the market text; any call
        // while the content is hidden is ignored.
        if (IsPrivotecTabControlContentVisible && Security != null && Security.Market.ToString().IndexOf(market) >= 0)
        {
            RefreshNewsHandler(Security);
        }
    }

    async Task RefreshNewsHandler(Security security)
    {
        if (!(IsPrivotecTabControlContentVisible && security != null && !security.IsBadSecurity()) || !isShowing) return;

        // Stopping first keeps a tick from starting another UpdateNews while this one is awaited.
        newsTimer.Stop();
        Logger.Info("START RefreshNewsHandler", true);

        await UpdateNews(security);

        if (!IsPrivotecTabControlContentVisible || !isShowing) return;

        // Detaching before attaching keeps exactly one tick subscription however often this runs.
        newsTimer.Tick -= NewsTimerTickHandler;
        newsTimer.Tick += NewsTimerTickHandler;
        newsTimer.Start();

        Logger.Info("END RefreshNewsHandler", true);
    }


    /// <summary>
    /// Writes the new state into the config entry so later Security changes replay it. Hiding stops
    /// the timer; showing calls RefreshNewsHandler, which loads data only if isShowing is already
    /// true.
    /// </summary>
    public void HideOrShowNewsInfoContent(EnumShowOrHide enumShowOrHide)
    {
        var item = HandicapStateConfig?.HandicapStates.FirstOrDefault(it => it.Identity == "NewsInfoListBox");
        if (item != null)
            item.State = enumShowOrHide;
        if (enumShowOrHide == EnumShowOrHide.Hide)
        {
            LeftIconGeometryKey = TOPPANEL;
            IsPrivotecTabControlContentVisible = false;
            ClearDataCache();
            // The close and open actions differ only in their final path segment.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "个股", "图表", "资讯栏", "关闭");
        }
        else
        {
            LeftIconGeometryKey = BOTTOMPANEL;
            IsPrivotecTabControlContentVisible = true;
            RefreshNewsHandler(Security);
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "个股", "图表", "资讯栏", "打开");
        }

        // Bonds keep the Hide sent by the Security setter, so the toggle is not broadcast for
        // them.
        if (Security != null && Security.Market.IsOneofBonds())
        {
            return;
        }
        MessageChannel?.Invoke(enumShowOrHide);
    }

    private void LeftControlPointerPressedHandler(RoutedEventArgs args)
    {
        HideOrShowNewsInfoContent(IsPrivotecTabControlContentVisible ? EnumShowOrHide.Hide : EnumShowOrHide.Show);
    }

    /// <summary>
    /// Calls UpdateNews directly, bypassing the visibility and isShowing checks; ticking continues
    /// until the timer is stopped elsewhere.
    /// </summary>
    private void NewsTimerTickHandler(object sender, EventArgs e)
    {
        UpdateNews(Security);
    }

    /// <summary>
    /// Search and navigation failures are caught and logged, so nothing escapes this async void
    /// handler.
    /// </summary>
    private async void SwitchCodeHandler(string code)
    {
        try
        {
            var rspV2 = await DataCenter.Current.RequestFuzzySecurityV2(new List<string> { code });
            var replyData = new SearchLikeSecurityReplyData(rspV2);
            var targetSecurity = replyData.securities.FirstOrDefault();
            if (targetSecurity != null)
            {
                // Builds a one-item watch list from the first fuzzy match, selects it and
                // navigates to page 1; no match changes nothing.
                var securities = new SortedCollectionReplyData(new List<Security>() { targetSecurity }, 1);
                MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SetWatchList(securities, Blocks.iWencai, targetSecurity);
                MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SelectedIndex = 0;
                MainController.Instance.NavigateTo(1);
            }
        }
        catch (Exception e)
        {
            Logger.Error("资讯SwitchCode处理异常：" + e, true);
        }
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Both lists are cleared for a bad security, for a market without configs, or on any
    /// exception; if no task was created they keep their previous values.
    /// </summary>
    async Task UpdateNews(Security security)
    {
        var version = ++newsRequestVersion;
        try
        {
            if (security.IsBadSecurity())
            {
                StockInfoList = null;
                AnnouncementList = null;
                return;
            }
            var taskList = new List<Task<PrivotecObservableCollection<NewsInfo>>>();

            // The first config group whose key contains the market wins when several match.
            var items = MarketUtilExtension.InfoConfigItemsByMarket.Where(item => item.Key.Contains(security.Market)).ToArray();
            if (!items.Any())
            {
                StockInfoList = null;
                AnnouncementList = null;
                Logger.Error($"{nameof(RefreshNewsHandler)} Security:{security.Code} cannot find any inconfiginitems by market:{security.Market}", true);
                return;
            }

            var configs = items.First().Value;
            var shownSecurity = security;

            foreach (var config in configs)
            {
                security = shownSecurity;
                // The industry security replaces the local security for this config only; a bad
                // industry market skips only this config.
                if (config.type == InfoType.NewsListGeGuNoticeMajor || config.type == InfoType.NewsListGeGuZhuLiZiJin)
                {
                    var request_security = await RequestIndustrySecurity(security);
                    security = request_security;
                    if (Market.IsNullOrBad(security.Market))
                        continue;
                }

                string newsType = GetNewsTypeName(NewsType.news_fast_even);
                // Routing order: a direct URL when the type has a news-type mapping, then an
                // OtherInfoRoutes entry, then a skip for option markets, else the generic fetch.
                var reqUrl = GetUrlByNewsType(config.type, security, NewsRequestType.Normal, string.Empty);
                if (!string.IsNullOrEmpty(reqUrl))
                {
                    taskList.Add(FetchHelper.FetchNewsInfoListDataByHttp(reqUrl, config));
                    continue;
                }
                if (DataCenterExtension.OtherInfoRoutes.ContainsKey(config.type))
                {
                    taskList.Add(FetchHelper.FetchOtherNewsInfoListData(config));
                    continue;
                }
                if (security.Market.IsOption())
                    continue;
                taskList.Add(FetchHelper.FetchNewsInfoListData(security, config));
            }

            var result = await Task.WhenAll(taskList.ToArray());
            if (version != newsRequestVersion) return;

            // Results follow task order, which is config order minus skipped configs. The first
            // feeds StockInfoList, the second AnnouncementList, and later ones are dropped; with
            // three configs and the middle skipped, the third config's list becomes the
            // announcements.
            if (result.Count() > 1)
            {
                StockInfoList = result[0];
                AnnouncementList = result[1];
                Logger.Info($"{nameof(RefreshNewsHandler)} Security:{security.Code} StockInfoList:{StockInfoList.Count()}, AnnouncementList:{AnnouncementList.Count()}", true);
            }
            else if (result.Count() == 1)
            {
                StockInfoList = result[0];
                AnnouncementList = null;
                Logger.Info($"{nameof(RefreshNewsHandler)} Security:{security.Code} StockInfoList:{StockInfoList.Count()}, AnnouncementList:0", true);
            }
        }
        catch (Exception exp)
        {
            if (version != newsRequestVersion) return;
            StockInfoList = null;
            AnnouncementList = null;
            Logger.Error("RefreshNewsHandler: " + exp.StackTrace, true);
        }
        return;
    }

    /// <summary>
    /// An empty reply yields Security.BadSecurity. With at least three comma fields the third is
    /// used, otherwise the whole reply. A value longer than ten characters splits into a
    /// four-character market and six-character code, so "ABCD123456xy" gives "ABCD" and "123456";
    /// shorter values return the input security unchanged.
    /// </summary>
    public async Task<Security> RequestIndustrySecurity(Security security)
    {
        var rsp_v2 = await DataCenter.Current.RequestIndustryNameV2(new List<Security>() { security });
        string industy = rsp_v2.AsString();
        if (string.IsNullOrEmpty(industy))
        {
            return Security.BadSecurity;
        }
        var vec = industy.Split(',');
        if (vec.Length >= 3)
        {
            industy = vec[2];
        }
        if (!string.IsNullOrEmpty(industy))
        {
            if (industy.Length > 10)
            {
                var market = industy.Substring(0, 4);
                var code = industy.Substring(4, 6);
                security = new Security(market, code);
            }
        }
        return security;
    }

    /// <summary>
    /// Replaces underscores with hyphens, so news_fast_even becomes news-fast-even.
    /// </summary>
    string GetNewsTypeName(Enum enumValue)
    {
        string enumName = enumValue.ToString();
        enumName = enumName.Replace("_", "-");
        return enumName;
    }

    /// <summary>
    /// Returns an empty string when the type is in neither dictionary, which UpdateNews treats as
    /// having no direct URL.
    /// </summary>
    string GetUrlByNewsType(InfoType infoType, Security security, NewsRequestType newsRequestType, string reqOffset)
    {
        string url = string.Empty;
        string offset = reqOffset;
        if (string.IsNullOrEmpty(offset))
        {
            offset = "first";
        }
        string pull_count = "0";
        // Only Load_More sends 1; Normal and Loading both send 0.
        if (newsRequestType == NewsRequestType.Load_More)
        {
            pull_count = "1";
        }
        else if (newsRequestType == NewsRequestType.Loading)
        {
            pull_count = "0";
        }
        NewsType newsType;
        // The fixed form uses only the type name and offset, so FixedNews4 on a first page gives
        // segments news-major, first, 0; the timeline form adds the market id and security code.
        if (DicFixedNewsToNewsType.TryGetValue(infoType, out newsType))
        {
            var newsTypeName = GetNewsTypeName(newsType);
            url = string.Format("http://flow.newsfeed.example/app/fixed/v1/operation/{0}/{1}/" + pull_count, newsTypeName, offset);
        }
        else if (DicInfoTypeToNewsType.TryGetValue(infoType, out newsType))
        {
            var newsTypeName = GetNewsTypeName(newsType);
            url = string.Format("http://flow.newsfeed.example/pc/timeline/v1/base/{0}/" + security.Market.OldIdOrNewMarket + "/{1}/{2}/" + pull_count, newsTypeName, security.Code, offset);
        }
        Logger.Info($"GetUrlByNewsType:security={security.Code},url={url}", true);
        return url;
    }


    /// <summary>
    /// Clearing isShowing blocks further RefreshNewsHandler calls until StartRefreshDataCommand
    /// runs again.
    /// </summary>
    void StopRefreshDataHandler()
    {
        isShowing = false;
        ClearDataCache();
    }

    /// <summary>
    /// Only stops the timer; the current lists stay bound.
    /// </summary>
    void ClearDataCache()
    {
        newsTimer.Stop();
    }

    #endregion
}

}
