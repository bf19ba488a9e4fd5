/*
 * Loads main fund-flow data for the current security and, while the view is showing, refreshes it
 * on a 10-second timer. The start command sets _isShowing and fetches. The stop command halts the
 * timer and clears the flag. The market and property-change commands refresh only while the flag
 * is set. Each RefreshMainFundData call stops the timer, awaits one fetch, keeps the result if it
 * has data, and, if still showing, rebinds the tick handler and restarts the timer. Each tick
 * therefore runs one full refresh cycle.
 */
using Avalonia;
using Avalonia.Threading;
using DrabeTia.Glue;
using ReactiveUI;
using System;
using System.Reactive;
using DrabeTia.Page.Helpers;
using System.Threading.Tasks;
using Privotec.Core;

namespace DrabeTia.Page.ViewModels
{
    public class MainFundViewModel : ViewModelBase
    {
        private readonly DispatcherTimer mainfundTimer = new DispatcherTimer();
        /// <summary>
        /// Kept so the previous handler can be detached before a new one is attached; otherwise
        /// each refresh would add a handler, and one tick would start several refreshes.
        /// </summary>
        private EventHandler mainfundHandler;
        /// <summary>
        /// Set by start and cleared by stop; it gates the two trigger commands and decides whether
        /// the timer restarts after a fetch.
        /// </summary>
        private bool _isShowing = false;

        private MainFundData _mainFundDatas;
        public MainFundData MainFundDatas
        {
            get
            {
                return _mainFundDatas;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _mainFundDatas, value);
            }
        }

        private Security security;
        public Security Security
        {
            get
            {
                return security;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref security, value);
            }
        }

        private readonly Lazy<ReactiveCommand<String, Unit>> _marketChangeCommand;
        public ReactiveCommand<String, Unit> MarketChangedCommand => _marketChangeCommand.Value;

        private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refrshMainFundCommand;

        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshMainFundCommand => _refrshMainFundCommand.Value; 

        private readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshDataCommand;
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand => _startRefreshDataCommand.Value;


        private readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshDataCommand.Value;

        public MainFundViewModel()
        {
            // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds, so this
            // is 10 seconds.
            mainfundTimer.Interval = new TimeSpan(0, 0, 0, 10, 0);

            _marketChangeCommand = new Lazy<ReactiveCommand<String, Unit>>(() => {
                return ReactiveCommand.Create<String>((market) =>
                {
                    // Matches when the market's text contains the passed string anywhere, so an
                    // empty string matches every market.
                    if (Security != null && Security.Market.ToString().IndexOf(market) >= 0 && _isShowing == true)
                    {
                        RefreshMainFundData(Security);
                    }
                });
            });

            _refrshMainFundCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() => {
                return ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>((args) =>
                {
                    if (_isShowing == true)
                    {
                        RefreshMainFundData((Security)args.NewValue);
                    }
                });
            });

            _startRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => {
                return ReactiveCommand.Create(() => {
                    // The flag is set before the fetch, so the timer is restarted when the fetch
                    // completes.
                    _isShowing = true;
                    RefreshMainFundData(Security);
                });
            });

            _stopRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => {
                return ReactiveCommand.Create(() => {
                    // A fetch already in flight reads the cleared flag after its await and does
                    // not restart the timer.
                    MainFundData_StopRequest();
                    _isShowing = false;
                });
            });
        }

        internal async Task RefreshMainFundData(Security security)
        {
            // Returns before the timer is touched, so a running timer keeps ticking and each tick
            // re-checks the current Security here.
            if (!security.Market.IsOneOfHuShenAB())
            {
                return;
            }

            // The timer is stopped while the fetch is awaited, so no tick fires mid-fetch; the
            // next 10 seconds are counted from the restart below, not on a fixed schedule.
            MainFundData_StopRequest();

            try
            {
                var mainFundData = await FetchHelper.FetchMainFundFlowData(security);
                // A reply without a list, or a swallowed fetch error, leaves the old data in
                // place, and the timer is still restarted below.
                if (mainFundData.MainFundDatas != null)
                {
                    MainFundDatas = mainFundData;
                }
            }
            catch (Exception)
            {
            }

            // The stop command may have run during the await.
            if (!_isShowing)
            {
                return;
            }

            mainfundTimer.Tick -= mainfundHandler;
            // The handler reads the Security property when it fires, not this method's parameter
            // (which shadows the field), so a security changed between ticks is picked up.
            mainfundHandler = (obj, args) =>
            {
                if (Security != null)
                {
                    // Not awaited, so the tick handler returns at once while the refresh
                    // continues.
                    RefreshMainFundData(Security);
                }
            };
            mainfundTimer.Tick += mainfundHandler;
            mainfundTimer.Start();
        }

        private void MainFundData_StopRequest()
        {
            mainfundTimer.Stop();
        }
    }
}
