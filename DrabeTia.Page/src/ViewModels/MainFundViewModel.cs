/*
 * Keeps a main-fund-flow figure current for the selected security while its panel is showing. The
 * start command sets the showing flag and fetches at once. The security-change and market-change
 * commands refetch only while that flag is set, and the stop command halts the timer before
 * clearing the flag. Each fetch stops the ten-second timer, awaits the data, swaps in one fresh
 * tick handler and restarts the timer, so only one handler is attached and the next tick comes ten
 * seconds after the fetch ends.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.BrowserAPI;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using System;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia.Threading;
using ReactiveUI;

namespace DrabeTia.Page.ViewModels
{

    public class MainFundViewModel : ViewModelBase
    {
        private readonly DispatcherTimer mainfundTimer;
        public MainFundViewModel()
        {
            
            mainfundTimer = new DispatcherTimer();
            mainfundTimer.Interval = new TimeSpan(0, 0, 0, 10, 0);

            _marketChangeCommand = new Lazy<ReactiveCommand<string, Unit>>(() => ReactiveCommand.Create<string>((market) =>
            {
                if (string.IsNullOrEmpty(market)) return;
                // Refreshes only while showing and only when the market text contains the given
                // string. A null or empty market is ignored.
                if (Security != null && Security.Market.ToString().IndexOf(market) >= 0 && _isShowing)
                {
                    RefreshMainFundData(Security);

                }

            }));

            _refrshMainFundCommand = new Lazy<ReactiveCommand<Avalonia.AvaloniaPropertyChangedEventArgs, Unit>>(() => ReactiveCommand.Create<Avalonia.AvaloniaPropertyChangedEventArgs>((args) =>
            {
                if (_isShowing && args != null)
                {
                    // NewValue is cast with as, so a value that is not a Security is passed on as
                    // null.
                    RefreshMainFundData(args.NewValue as Security);
                }
            }));
            _startRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(() =>
            {
                _isShowing = true;
                RefreshMainFundData(Security);
            }));

            _stopRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(() =>
            {
                MainFundData_StopRequest();
                _isShowing = false;
            }));
        }
        readonly Lazy<ReactiveCommand<string, Unit>> _marketChangeCommand;
        readonly Lazy<ReactiveCommand<Avalonia.AvaloniaPropertyChangedEventArgs, Unit>> _refrshMainFundCommand;
        readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshDataCommand;
        readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;
        private bool _isShowing;
        private int _refreshVersion;
        private MainFundData _mainFundDatas;
        public MainFundData MainFundDatas { get => _mainFundDatas; set => this.RaiseAndSetIfChanged(ref _mainFundDatas, value); }

        private Security security;
        public Security Security
        {
            get => security;
            set => this.RaiseAndSetIfChanged(ref security, value);
        }
        /// <summary>
        /// Holds the tick handler currently attached, so the next refresh can detach it before
        /// attaching a new one.
        /// </summary>
        private EventHandler mainfundHandler = default;
        
        internal async Task RefreshMainFundData(Security security)
        {
            // Securities outside IsOneOfHuShenAB markets are skipped without touching the timer or
            // the shown data.
            if (security == null || !security.Market.IsOneOfHuShenAB()) return;
            // The timer is stopped during the fetch so ticks cannot start overlapping requests.
            MainFundData_StopRequest();
            int version = ++_refreshVersion;
            MainFundData result = await FetchHelper.FetchMainFundFlowData(security);
            if (version != _refreshVersion || !_isShowing) return;
            // A reply without MainFundDatas leaves the previous figures on screen.
            if (result.MainFundDatas != null)
            {
                MainFundDatas = result;
            }
            mainfundTimer.Tick -= mainfundHandler;
            // The handler reads the Security property when it fires, so after a switch the polling
            // follows the newest security rather than the one passed in here.
            mainfundHandler = (object obj, EventArgs args) =>
            {
                if (Security != null)
                    RefreshMainFundData(Security);
            };
            mainfundTimer.Tick += mainfundHandler;
            mainfundTimer.Start();
        }
        public ReactiveCommand<string, Unit> MarketChangedCommand { get => _marketChangeCommand.Value; }
        public ReactiveCommand<Avalonia.AvaloniaPropertyChangedEventArgs, Unit> RefreshMainFundCommand { get => _refrshMainFundCommand.Value; }
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get => _startRefreshDataCommand.Value; }
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get => _stopRefreshDataCommand.Value; }
        private void MainFundData_StopRequest()
        {
            mainfundTimer.Stop();
        }
    }

}
