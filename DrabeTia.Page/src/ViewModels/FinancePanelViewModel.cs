/*
 * Loads a snapshot of financial data for a security through a replaceable IFinanceStrategy and
 * then starts that strategy's live push, but only while the panel is marked as showing. The start
 * and stop commands toggle _isShowing, and the refresh and market-change commands reload only
 * while it is true. Every reload goes through RefreshFinanceData, which holds a one-slot semaphore
 * while it stops the current push, fetches, publishes FinanceDatas and restarts the push.
 * Replacing the strategy stops the old one's push first.
 */
using Avalonia;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Strategy;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DrabeTia.Page.ViewModels
{
    public class FinancePanelViewModel : ViewModelBase
    {
        /// <summary>
        /// True from StartRefreshDataCommand until StopRefreshDataCommand; while false, the refresh
        /// and market-change commands do nothing.
        /// </summary>
        private bool _isShowing;

        private Security security;
        /// <summary>
        /// 行情数据
        /// </summary>
        public Security Security
        {
            get { return security; }
            set { this.RaiseAndSetIfChanged(ref security, value); ;}
        }

        private FinanceData _financeDatas;
        public FinanceData FinanceDatas
        {
            get { return _financeDatas; }
            set { this.RaiseAndSetIfChanged(ref _financeDatas, value); ;}
        }

        private IFinanceStrategy _financeStrategy;
        public IFinanceStrategy FinanceStrategy
        {
            get { return _financeStrategy; }
            set
            {
                // Stops the outgoing strategy so it cannot keep pushing after it is replaced.
                // Assigning the same instance also stops its push, and no change notification is
                // raised.
                _financeStrategy?.StopPush();
                _financeStrategy = value;
            }
        }

        /// <summary>
        /// Initial count 1 lets one refresh run at a time, so the stop–fetch–start steps of
        /// overlapping calls cannot interleave.
        /// </summary>
        private readonly SemaphoreSlim _dataSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// 市场变化指令
        /// </summary>
        public ReactiveCommand<string, Unit> MarketChangedCommand => _marketChangeCommand.Value;

        /// <summary>
        /// 刷新财务数据指令
        /// </summary>
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshFinanceCommand => _refreshFinanceCommand.Value;

        /// <summary>
        /// 开始数据刷新指令
        /// </summary>
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand => _startRefreshCommand.Value;

        /// <summary>
        /// 停止数据刷新指令
        /// </summary>
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshDataCommand.Value;

        private readonly Lazy<ReactiveCommand<string, Unit>> _marketChangeCommand;
        private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refreshFinanceCommand;
        private readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshCommand;
        private readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;
        public FinancePanelViewModel()
        {
            _marketChangeCommand = new Lazy<ReactiveCommand<string, Unit>>(() => ReactiveCommand.Create<string>(market =>
            {
                if (string.IsNullOrEmpty(market)) return;
                // Uses the same market match as the constituent grid and also requires the
                // panel to be showing.
                if (Security != null && Security.Market.ToString().IndexOf(market) >= 0 && _isShowing)
                {
                    RefreshFinanceData(Security);
                }
            }));

            _refreshFinanceCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() => ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(arg =>
            {
                if (_isShowing && arg != null)
                {
                    // The argument's NewValue, not the Security property, is what gets fetched
                    // here.
                    RefreshFinanceData((Security)arg.NewValue);
                }
            }));

            _startRefreshCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(() =>
             {
                // Set before the fetch so refresh and market-change signals that arrive later are
                // also honoured.
                _isShowing = true;

                RefreshFinanceData(Security);

            }));

            _stopRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(() =>
             {
                 // Stops the push before the flag is cleared; a refresh that is already running
                 // does not restart it once the flag is cleared.
                 StopFianceDataRequest();
                 _isShowing = false;
             }));
        }

        private async Task RefreshFinanceData(Security security)
        {
            // With no strategy the call does nothing and FinanceDatas keeps its previous value.
            if (FinanceStrategy != null)
            {
                await _dataSemaphore.WaitAsync();
                try
                {
                    StopFianceDataRequest();

                    var list = await FinanceStrategy?.FetchFinanceData(security); 
                    // A null result leaves the old FinanceDatas in place, and the push, stopped
                    // above, is not restarted.
                    if (list != null)
                    {
                        FinanceDatas = list;
                        if (_isShowing) FinanceStrategy?.StartPush();
                    }
                }
                catch (Exception ex)
                {
                    // Fetch and push failures are logged rather than rethrown, so the command
                    // itself never faults from them.
                    Logger.Warning("刷新财务数据异常:" + ex.Message + ex.StackTrace, true);
                }
                finally
                {
                    // Released in finally so a failed fetch does not block every later refresh.
                    _dataSemaphore.Release();
                }
            }
        }

        private void StopFianceDataRequest()
        {
            FinanceStrategy?.StopPush();
        }
    }
}
