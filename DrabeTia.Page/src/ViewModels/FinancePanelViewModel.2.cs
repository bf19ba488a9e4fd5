/*
 * Holds the finance figures for one security and keeps them current through four ReactiveUI
 * commands invoked by a view. Start marks the panel as showing and loads data. Stop halts the
 * strategy's push and clears that flag. The market and property-changed commands reload only while
 * the panel is showing. Every load goes through RefreshFinanceData, which lets one fetch run at a
 * time, stops any push, fetches through the current strategy and restarts push after a non-null
 * result.
 */
using System;
using Avalonia;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Strategy;
using DrabeTia.Util;
using ReactiveUI;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace DrabeTia.Page.ViewModels
{
    public class FinancePanelViewModel : ViewModelBase
    {
        /// <summary>
        /// Gates both reload commands and the restart of push. Only the start command sets it and
        /// only the stop command clears it.
        /// </summary>
        private bool _isShowing = false;
        private Security security;
        private FinanceData _financeDatas;

        public Security Security
        {
            get => security;
            set
            {
                this.RaiseAndSetIfChanged(ref security, value);
            }
        }

        public FinanceData FinanceDatas
        {
            get => _financeDatas;
            set
            {
                this.RaiseAndSetIfChanged(ref _financeDatas, value);
            }
        }

        private IFinanceStrategy _financeStrategy;
        /// <summary>
        /// Its initial count of one lets only one fetch-and-push cycle run at a time. Later
        /// refreshes wait instead of overlapping.
        /// </summary>
        private readonly SemaphoreSlim _dataSemaphore = new SemaphoreSlim(1);


        public FinancePanelViewModel()
        {
            // Each command is created on first access of its property, not when the view model is
            // constructed.
            _marketChangeCommand = new(() =>
            ReactiveCommand.Create<string>(market =>
            {
                // Reloads only when a security is set, the panel is showing, and the market text
                // has the given string first at index 1. For example, "X" matches "AXB".
                if (Security != null && Security.Market.ToString().IndexOf(market) == 1 && _isShowing)
                {
                    this.RefreshFinanceData(Security);
                }
            }));
            _refreshFinanceCommand = new(() =>
            ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(arg =>
                {
                    // The changed property's new value is cast to Security, so the bound property
                    // must carry a Security.
                    if (this._isShowing)
                        RefreshFinanceData((Security)arg.NewValue);
                }));
            _startRefreshCommand = new(() =>
                ReactiveCommand.Create(() =>
                {
                    _isShowing = true;
                    this.RefreshFinanceData(Security);
                }));
            _stopRefreshDataCommand = new(() =>
                ReactiveCommand.Create(() =>
                {
                    StopFianceDataRequest();
                    _isShowing = false;
                }));
        }

        private async Task RefreshFinanceData(Security security)
        {

            // With no strategy set, nothing is fetched and FinanceDatas keeps its previous value.
            if (FinanceStrategy != null)
            {
                await _dataSemaphore.WaitAsync();
                try
                {
                    StopFianceDataRequest();
                    var d = await FinanceStrategy?.FetchFinanceData(security);
                    // A null result keeps the previous data and leaves push stopped.
                    if (d != null)
                    {
                        FinanceDatas = d;
                        // This is rechecked after the await because the stop command may have run
                        // during the fetch.
                        if (_isShowing)
                            FinanceStrategy?.StartPush();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warning("刷新财务数据异常:" + ex.Message + ex.StackTrace, true);
                }
                finally
                {
                    // Runs after a failure too, so one failed refresh does not block later ones.
                    _dataSemaphore.Release();
                }
            }
        }
        public IFinanceStrategy FinanceStrategy
        {
            get
            {
                return _financeStrategy;
            }
            set
            {
                // The incoming strategy is not started here. It starts on the next successful
                // refresh while the panel is showing.
                _financeStrategy?.StopPush();
                _financeStrategy = value;
            }
        }

        public ReactiveCommand<string, Unit> MarketChangedCommand { get => _marketChangeCommand.Value; }

        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshFinanceCommand { get => _refreshFinanceCommand.Value; }

        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get => _startRefreshCommand.Value; }

        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get => _stopRefreshDataCommand.Value; }

        private void StopFianceDataRequest()
        {
            FinanceStrategy?.StopPush();
        }

        readonly Lazy<ReactiveCommand<string, Unit>> _marketChangeCommand;
        readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refreshFinanceCommand;
        readonly Lazy<ReactiveCommand<Unit,Unit>> _startRefreshCommand;
        readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;
    }
}
