/*
 * Records network traffic for a debug window. DataCenter request, response and push events are
 * turned into packages by IPackageService, which hands packages back through the Show callback.
 * Show keeps every package in allPackages and, if it matches the current filter, maps it to a
 * MonitorData row and adds or replaces that row on the UI thread. Responses are joined to their
 * request by InstanceID through requestPackages, while pushes carry InstanceID 0 and always get a
 * new row. MonitorCommand toggles monitoring, changing SelectedItem rebuilds the visible rows from
 * all stored packages, and the two request commands send hand-typed requests.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using DynamicData;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Views;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util.Inherit;
using ReactiveUI;

namespace DrabeTia.Page.ViewModels
{
    public class DebugViewModel:ViewModelBase 
    {
        private readonly IPackageService iPackageService;

        public DebugViewModel(IPackageService packageService)
        {
            iPackageService = packageService;
        }
        
        private bool IsStart = true;
        /// <summary>
        /// Every package received so far, kept so a filter change can rebuild the rows.
        /// ConcurrentBag is unordered, so a rebuild need not follow arrival order.
        /// </summary>
        private readonly ConcurrentBag<NetworkPackage> allPackages = new ConcurrentBag<NetworkPackage>();
        /// <summary>
        /// Request packages, searched by InstanceID in ResponseHandle so that a response can be
        /// attached to its request.
        /// </summary>
        private readonly ConcurrentBag<NetworkPackage> requestPackages = new ConcurrentBag<NetworkPackage>();
        /// <summary>
        /// Instance IDs that already have a row, so that a later package for the same request
        /// replaces that row instead of adding a second one.
        /// </summary>
        private readonly ConcurrentDictionary<int, bool> showInstanceIDs = new ConcurrentDictionary<int, bool>();
        private bool _isPushed = true;
        private bool _isRequested = true;
        

        //监控控件数据源
        public bool IsPushed
        {
            get => _isPushed;
            set => this.RaiseAndSetIfChanged(ref _isPushed, value);
        }

        public bool IsSendRightNow
        {
            // Reads and writes the shared CbasData flag directly and raises no change
            // notification.
            get => CbasData.IsSendRightNow;
            set => CbasData.IsSendRightNow = value;
        }

        public bool IsRequested
        {
            get => _isRequested;
            set => this.RaiseAndSetIfChanged(ref _isRequested, value);
        }

        private PrivotecObservableCollection<MonitorData> _monitorDatas =
            new PrivotecObservableCollection<MonitorData>();

        public PrivotecObservableCollection<MonitorData> MonitorDatas
        {
            get => _monitorDatas;
            set
            {
                this.RaiseAndSetIfChanged(ref _monitorDatas, value);
            }
        }

        private string _switchContent  = "停止";
        public string SwitchContent
        {
            get => _switchContent;
            set => this.RaiseAndSetIfChanged(ref _switchContent,value);
        }

        public PrivotecObservableCollection<string> FilterList
        {
            get
            {
                // A new list is built on every read. The first three entries are the fixed choices
                // that FilterData compares against. The rest use the "RequestID=Remarks" form,
                // which FilterData matches against a package's RequestId and MarkName.
                var filters = new PrivotecObservableCollection<string>();
                filters.Add("全部");
                filters.Add("请求");
                filters.Add("推送");
                foreach (var kv in Constants.RequestTypeV2Dictionary)
                {
                    // Entries with this remark are left out of the list.
                    if(kv.Key.Info.Remarks.Equals("待废弃"))
                        continue;
                    filters.Add($"{kv.Key.RequestID}={kv.Key.Info.Remarks}");
                }

                return filters;
            }
        }

        private string _selectedItem = "全部";

        public string SelectedItem
        {
            get { return _selectedItem; }
            set {
                this.RaiseAndSetIfChanged(ref _selectedItem, value);
                // Rebuilds the visible rows for the new filter.
                UpdateFilterData();
            }
        }

        public void StartUIToolsWindow()
        {
            UIToolsWindow window = new UIToolsWindow();
            window.Show();
        }
        
        //requestCommand
        readonly Lazy<ReactiveCommand<string, System.Reactive.Unit>> _v3RequestCommand
            = new Lazy<ReactiveCommand<string, System.Reactive.Unit>>(() => ReactiveCommand.CreateFromTask<string>(async (text) =>
            {
                // Carriage returns are removed, so text from multi-line input is sent with line
                // feeds only.
                if (string.IsNullOrEmpty(text)) return;
                text = text.Replace("\r", "");
                try
                {
                    await DataCenter.Current.RequestV3(text);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Monitor V3Request, err:{ex.Message}, {ex.StackTrace}", true);
                }
            }));
        /// <summary>
        /// The Lazy creates the command on first access.
        /// </summary>
        public ReactiveCommand<string, System.Reactive.Unit> V3RequestCommand => _v3RequestCommand.Value;

        readonly Lazy<ReactiveCommand<string, System.Reactive.Unit>> _v2RequestCommand
            = new Lazy<ReactiveCommand<string, System.Reactive.Unit>>(() => ReactiveCommand.CreateFromTask<string>(async (text) =>
            {
                if (string.IsNullOrEmpty(text)) return;
                try
                {
                    await DataCenter.Current.RequestV2(text);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Monitor V2Request, err:{ex.Message}, {ex.StackTrace}", true);
                }
            }));
        public ReactiveCommand<string, System.Reactive.Unit> V2RequestCommand => _v2RequestCommand.Value;

        public void Bind()
        {
            //监控数据
            UnBind();
            // Unbinding first means a repeated Bind does not attach each handler twice.
            DataCenter.Current.Requested += RequestHandle;
            DataCenter.Current.Responsed += ResponseHandle;
            DataCenter.Current.Pushed +=PushedHandle;
        }

        public void UnBind()
        {
            //取消绑定 
            DataCenter.Current.Requested -= RequestHandle;
            DataCenter.Current.Responsed -= ResponseHandle;
            DataCenter.Current.Pushed -=PushedHandle;
        }

        private void RequestHandle(DataRequest data)
        {
            try
            {
                var package = iPackageService.Parse<DataRequest>(data);
                // The predicate reads IsRequested when the service calls it. The parsed package is
                // also kept in requestPackages so that its response can be attached later.
                iPackageService.Save(package, (package) =>
                {
                    return IsRequested;
                });
                requestPackages.Add(package);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so they do not propagate back into the
                // DataCenter event.
                Logger.Error($"Monitor {nameof(RequestHandle)}, err:{ex.Message}, {ex.StackTrace}", true);
            }
        }

        private void ResponseHandle(DataResponse data)
        {
            try
            {
                var pack = requestPackages.FirstOrDefault(t => t.InstanceID == data.InstanceID);
                // Pushes use InstanceID 0, so a package with that ID counts as unmatched.
                if (pack == null || pack.InstanceID == 0)
                {
                    Logger.Info($"Monitor RequestPack is not find.InstanceID:{data.InstanceID}");
                    return;
                }
                // The response is attached to the same package object, and that package is saved
                // again through the service.
                pack.Response = data;
                iPackageService.Save(pack, (package) =>
                {
                    return IsRequested;
                });

                
            }
            catch (Exception ex)
            {
                Logger.Error($"Monitor {nameof(ResponseHandle)}, err:{ex.Message}, {ex.StackTrace}", true);
            }
        }
        
        private void PushedHandle(DataResponse data)
        {
            try
            {
                var package = iPackageService.Parse<DataResponse>(data);
                iPackageService.Save(package, (package) =>
                {
                    return IsPushed;
                });
            }
            catch (Exception ex)
            {
                Logger.Error($"Monitor {nameof(PushedHandle)}, err:{ex.Message}, {ex.StackTrace}", true);
            }
        }

        public async Task StartMonitor()
        {
            Bind();
            // Show is called for each package the service emits. MonitorCommand switches its state
            // only after this await completes.
            await iPackageService.MonitorHandleProcess(Show).ConfigureAwait(false);
        }

        public void Show(NetworkPackage package)
        {
            if(package == null)
                return;

            // Stored even when filtered out, so that a later filter change can show it.
            allPackages.Add(package);
            FilterData(package);
        }

        private MonitorData Mapper(NetworkPackage package)
        {
            var data = new MonitorData()
            {
                InstanceId = package.InstanceID,
                Type = package.Type,
                MarkName = package.MarkName,
                Status = package.Status,
                DataStyle = package.DataStyle,
                DataSize = package.DataSize,
                Time = package.time,
                RequestString = package?.Request?.RequestString ?? package?.Response?.PushKey?.SharedKey
            };
            // A bad response gets a fixed message and no table instead of being converted.
            if (package.Response != null && package.Response.IsBad)
            {
                data.ResponseXml = "空包，解析失败！";
            }
            else
            {
                data.ResponseXml = package?.Response?.ToXml();
                data.ResponseTable = package?.Response?.AsMergedSingleDataTable();
            }

            return data;
        }

        //show 逻辑分析
        public void RefreshShow(MonitorData data)
        {
            //如果instanceID 是 0 就是推送
            //不是0的时候
                //观察一下ID是否存在 ，存在先移除，再添加
                //不存在直接添加
            if (data.InstanceId == 0)
            {
                // Pushes (InstanceID 0) can't be matched to earlier rows, so each one gets its own
                // row. Every row change is queued on the UI thread through the dispatcher.
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    MonitorDatas.Add(data);
                });
                
            }
            else if (showInstanceIDs.ContainsKey(data.InstanceId))
            {
                // A known ID means the request already has a row, for example because its response
                // has just arrived. The old row is removed and the updated one is added at the
                // end.
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    var searchData =  MonitorDatas.FirstOrDefault(t => t.InstanceId == data.InstanceId);
                    if (searchData == null)
                    {
                        Logger.Info($"Monitor RefreshShow is not find.InstanceID:{data.InstanceId}");
                    }
                    MonitorDatas.Remove(searchData);
                    MonitorDatas.Add(data);
                });
            }
            else if (showInstanceIDs.TryAdd(data.InstanceId, true))
            {
                // TryAdd claims the ID before the row is queued, so only one caller adds the first
                // row for that ID.
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    MonitorDatas.Add(data);
                });
            }
            else
            {
                Logger.Info($"Monitor RefreshShow ShowDic Add Failed.InstanceID:{data.InstanceId}");
            }
        }

        

        public void StopMonitor()
        {
            //取消监控
            UnBind();
            // Clears the service's state. Rows and stored packages stay until Clear is called.
            iPackageService.Clear();
            
        }
        
#region Up Header Command Logic

        public void Clear()
        {
            {
                // Packages, rows and the ID index are cleared together, so a later package with an
                // old ID is not treated as a replacement.
                allPackages.Clear();
                MonitorDatas.Clear();
                requestPackages.Clear();
                showInstanceIDs.Clear();
            }
        }

        public async Task MonitorCommand()
        {
            // IsStart true means monitoring is off, so this call starts it. The label changes only
            // after StartMonitor returns.
            if(IsStart)
            {
                await StartMonitor();
                IsStart = false;
            SwitchContent = "停止";
            }
            else
            {
                StopMonitor();
                IsStart = true;
                SwitchContent = "开启";
            }
        }
#endregion Up Header Command Logic
        
        public async Task InitMonitor()
        {
            // Forces the start branch whatever the previous state was.
            IsStart = true;
            await MonitorCommand();
        }
        
        private void UpdateFilterData()
        {

            // The ID index is cleared along with the rows, so re-filtered packages are added fresh
            // rather than treated as replacements of rows that no longer exist.
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                showInstanceIDs.Clear();
                MonitorDatas.Clear();
                foreach (var package in allPackages)
                {
                    FilterData(package);
                }
            });
            
        }

        private void FilterData(NetworkPackage package)
        {

            // Example: with an entry such as 12=X selected, only request packages whose RequestId
            // is 12 and MarkName is X pass. Pushes never match a specific entry, because that
            // clause requires a request.
            if (_selectedItem.Equals("全部") 
                || (_selectedItem.Equals("请求") && package.Request != null)
                || (_selectedItem.Equals("推送") && package.Request == null)
                || package.Request != null && _selectedItem.Equals($"{package.RequestId}={package.MarkName}"))
            {
                var data = Mapper(package);
                RefreshShow(data);
            }
        }
    }
}
