/*
 * Keeps a news list and an announcement list for the security currently shown, and refreshes them
 * on demand and then every three minutes while the panel is open and showing. Commands bound by
 * the view all go through RefreshNewsHandler, which fetches once through UpdateNews and then
 * restarts a timer whose ticks call UpdateNews again. Nothing is fetched until
 * StartRefreshDataCommand sets isShowing; StopRefreshDataCommand clears it and stops the timer.
 * The panel's open or closed state is stored in the HandicapStateConfig entry "NewsInfoListBox"
 * and sent to listeners through MessageChannel, with bond markets always forced hidden.
 */
using Avalonia;
using Avalonia.Input;
using Avalonia.Interactivity;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.DataModel;
using Privotec.Core.Protocols;
using Privotec.Glue;
using Privotec.Glue.Common;
using Privotec.Glue.Converters;
using DrabeTia.Glue;
using DrabeTia.Page.Converters;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Controls;
using DrabeTia.Page.Events;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Models;
using DrabeTia.Page.Models.ControllerModel;
using DrabeTia.Page.Models.SecurityListModel;
using DrabeTia.Page.Models.SecurityListModel.IProduct;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Page.Utils;
using DrabeTia.UI.Avalonia.QuoteCore;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Log;
using Newtonsoft.Json;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Shared.PlatformSupport;
using DrabeTia.Page.Handicap.Views;
using DrabeTia.Page.Handicap.Responses;
using DrabeTia.Page.Resources.BubbleBullet.Models;
using DrabeTia.UI.Avalonia.Extensions;
using Avalonia.Threading;
using DrabeTia.Page.Handicap.Structs;
using DrabeTia.Page.Handicap.Helpers;
using DrabeTia.Page.Resources.BubbleBullet.Helpers;
using Privotec.Api.Quotes;
using Privotec.Api.Quotes.Enums;
using Privotec.Api.Quotes.Models;
using Privotec.User;
using DrabeTia.Page.Customization;
using DrabeTia.Page.Limit;
using Cef = DrabeTia.UI.Avalonia.Cef.Cef;
using DrabeTia.Page.Handicap.Models;

namespace DrabeTia.Page.ViewModels
{
    public class InfomationViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts true, so the panel is open by default; RefreshNewsHandler and
        /// MarketChangedHandler do nothing while this is false.
        /// </summary>
        private bool isPrivotecTabControlContentVisible = true;

        /// <summary>
        /// Icon key used while the panel is open; TOPPANEL is used while it is hidden.
        /// </summary>
        const string BOTTOMPANEL = "DrawingGroup.BottomPanel";

        const string TOPPANEL = "DrawingGroup.TopPanel";

        private string leftIconGeometryKey = BOTTOMPANEL;
        public string LeftIconGeometryKey
        {
            get { return leftIconGeometryKey; }
            set { this.RaiseAndSetIfChanged(ref leftIconGeometryKey, value); }
        }

        public ReactiveCommand<RoutedEventArgs, Unit> LeftControlPointerPressedCommand { get; private set; }
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshNewsCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get; private set; }
        public ReactiveCommand<string, Unit> MarketChangedCommand { get; private set; }
        public ReactiveCommand<string, Unit> SwitchCodeCommand { get; private set; }

        private Security security;
        public Security Security
        {
            get { return security; }
            set
            {
                // Setting the security only decides visibility: bond markets send Hide, other
                // markets replay the state stored in the config. News is fetched through
                // RefreshNewsCommand, not here.
                this.RaiseAndSetIfChanged(ref security, value);
                if (security != null && security.Market.IsOneofBonds())
                {
                    //不支持可转债
                    this.MessageChannel?.Invoke(EnumShowOrHide.Hide);
                }
                else
                {
                    //显示Tab
                    var news = HandicapStateConfig?.HandicapStates.FirstOrDefault(it => it.Identity == "NewsInfoListBox");
                    if (news != null)
                    {
                        this.MessageChannel?.Invoke(news.State);
                    }
                }
            }

        }

        /// <summary>
        /// Stays false until StartRefreshDataCommand runs, so refresh triggers that fire earlier
        /// are ignored.
        /// </summary>
        private bool isShowing=false;
        public delegate void MessageChannelDelegate(EnumShowOrHide value);
        public event MessageChannelDelegate MessageChannel;
        private HandicapStateConfig handicapStateConfig;

        public HandicapStateConfig HandicapStateConfig
        {
            get { return handicapStateConfig; }
            set
            {
                // The field is set without a change notification, and the stored panel state is
                // then applied at once, which can refresh news and send a user action.
                handicapStateConfig = value;

                var news = value?.HandicapStates.FirstOrDefault(it => it.Identity == "NewsInfoListBox");
                if (news != null)
                {
                    HideOrShowNewsInfoContent(news.State);
                }
            }
        }
        public bool IsPrivotecTabControlContentVisible
        {
            get { return isPrivotecTabControlContentVisible; }
            set { this.RaiseAndSetIfChanged(ref isPrivotecTabControlContentVisible, value); }
        }
        private ObservableCollection<NewsInfo> _stockInfoList;

        public ObservableCollection<NewsInfo> StockInfoList
        {
            get { return _stockInfoList; }
            set { this.RaiseAndSetIfChanged(ref _stockInfoList, value); }
        }
        private NewsInfo selectedStockInfo;
        public NewsInfo SelectedStockInfo
        {
            get { return selectedStockInfo; }
            set { this.RaiseAndSetIfChanged(ref selectedStockInfo, value); }
        }
        private NewsInfo selectedAnnouncement;
        public NewsInfo SelectedAnnouncement
        {
            get { return selectedAnnouncement; }
            set { this.RaiseAndSetIfChanged(ref selectedAnnouncement, value); }
        }
        private ObservableCollection<NewsInfo> announcementList;

        public ObservableCollection<NewsInfo> AnnouncementList
        {
            get { return announcementList; }
            set { this.RaiseAndSetIfChanged(ref announcementList, value); }
        }

        public InfomationViewModel()
        {
            MarketChangedCommand = ReactiveCommand.Create<string>(MarketChangedHandler);
            StopRefreshDataCommand = ReactiveCommand.Create(StopRefreshDataHandler);
            StartRefreshDataCommand = ReactiveCommand.Create(()=> 
            {
                this.isShowing = true;
                RefreshNewsHandler(this.Security);
            });
            // Takes the new value of a property change; anything that is not a Security becomes
            // null, and RefreshNewsHandler then returns at once.
            RefreshNewsCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args => 
            {
                RefreshNewsHandler(args.NewValue as Security);
            });
            LeftControlPointerPressedCommand = ReactiveCommand.Create<RoutedEventArgs>(LeftControlPointerPressedHandler);
            SwitchCodeCommand = ReactiveCommand.Create<string>(SwitchCodeHandler);
        }

        private void MarketChangedHandler(string market)
        {
            // Only a match that begins at the second character of the market's text counts: with a
            // market text "ABC", "B" matches but "A" (index 0) does not.
            if (this.IsPrivotecTabControlContentVisible 
                && this.Security != null 
                && this.Security.Market.ToString().IndexOf(market) == 1)
            {
                RefreshNewsHandler(Security);
            }
        }

        /// <summary>
        /// TimeSpan(0, 3, 0) is hours, minutes, seconds, so ticks come every three minutes.
        /// </summary>
        private readonly DispatcherTimer newsTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 3, 0) };

        /// <summary>
        /// Raised by each UpdateNews call; a call whose number is no longer the newest drops its
        /// results. Example: call A takes 1, call B takes 2; if A finishes last, 1 != 2 and A
        /// assigns nothing.
        /// </summary>
        private int newsRequestVersion;
        

        private async Task RefreshNewsHandler(Security security)
        {
            if (!this.IsPrivotecTabControlContentVisible || security == null || security.IsBadSecurity() || !this.isShowing)
            {
                return;
            }
            // Stopped before fetching so no tick starts a second fetch while this one is awaited.
            newsTimer.Stop();

            Logger.Info("STARTRefreshNewsHandler",true);

            await UpdateNews(security);
            // Removing before adding keeps one tick handler attached however often this runs.
            newsTimer.Tick -= this.NewsTimerTickHandler;
            newsTimer.Tick += this.NewsTimerTickHandler;
            // The timer restarts only after the fetch, so the next tick comes three minutes after
            // the latest refresh. UpdateNews catches its own errors, so this point is still
            // reached when a fetch fails.
            newsTimer.Start();

            Logger.Info("ENDRefreshNewsHandler",true);
        }
        /// <summary>
        /// Writes the state into the config entry so a later Security change replays it. Hiding
        /// only stops the timer and leaves the lists as they are. Showing still fetches nothing
        /// unless isShowing is set and the security is valid.
        /// </summary>
        public void HideOrShowNewsInfoContent(EnumShowOrHide enumShowOrHide)
        {
            var news = HandicapStateConfig?.HandicapStates.FirstOrDefault(it => it.Identity == "NewsInfoListBox");
            if (news != null)
            {
                news.State = enumShowOrHide;
            }
            if (enumShowOrHide == EnumShowOrHide.Hide)
            {
                LeftIconGeometryKey = TOPPANEL;
                IsPrivotecTabControlContentVisible = false;
                ClearDataCache();
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                "个股", "图表", "资讯栏", "关闭");
            }
            else
            {
                LeftIconGeometryKey = BOTTOMPANEL;
                IsPrivotecTabControlContentVisible = true;
                RefreshNewsHandler(Security);
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                "个股", "图表", "资讯栏", "打开");
            }

            // Bond markets get no event here, since the Security setter has already hidden the
            // panel for them.
            if (this.Security !=null && this.Security.Market.IsOneofBonds())
            {
                return;
            }
            this.MessageChannel?.Invoke(enumShowOrHide);
        }

        private void LeftControlPointerPressedHandler(RoutedEventArgs args)
        {
            // Toggles: an open panel is hidden and a hidden one is shown.
            HideOrShowNewsInfoContent(IsPrivotecTabControlContentVisible ? EnumShowOrHide.Hide : EnumShowOrHide.Show);
        }

        private void NewsTimerTickHandler(object sender, EventArgs e)
        {
            // Uses the security current at tick time, not the one the timer was started for;
            // hiding and stopping both stop the timer, so ticks only come while it is running.
            UpdateNews(Security);
        }

        /// <summary>
        /// Looks the code up with a fuzzy search and takes the first match. It then makes that
        /// match the only item of the watch list under Blocks.iWencai, selects it and navigates to
        /// page 1. No match does nothing. Being async void, it has to catch its own exceptions
        /// here.
        /// </summary>
        private async void SwitchCodeHandler(string code)
        {
            try
            {
                var fuzzyCodes = new List<string>() { code };
                var data = new SearchLikeSecurityReplyData(await DataCenter.Current.RequestFuzzySecurityV2(fuzzyCodes));
                var security = data.securities.FirstOrDefault();
                if(security == null)
                {
                    return;
                }

                var list = new List<Security>() { security };
                var securities = new SortedCollectionReplyData(list, 1);
                MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SetWatchList(
                       securities,
                       targetBlockName: Blocks.iWencai,
                       firstSecurity: security);
                MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SelectedIndex = 0;

                MainController.Instance.NavigateTo(1);
            }
            catch (Exception expn)
            {
                Logger.Error("资讯SwitchCode处理异常：" + expn.ToString(), true);
                return;
            }
        }
        private async Task UpdateNews(Security security)
        {
            // The number is taken before any check, so even a bad security makes older pending
            // calls stale.
            var version = ++newsRequestVersion;
            try
            {
                if (security.IsBadSecurity())
                {
                    StockInfoList = null;
                    AnnouncementList = null;
                    return;
                }

                List<Task<ObservableCollection<NewsInfo>>> taskList = new List<Task<ObservableCollection<NewsInfo>>>();

                var market = security.Market;
                // Keys are market sets; every entry whose key contains this market is found, but
                // only the first is used.
                var infoConfigsKV = MarketUtilExtension.InfoConfigItemsByMarket.Where(item => item.Key.Contains(market)).ToArray();
                if (!infoConfigsKV.Any())
                {
                    StockInfoList = null;
                    AnnouncementList = null;
                    Logger.Info($"{nameof(RefreshNewsHandler)} Security:{security.Code} cannot find any inconfiginitems by market:{security.Market}", true);
                    return;
                }

                var first = infoConfigsKV.First();
                var cfgItems = first.Value;
                // Each item gets one task, sent to the other-info route when its type has one and
                // to the per-security fetch otherwise. Task.WhenAll keeps the item order, so the
                // order of items decides which list each result fills.
                foreach (var cfg in cfgItems)
                {
                    if (DataCenterExtension.OtherInfoRoutes.ContainsKey(cfg.type))
                    {
                        taskList.Add(FetchHelper.FetchOtherNewsInfoListData(cfg));
                    }
                    else
                    {
                        taskList.Add(FetchHelper.FetchNewsInfoListData(security, cfg));
                    }
                }

                var results = await Task.WhenAll(taskList.ToArray());
                if (version != newsRequestVersion)
                {
                    return;
                }
                // With two or more results, the first fills StockInfoList and the second fills
                // AnnouncementList, and any further ones are ignored. With one result,
                // AnnouncementList is null. An empty item list ends in the catch block below,
                // which clears both lists.
                if (results.Count() > 1)
                {
                    StockInfoList = results[0];
                    AnnouncementList = results[1];
                    Logger.Info($"{nameof(RefreshNewsHandler)} Security:{security.Code} StockInfoList:{StockInfoList.Count()}, AnnouncementList:{AnnouncementList.Count()}", true);
                }
                else
                {
                    StockInfoList = results[0];
                    AnnouncementList = null;
                    Logger.Info($"{nameof(RefreshNewsHandler)} Security:{security.Code} StockInfoList:{StockInfoList.Count()}, AnnouncementList:0", true);
                }
            }
            catch (Exception exp)
            {
                // A failing stale call must not clear lists that a newer call has already filled.
                if (version != newsRequestVersion)
                {
                    return;
                }
                StockInfoList = null;
                AnnouncementList = null;
                Logger.Error("RefreshNewsHandler: " + exp.StackTrace, true);
            }
        }

        

        private void StopRefreshDataHandler()
        {
            // Later refresh triggers are ignored until StartRefreshDataCommand runs again; the
            // lists already loaded stay bound.
            isShowing = false;
            ClearDataCache();
        }

        private void ClearDataCache()
        {
            // Only stops the timer; StockInfoList and AnnouncementList keep their contents.
            newsTimer.Stop();
        }

    }
}
