/*
 * Captures request, response and push traffic raised by DataCenter.Current and shows it as
 * filterable rows in a debug monitor. Bind subscribes the handlers, which parse each message
 * through the package service and save it, so that later responses can be attached to their
 * request by InstanceID. StartMonitor hands Show to the service's MonitorHandleProcess. Show
 * records each package, and FilterData decides whether it is mapped to a MonitorData row.
 * RefreshShow adds or replaces rows on the UI dispatcher and tracks the instance IDs already
 * shown. Changing SelectedItem rebuilds every row from the recorded packages, and MonitorCommand
 * toggles between starting and stopping.
 */
using Avalonia.Threading;
using Avalonia.ViewModels;
using DrabeTia.Page.Views;
using DrabeTia.Resources;
using Privotec.Core;
using Privotec.Core.Data;
using Privotec.Core.Live.Protocols.Param;
using Privotec.Core.Protocols;
using Privotec.Sdk.Monitor;
using Privotec.Web;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Privotec.Core.DataModel;

namespace DrabeTia.Page.ViewModels
{
    public class DebugViewModel : ViewModelBase
    {
        private readonly IPackageService iPackageService;
        /// <summary>
        /// True means the next MonitorCommand call starts monitoring; it flips after each start or
        /// stop.
        /// </summary>
        private bool IsStart = true;
        /// <summary>
        /// Holds every package passed to Show, so a filter change can rebuild rows that were hidden
        /// before; only Clear empties it.
        /// </summary>
        private readonly ConcurrentBag<NetworkPackage> allPackages = new ConcurrentBag<NetworkPackage>();
        /// <summary>
        /// Parsed requests waiting for their response, looked up by InstanceID in ResponseHandle;
        /// entries are never removed except by Clear.
        /// </summary>
        private readonly ConcurrentBag<NetworkPackage> requestPackages = new ConcurrentBag<NetworkPackage>();
        /// <summary>
        /// Used as a set of instance IDs that already have a row; only the keys are read.
        /// </summary>
        private readonly ConcurrentDictionary<int, bool> showInstanceIDs = new ConcurrentDictionary<int, bool>();
        private bool _isPushed = true;
        private bool _isRequested = true;
        private ObservableCollection<Glue.MonitorData> _monitorDatas = new ObservableCollection<Glue.MonitorData>();
        private string _switchContent = "停止";
        private string _selectedItem = "全部";

        private readonly Lazy<ReactiveCommand<string, Unit>> _v3RequestCommand = new Lazy<ReactiveCommand<string, Unit>>(()
            => ReactiveCommand.CreateFromTask<string>(async (string text) =>
            {
                // Carriage returns are stripped so that text with CRLF line endings reaches
                // RequestV3 with bare line feeds.
                text = text.Replace("\r", string.Empty);
                try
                {
                    await DataCenter.Current.RequestV3(text);
                }
                catch (Exception ex)
                {
                    // Failures are logged rather than rethrown, so the command's task completes
                    // normally.
                    Logger.Error($"Monitor V3Request, err:{ex.Message}, {ex.StackTrace}");
                }
            }));

        private readonly Lazy<ReactiveCommand<string, Unit>> _v2RequestCommand = new Lazy<ReactiveCommand<string, Unit>>(()
            => ReactiveCommand.CreateFromTask<string>(async (string text) =>
            {
                try
                {
                    await DataCenter.Current.RequestV2(text);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Monitor V2Request, err:{ex.Message}, {ex.StackTrace}");
                }
            }));

        public DebugViewModel(IPackageService packageService)
        {
            this.iPackageService = packageService;
        }

        public bool IsPushed
        {
            get => _isPushed;
            set => this.RaiseAndSetIfChanged(ref _isPushed, value);
        }

        public bool IsSendRightNow
        {
            // Passes straight through to a static flag without raising change notification, so
            // changes made elsewhere do not refresh the binding.
            get => Privotec.Cbas.CbasData.IsSendRightNow;
            set => Privotec.Cbas.CbasData.IsSendRightNow = value;
        }

        public bool IsRequested
        {
            get => _isRequested;
            set => this.RaiseAndSetIfChanged(ref _isRequested, value);
        }

        public ObservableCollection<Glue.MonitorData> MonitorDatas
        {
            get => _monitorDatas;
            set => this.RaiseAndSetIfChanged(ref _monitorDatas, value);
        }

        public string SwitchContent
        {
            get => _switchContent;
            set => this.RaiseAndSetIfChanged(ref _switchContent, value);
        }

        public ObservableCollection<string> FilterList
        {
            get
            {
                var v3Versions = new List<string> { "全部", "请求", "推送" };

                // The list is rebuilt on every get; entries whose remarks equal the excluded
                // marker are skipped. A request ID of 12 with remarks X produces the item "12=X".
                foreach (var v2Type in Constants.RequestTypeV2Dictionary.Where(t => !t.Key.Info.Remarks.Equals("待废弃")))
                {
                    v3Versions.Add($"{v2Type.Key.RequestID}={v2Type.Key.Info.Remarks}");
                }

                return new ObservableCollection<string>(v3Versions);
            }
        }

        public string SelectedItem
        {
            get => _selectedItem;
            set
            {
                this.RaiseAndSetIfChanged(ref _selectedItem, value);
                // Runs even when the value is unchanged, because RaiseAndSetIfChanged only
                // suppresses the notification and not the code after it.
                UpdateFilterData();
            }
        }

        /// <summary>
        /// 开启UI诊断工具
        /// </summary>
        public void StartUIToolsWindow()
        {
            new UIToolsWindow().Show();
        }

        public ReactiveCommand<string, Unit> V3RequestCommand => _v3RequestCommand.Value;

        public ReactiveCommand<string, Unit> V2RequestCommand => _v2RequestCommand.Value;

        public void Bind()
        {
            // Unsubscribing first keeps repeated Bind calls from attaching the handlers twice;
            // removing a handler that is not attached does nothing.
            UnBind();
            DataCenter.Current.Requested += RequestHandle;
            DataCenter.Current.Responsed += ResponseHandle;
            DataCenter.Current.Pushed += PushedHandle;
        }

        public void UnBind()
        {
            DataCenter.Current.Requested -= RequestHandle;
            DataCenter.Current.Responsed -= ResponseHandle;
            DataCenter.Current.Pushed -= PushedHandle;
        }
        private void RequestHandle(DataRequest data)
        {
            try
            {
                var pack = iPackageService.Parse(data);
                // The predicate reads IsRequested whenever the service evaluates it, not when Save
                // is called.
                iPackageService.Save(pack, package => IsRequested);
                // Tracked only after Parse and Save succeed; otherwise the matching response is
                // later logged as not found.
                requestPackages.Add(pack);
            }
            catch (Exception ex)
            {
                Logger.Error($"Monitor RequestHandle, err:{ex.Message}, {ex.StackTrace}");
            }
        }

        private void ResponseHandle(DataResponse data)
        {
            try
            {
                var requestPack = requestPackages.FirstOrDefault(t => t.InstanceID == data.InstanceID);
                // An InstanceID of 0 is never matched to a response.
                if (requestPack == null || requestPack.InstanceID == 0)
                {
                    Logger.Info($"{nameof(Monitor)} RequestPack is not find.InstanceID:{data.InstanceID}");
                    return;
                }
                // Mutates the tracked request object, then saves it again so the service receives
                // the request with its response attached.
                requestPack.Response = data;
                iPackageService.Save(requestPack, package => IsRequested);
            }
            catch (Exception ex)
            {
                Logger.Error($"Monitor ResponseHandle, err:{ex.Message}, {ex.StackTrace}");
            }
        }

        private void PushedHandle(DataResponse data)
        {
            try
            {
                var pack = iPackageService.Parse(data);
                iPackageService.Save(pack, package => IsPushed);
            }
            catch (Exception ex)
            {
                Logger.Error($"Monitor PushedHandle, err:{ex.Message}, {ex.StackTrace}");
            }
        }

        public async Task StartMonitor()
        {
            Bind();
            // StartMonitor returns only when MonitorHandleProcess completes, so MonitorCommand
            // flips IsStart after that point.
            await iPackageService.MonitorHandleProcess(Show).ConfigureAwait(false);
        }

        public void Show(NetworkPackage package)
        {
            if (package == null)
            {
                return;
            }
            // Recorded before filtering, so a package hidden now can still appear after
            // SelectedItem changes.
            allPackages.Add(package);
            FilterData(package);
        }

        private Glue.MonitorData Mapper(NetworkPackage package)
        {
            var monitorData = new Glue.MonitorData
            {
                InstanceId = package.InstanceID,
                Type = package.Type,
                MarkName = package.MarkName,
                RequestString = package?.Request?.RequestString ?? package?.Response?.PushKey?.SharedKey,
                Status = package.Status,
                DataStyle = package.DataStyle,
                DataSize = package.DataSize,
                Time = package.time
            };

            // A bad response gets a fixed message and no ResponseTable.
            if (package.Response!=null&&package.Response.IsBad)
            {
                monitorData.ResponseXml = "空包，解析失败！";
            }
            else
            {
                monitorData.ResponseXml = package?.Response?.ToXml();
                monitorData.ResponseTable = package?.Response?.AsMergedSingleDataTable();
            }
            return monitorData;
        }

        public void RefreshShow(Glue.MonitorData data)
        {
            // ID 0 cannot be deduplicated, so such rows are always appended.
            if (data.InstanceId == 0)
            {
                Dispatcher.UIThread.InvokeAsync(() => MonitorDatas.Add(data), DispatcherPriority.Normal);
                return;
            }
            // A known ID replaces its row, for example when a response arrives for a request
            // already shown; the updated row moves to the end.
            if (showInstanceIDs.ContainsKey(data.InstanceId))
            {
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    var existingData = MonitorDatas.FirstOrDefault(t => t.InstanceId == data.InstanceId);
                    if (existingData == null)
                    {
                        Logger.Info($"{nameof(Monitor)} RefreshShow is not find.InstanceID:{data.InstanceId}");
                    }
                    MonitorDatas.Remove(existingData);
                    MonitorDatas.Add(data);
                }, DispatcherPriority.Normal);
                return;
            }
            // TryAdd fails only if the same ID was added between the check above and this call;
            // that row is then dropped and only logged.
            if (showInstanceIDs.TryAdd(data.InstanceId, true))
            {
                Dispatcher.UIThread.InvokeAsync(() => MonitorDatas.Add(data), DispatcherPriority.Normal);
                return;
            }
            Logger.Info($"{nameof(Monitor)} RefreshShow ShowDic Add Failed.InstanceID:{data.InstanceId}");
        }

        public void StopMonitor()
        {
            UnBind();
            // Resets the service, but the local packages and rows stay until Clear is called.
            iPackageService.Clear();
        }

        public void Clear()
        {
            allPackages.Clear();
            // Cleared directly, not through the dispatcher that RefreshShow uses.
            MonitorDatas.Clear();
            requestPackages.Clear();
            showInstanceIDs.Clear();
        }

        public async Task MonitorCommand()
        {
            if (IsStart)
            {
                await StartMonitor();
                IsStart = false;
                // Set after starting; the opposite label is set after stopping.
                SwitchContent = "停止";
            }
            else
            {
                StopMonitor();
                IsStart = true;
                SwitchContent = "开启";
            }
        }

        public async Task InitMonitor()
        {
            // Forces the start branch, whatever the current state.
            IsStart = true;
            await MonitorCommand();
        }

        private void UpdateFilterData()
        {
            // The ID set is cleared together with the rows, so replayed packages are added again
            // instead of being treated as replacements for rows that no longer exist.
            showInstanceIDs.Clear();
            MonitorDatas.Clear();
            foreach (var package in allPackages)
            {
                FilterData(package);
            }
        }

        private void FilterData(NetworkPackage package)
        {
            // A package passes when the filter is "all", when it is "request" and the package has
            // a Request, when it is "push" and it has none, or when it is a request whose
            // "RequestId=MarkName" equals the selection. A package with RequestId 5 and MarkName
            // Foo shows when "5=Foo" is selected.
            if (_selectedItem.Equals("全部") ||
                (_selectedItem.Equals("请求") && package.Request != null) ||
                (_selectedItem.Equals("推送") && package.Request == null) ||
                (package.Request != null && _selectedItem.Equals($"{package.RequestId}={package.MarkName}")))
            {
                var data = Mapper(package);
                RefreshShow(data);
            }
        }
    }
}
