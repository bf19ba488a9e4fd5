/*
 * Keeps a list of quote rows for one security current for a watch panel. The start command marks
 * the panel as showing and calls RefreshWatchData. That method rebuilds the list from a fetch,
 * then either subscribes to live pushes or, in cache mode, overlays the cached item at CurTime.
 * The stop command drops the push jobs and the strategy's updates. Every pushed or cached value
 * goes through update_data, which builds a fresh row, applies the strategy's special name, colour
 * and format, and hands the row to the strategy to merge into SecurityDataList.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Strategy;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Inherit;
using ReactiveUI;

namespace DrabeTia.Page.ViewModels;

public class WatchBoardViewModel : ViewModelBase
{
    /// <summary>
    /// 数据查询的策略
    /// </summary>
    private IImportantDataStrategy _importantDataStrategy;

    /// <summary>
    /// Replacing the strategy first calls StopUpdate on the old one. The new one is started only by
    /// the next RefreshWatchData, and no change notification is raised here.
    /// </summary>
    public IImportantDataStrategy ImportantDataStrategy
    {
        get => _importantDataStrategy;
        set
        {
            _importantDataStrategy?.StopUpdate();
            _importantDataStrategy = value;
        }
    }

    private PrivotecObservableCollection<SecurityWatchData> securityDataList;

    public PrivotecObservableCollection<SecurityWatchData> SecurityDataList
    {
        get => securityDataList;
        set => this.RaiseAndSetIfChanged(ref securityDataList, value);
    }

    /// <summary>
    /// Live subscription jobs. RefreshWatchData adds them, and WatchData_StopPush stops and empties
    /// them before each new subscription and when the panel stops.
    /// </summary>
    private readonly ConcurrentBag<DataPushJob> _pushJobs = new();
    private int _pushVersion;
    private Security security;

    public Security Security
    {
        get => security;
        set => this.RaiseAndSetIfChanged(ref security, value);
    }

    private bool _isShowTitleBar = true;

    public bool IsShowTitleBar
    {
        get => _isShowTitleBar;
        set => this.RaiseAndSetIfChanged(ref _isShowTitleBar, value);
    }

    /// <summary>
    /// Set by the start command and cleared by the stop command. The market and security-change
    /// commands do nothing while it is false.
    /// </summary>
    private bool _isShowing = false;

    /// <summary>
    /// When true, RefreshWatchData skips the live subscription and takes values from the trend
    /// playback cache at CurTime instead.
    /// </summary>
    public bool IsDataFromSuperTradeCache { get; set; } = false;
    public DateTime _CurTime;

    public DateTime CurTime
    {
        get => _CurTime;
        set
        {
            // Setting the same time again is ignored, so nothing is refetched. With no strategy,
            // the time is only stored for a later refresh.
            if (DateTime.Compare(_CurTime, value) == 0) return;
            _CurTime = value;
            if (ImportantDataStrategy == null) return;
            // RequestHistoryData is async void, so the setter returns before the list is rebuilt,
            // and any failure is only logged.
            RequestHistoryData();
        }
    }

    public ReactiveCommand<string, Unit> MarketChangedCommand => _marketChangedCommand.Value;
    public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshWatchDataCommand => _refreshWatchDataCommand.Value;
    public ReactiveCommand<Unit, Unit> StartRefreshDataCommand => _startRefreshDataCommand.Value;
    public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshDataCommand.Value;

    /// <summary>
    /// Each command is built lazily on the first read of its property.
    /// </summary>
    private readonly Lazy<ReactiveCommand<string, Unit>> _marketChangedCommand;
    private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refreshWatchDataCommand;
    private readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshDataCommand;
    private readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;

    public WatchBoardViewModel()
    {
        _marketChangedCommand = new Lazy<ReactiveCommand<string, Unit>>(
            () => ReactiveCommand.Create<string>(
                market =>
                {
                    if (string.IsNullOrEmpty(market)) return;
                    // Refreshes only when market occurs in the security's market text; an IndexOf
                    // result of -1 leaves the list untouched. A security must be set and the panel
                    // must be showing.
                    if (security != null && security.Market.ToString().IndexOf(market) >= 0 && _isShowing)
                    {
                        RefreshWatchData(Security);
                    }
                }));
        _refreshWatchDataCommand =
            new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(
                () => ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args =>
                {
                    if (_isShowing && args != null)
                    {
                        // NewValue is cast directly, so a non-Security value throws. The new
                        // security is used for the fetch and subscription, but later pushes are
                        // matched against the Security property.
                        RefreshWatchData((Security) args.NewValue);
                    }
                }));
        _startRefreshDataCommand =
            new Lazy<ReactiveCommand<Unit, Unit>>(
                () => ReactiveCommand.Create(() =>
                {
                    // The flag is set before the refresh, so the change commands are honoured
                    // afterwards even when no security is set yet.
                    _isShowing = true;
                    if (Security != null)
                    {
                        RefreshWatchData(Security);
                    }
                }));
        _stopRefreshDataCommand =
            new Lazy<ReactiveCommand<Unit, Unit>>(
                () => ReactiveCommand.Create(() =>
                {
                    // Ends live pushes and the strategy's own updates, then marks the panel hidden
                    // so the change commands are ignored until the next start.
                    WatchData_StopPush();
                    ImportantDataStrategy?.StopUpdate();
                    _isShowing = false;
                }));
    }

    /// <summary>
    /// Callers do not await the returned task. The work runs on the thread pool, and any exception
    /// inside it is logged rather than thrown.
    /// </summary>
    private async Task RefreshWatchData(Security security)
    {
        if (ImportantDataStrategy == null)
        {
            return;
        }

        await Task.Run(async () =>
        {
            try
            {
                if (security.IsBadSecurity()) return;
                ImportantDataStrategy.StartUpdate(security);
                // Old push jobs are stopped and cleared after the strategy starts for the new
                // security and before the list is rebuilt and new jobs are added.
                int pushVersion = WatchData_StopPush();
                List<QuoteField> actualDisplayFields =
                    ImportantDataStrategy.GetQueryFields();
                await InitSecurityDataList(actualDisplayFields, security);
                // In cache mode, RequestHistoryData fetches the list again and overlays the cached
                // item at CurTime; no live jobs are created.
                if (IsDataFromSuperTradeCache)
                {
                    RequestHistoryData();
                    return;
                }

                var jobs =
                    DataCenter.Current.SubscribeRealtimeV2(new List<Security> {security},
                        actualDisplayFields);
                lock (_pushJobs)
                {
                    // A stop or a newer refresh since this one began ends these jobs at once.
                    if (pushVersion != _pushVersion) { jobs.Stop(); return; }
                    foreach (var job in jobs)
                    {
                        // Every job gets the same handler. The handler reads the fields from the
                        // strategy again rather than using actualDisplayFields.
                        job.Pushed +=  WatchData_Pushed;
                        _pushJobs.Add(job);
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.Error(exp.GetMessageAndStackTrace(), true);
            }
        });
    }

    private void WatchData_Pushed(DataPushJob pushJob, DataResponse rsp_v2)
    {
        try
        {
            // Values are looked up for the Security property, not for the security the job was
            // subscribed with.
            if (Security.IsBadSecurity()) return;
            var queryFields = ImportantDataStrategy.GetQueryFields();
            // The response is cast with as, so a response that is not a DataResponseV2 is passed
            // on as null.
            var pushData = new GenericSubscribePushData(rsp_v2 as DataResponseV2, queryFields);
            var data = pushData.find_data_by_security(Security);
            update_data(data, queryFields);
        }
        catch (Exception exp)
        {
            Logger.Error(exp.Message + " " + exp.StackTrace, true);
        }
    }


    /// <summary>
    /// Only keys that match one of fields become rows. Each match builds a fresh row instead of
    /// editing the existing one, and the strategy's DecorateData decides how that row enters
    /// SecurityDataList. Null input returns at once, and an empty dictionary changes nothing.
    /// </summary>
    private void update_data(Dictionary<Field, object> data, List<QuoteField> fields)
    {
        if (data == null || fields == null || SecurityDataList == null) return;
        foreach (var item in data)
        {
            var actualFindData = fields.Find(f => f.Equals(item.Key));

            if (actualFindData != null)
            {
                // The existing row for the field is used only to carry PrevClose over in live
                // mode.
                var preSecurity =
                    SecurityDataList.FirstOrDefault(it => it.FieldInfo.Equals(actualFindData));
                SecurityWatchData securityWatchData =
                    new SecurityWatchData()
                    {
                        FieldValue = item.Value,
                        Security = Security,
                        FieldInfo = actualFindData
                    };

                // In cache mode, PrevClose comes from this dictionary's prev_close entry, or 0 if
                // that entry is missing or not numeric. For example, data {last: 10.5, prev_close:
                // 10.0} gives the last row a PrevClose of 10.0. In live mode, the previous row's
                // value is kept, or 0 for a field with no row yet.
                if (IsDataFromSuperTradeCache)
                {
                    securityWatchData.PrevClose = 0;
                    if (data.TryGetValue(QuoteFields.prev_close, out var prevClose))
                    {
                        if (prevClose.TryValueAsDouble(out var prevCloseValue))
                        {
                            securityWatchData.PrevClose = prevCloseValue;
                        }
                    }
                }
                else
                {
                    securityWatchData.PrevClose = preSecurity?.PrevClose ?? 0;
                }

                // Name, colour and format are applied before DecorateData. The colour converter
                // receives the row with FieldValue and PrevClose already set.
                SetSpecialQuoteFieldName(ImportantDataStrategy.SpecialDispalyNameQuoteField,
                    ref securityWatchData);
                SetSpecialQuoteFieldForeground(ImportantDataStrategy.SpecialForegroundQuoteField,
                    ref securityWatchData);
                SetSpecialQuoteFieldTextFormat(ImportantDataStrategy.SpecialTextFormatQuoteField,
                    ref securityWatchData);
                ImportantDataStrategy.DecorateData(SecurityDataList, securityWatchData);
            }
        }
    }

    private int WatchData_StopPush()
    {
        // The jobs are stopped before the bag is cleared, so they are ended before their
        // references are dropped.
        lock (_pushJobs)
        {
            _pushJobs.Stop();
            _pushJobs.Clear();
            return ++_pushVersion;
        }
    }

    /// <summary>
    /// For each special field, only the first row with an equal FieldInfo is renamed. Fields with
    /// no row are skipped.
    /// </summary>
    private void SetSpecialQuoteFieldListName(Dictionary<QuoteField, string> specialDisplayQuoteFields,
        IEnumerable<SecurityWatchData> securityWatchDatas)
    {
        foreach (var keyValuePair in specialDisplayQuoteFields)
        {
            var data = securityWatchDatas.FirstOrDefault(item => keyValuePair.Key.Equals(item.FieldInfo));
            if (data != null)
            {
                data.DisplayName = keyValuePair.Value;
            }
        }
    }

    private void SetSpecialQuoteFieldName(Dictionary<QuoteField, string> specialDisplayQuoteFields,
        ref SecurityWatchData securityWatchData)
    {
        // The override applies only when FieldInfo is a QuoteField listed in the map. Other rows
        // keep their name.
        if (securityWatchData.FieldInfo is QuoteField key &&
            specialDisplayQuoteFields.TryGetValue(key, out var displayName))
        {
            securityWatchData.DisplayName = displayName;
        }
    }

    private void SetSpecialQuoteFieldForeground(Dictionary<QuoteField, FieldValueColor> specialDisplayQuoteFields,
        IEnumerable<SecurityWatchData> securityWatchDatas)
    {
        foreach (var keyValuePair in specialDisplayQuoteFields)
        {
            var data = securityWatchDatas.FirstOrDefault(item => keyValuePair.Key.Equals(item.FieldInfo));
            if (data != null)
            {
                // The converter receives the whole row along with the configured FieldValueColor.
                data.ForegroundKey = FieldValueColorConver.Convert(data, keyValuePair.Value);
            }
        }
    }

    private void SetSpecialQuoteFieldForeground(Dictionary<QuoteField, FieldValueColor> specialDisplayQuoteFields,
        ref SecurityWatchData securityWatchData)
    {
        if (securityWatchData.FieldInfo is QuoteField key &&
            specialDisplayQuoteFields.TryGetValue(key, out var foreGroundKey))
        {
            securityWatchData.ForegroundKey = FieldValueColorConver.Convert(securityWatchData, foreGroundKey);
        }
    }

    private void SetSpecialQuoteFieldTextFormat(Dictionary<QuoteField, FieldValueFormat> specialDisplayQuoteFields,
        IEnumerable<SecurityWatchData> securityWatchDatas)
    {
        foreach (var keyValuePair in specialDisplayQuoteFields)
        {
            var data = securityWatchDatas.FirstOrDefault(item => keyValuePair.Key.Equals(item.FieldInfo));
            if (data != null)
            {
                // The format is stored as the text of the enum member's name.
                data.TextFormat = keyValuePair.Value.ToString();
            }
        }
    }

    private void SetSpecialQuoteFieldTextFormat(Dictionary<QuoteField, FieldValueFormat> specialDisplayQuoteFields,
        ref SecurityWatchData securityWatchData)
    {
        if (securityWatchData.FieldInfo is QuoteField key &&
            specialDisplayQuoteFields.TryGetValue(key, out var textFormat))
        {
            securityWatchData.TextFormat = textFormat.ToString();
        }
    }

    private async Task InitSecurityDataList(List<QuoteField> fields, Security security)
    {
        // If fields, the security or the strategy is missing, nothing happens and the old list
        // stays.
        if (fields != null && !Security.IsNullOrBad(security) && ImportantDataStrategy != null)
        {
            PrivotecObservableCollection<SecurityWatchData>
                result = await FetchHelper.FetchWatchSecurityData(security, fields);
            var displayDataList = ImportantDataStrategy.DecorateDatas(result);
            SetSpecialQuoteFieldListName(ImportantDataStrategy.SpecialDispalyNameQuoteField,
                displayDataList);
            SetSpecialQuoteFieldForeground(ImportantDataStrategy.SpecialForegroundQuoteField,
                displayDataList);
            SetSpecialQuoteFieldTextFormat(ImportantDataStrategy.SpecialTextFormatQuoteField,
                displayDataList);
            // The whole collection is replaced in one assignment, after its rows are already
            // named, coloured and formatted.
            SecurityDataList = displayDataList;
        }
    }

    /// <summary>
    /// Called without awaiting from CurTime's setter and from RefreshWatchData, so errors here are
    /// only logged.
    /// </summary>
    private async void RequestHistoryData()
    {
        try
        {
            var actualDisplayFields = ImportantDataStrategy.GetQueryFields();
            await InitSecurityDataList(actualDisplayFields, Security);
            // If the cache has no item at CurTime, the empty dictionary leaves the freshly fetched
            // list unchanged.
            var data = TrendDetailsDataCache.instance.GetDataItem(Security, CurTime, actualDisplayFields);
            var dataDic = new Dictionary<Field, object>();
            if (data != null)
            {
                dataDic = data.ConvertToObjectDic();
            }

            update_data(dataDic, actualDisplayFields);
        }
        catch (Exception exp)
        {
            Logger.Error($"{nameof(WatchBoardViewModel)}::{nameof(CurTime)} {exp.Message} {exp.StackTrace}",
                true);
        }
    }
}
