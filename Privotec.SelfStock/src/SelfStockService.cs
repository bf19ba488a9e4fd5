/*
 * Keeps a user's watchlist in step between memory, a per-user cache file and the server protocol.
 * Add, remove and move calls do not edit the list directly; each queues a SelfStockEventInfo in
 * _behavors. CurrentSecuities lazily rebuilds the visible list by replaying pending events onto
 * the last stamp whenever isNeedUpdate is set. Queued events arm a short one-shot timer that runs
 * UploadSelfStockToCloudAsync. That run compares server versions, uploads the merged list, marks
 * events uploaded, and drops them once a newer server version is seen. _behavors also serves as
 * the lock for the shared state, _uploadLock serializes uploads, and a periodic timer triggers
 * extra upload runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.SelfStock.Common.Domain;
using Privotec.SelfStock.Common.Domain.Args;
using Privotec.SelfStock.Common.Enum;
using Privotec.SelfStock.Common.Extensions;
using Privotec.SelfStock.Common.Interface;
using Privotec.SelfStock.Domain;
using Privotec.SelfStock.Extensions;
using Privotec.SelfStock.Protocol;

namespace Privotec.SelfStock
{
    public class SelfStockService: ISelfStockService
    {
        private readonly SelfStockProtocol _protocol;
        private readonly SelfStockAuthDto _authInfo;

        /// <summary>
        /// Last stamp taken from the server or cache file, null until one loads. Its VersionNumber
        /// is what every newer-or-not decision compares against.
        /// </summary>
        private SelfStockStamp currentSelfStockStemp;
        /// <summary>
        /// Pending local edits not yet confirmed by a newer server version. The list object is also
        /// the lock guarding the stamp, isNeedUpdate and _latestSecurity.
        /// </summary>
        private List<SelfStockEventInfo> _behavors = new List<SelfStockEventInfo>();
        private List<Security> _latestSecurity = new List<Security>();

        /// <summary>
        /// Set whenever the stamp or the pending edits change, so the next CurrentSecuities read
        /// rebuilds the merged list.
        /// </summary>
        private bool isNeedUpdate;

        /// <summary>
        /// A single-permit semaphore, so only one upload run is in progress at a time.
        /// </summary>
        private readonly SemaphoreSlim _uploadLock = new SemaphoreSlim(1, 1);

        public SelfStockService(SelfStockAuthDto authInfo,SelfStockProtocol protocol = null)
        {
            _protocol = protocol ?? new SelfStockProtocol("https://watchlist.example/my_stock.php?");
            _authInfo = authInfo;
            // The periodic timer is wired here but not started; LoadFile, DoQuery and the upload's
            // finally block start it.
            _timer.Interval = _updateInterval;
            _timer.Elapsed += UploadSelfStockEventHandler;
        }

        private Task loadFileTask = null;
        private Task currentDoQueryTask = null;

        public int GetMaxCount => _authInfo.SelfStockMaxCount;

        //解决自选股变化闹钟问题
        public bool IsSelfStockChanged
        {
            get
            {
                lock (_behavors)
                {
                    return _behavors.Count > 0;
                }
                
            }
        }

        /// <summary>
        /// Default period of 10 minutes; the load, query and failure paths later reset it to 30
        /// seconds, 1 minute or 5 minutes.
        /// </summary>
        private double _updateInterval = 600000;
        private System.Timers.Timer _timer = new System.Timers.Timer();


        /// <summary>
        /// The most recent upload run; other paths await it so runs happen one after another.
        /// </summary>
        public Task CurrentTask { get; set; }

        public List<Security> SelfSecuities => CurrentSecuities.Where(se => !Security.IsNullOrBad(se) && !se.isUnsurpport).ToList();

        public List<Security> CurrentSecuities
        {
            get
            {
                lock (_behavors)
                {
                    // Rebuilds only when flagged and a stamp exists, copying the stamp's
                    // securities and replaying pending events with MergeBehavors. The cached list
                    // instance itself is returned, so callers share it until the next rebuild.
                    if (this.isNeedUpdate && this.currentSelfStockStemp != null)
                    {
                        this._latestSecurity = this.currentSelfStockStemp.Securities.ToList();
                        this.isNeedUpdate = false;
                        if (this._behavors.Count>0)
                        {
                            this._latestSecurity = this._latestSecurity.MergeBehavors(this._behavors, 3000);
                        }
                    }
                    return this._latestSecurity;
                }
            }
        }

        public async Task<List<Security>> QueryAsync()
        {
            var selfStock = new List<Security>();
            // On the first call with no stamp, the cache file is tried first; if a load is already
            // in flight, its task is awaited instead of starting another.
            if (this.currentSelfStockStemp == null)
            {
                //判断本地缓存文件加载是否完成
                if (loadFileTask != null)
                {
                    await loadFileTask;
                }
                else
                {
                    await this.LoadFile();
                }
            }
            // Still no stamp after the file step means no usable cache, so the server is queried.
            if (this.currentSelfStockStemp == null)
            {
                var tempSelfStocks = await DoQuery();
                if (tempSelfStocks.Count == 0)
                {
                    Logger.Info("自选股个数为0");
                }
                selfStock.AddRange(tempSelfStocks.Where(se => !Security.IsNullOrBad(se) && !se.isUnsurpport));
                // DoQuery has replaced the stamp, so this flag makes the next CurrentSecuities
                // read rebuild from it.
                this.isNeedUpdate = true;
                Logger.Info("");
                return selfStock;
            }
            return SelfSecuities;
        }

        //手动同步自选股
        public Task SyncNow()
        {
            // Pulls the server stamp, adopts it if strictly newer, and then uploads the merged
            // list only if edits are pending. Unlike UploadSelfStockToCloudAsync, it does not take
            // _uploadLock or change event states after uploading.
            return Task.Run(async () =>
            {
                long current_version = 0;
                if (currentSelfStockStemp != null)
                {
                    current_version = currentSelfStockStemp.VersionNumber;
                }
                var serverStemp = await _protocol.QuerySelfStockStampAsync(_authInfo.UserName, _authInfo.PassWord, current_version);
                // A negative version is treated as a failed read, and the run stops without
                // uploading.
                if (serverStemp.VersionNumber < 0)
                {
                    return;
                }
                if (this.currentSelfStockStemp == null || serverStemp.VersionNumber > this.currentSelfStockStemp.VersionNumber)
                {
                    lock (_behavors)
                    {
                        currentSelfStockStemp = serverStemp;
                        this.isNeedUpdate = true;
                    }
                }
                List<Security> codes;
                lock (_behavors)
                {
                    if (_behavors.Count <= 0)
                    {
                        return;
                    }
                    _behavors.ForEach(beh => beh.State = SelfState.Uploading);
                    // The list is read inside the same lock as the state change, so it contains
                    // exactly the events just marked Uploading.
                    codes = CurrentSecuities;
                }

                await _protocol.UploadSelfStocksAsync(_authInfo.UserName, _authInfo.PassWord, codes);
                SelfStockOperationLog(current_version, codes, false);
            });
        }

        public async Task UploadSelfStockToCloudAsync()
        {
            // The semaphore is taken before awaiting the previous task, so a second caller cannot
            // start a run while one is being set up.
            await _uploadLock.WaitAsync();
            if (CurrentTask != null)
            {
                await CurrentTask;
            }
            CurrentTask = Task.Run(async () =>
            {
                long currentVersion = 0;
                long beforeUpdateVersion = 0;
                if (currentSelfStockStemp != null)
                {
                    currentVersion = currentSelfStockStemp.VersionNumber;
                    beforeUpdateVersion = currentVersion;
                }
                try
                {
                    // Stopping the timer keeps the periodic tick from queuing another run
                    // mid-sync; finally restarts it on every exit, including the early returns.
                    _timer.Stop();
                    var serverStemp = await _protocol.QuerySelfStockStampAsync(_authInfo.UserName, _authInfo.PassWord, currentVersion);
                    if (serverStemp.VersionNumber < 0)
                    {
                        return;
                    }
                    // A strictly newer server version is adopted; otherwise, with no pending edits
                    // there is nothing to send.
                    if (this.currentSelfStockStemp == null || serverStemp.VersionNumber > this.currentSelfStockStemp.VersionNumber)
                    {
                        lock (_behavors)
                        {
                            currentSelfStockStemp = serverStemp;
                            this.isNeedUpdate = true;
                        }
                    }
                    else
                    {
                        lock (_behavors)
                        {
                            if (_behavors.Count <= 0)
                            {
                                return;
                            }
                        }
                    }
                    lock (_behavors)
                    {
                        // Marking happens before the upload snapshot, so events added during the
                        // upload are not marked Uploaded below and stay queued.
                        _behavors.ForEach(beh => beh.State = SelfState.Uploading);
                        if (_behavors.Count <= 0)
                        {
                            return;
                        }
                    }
                    var isTaskSuccess = await _protocol.UploadSelfStocksAsync(_authInfo.UserName, _authInfo.PassWord, CurrentSecuities);
                    SelfStockOperationLog(currentVersion, CurrentSecuities, false);
                    lock (_behavors)
                    {
                        foreach (var behavior in _behavors)
                        {
                            if (behavior.State == SelfState.Uploading)
                            {
                                // On success, events become Uploaded; on failure they return to
                                // Default so a later run sends them again.
                                behavior.State = isTaskSuccess ? SelfState.Uploaded : SelfState.Default;
                            }
                        }
                    }
                    if (!isTaskSuccess)
                    {
                        //服务器写入失败,文件默认没有更新,5分钟自动下载一次
                        this._timer.Interval = 5 * 60 * 1000;
                        return;
                    }
                    if (this.currentSelfStockStemp != null)
                    {
                        currentVersion = currentSelfStockStemp.VersionNumber;
                    }
                    var latestStemp = await _protocol.QuerySelfStockStampAsync(_authInfo.UserName, _authInfo.PassWord, currentVersion);
                    // A higher version after the upload confirms the write. Uploaded events are
                    // then dropped and the stamp replaced, so the rebuilt list is the server's
                    // list plus any events still pending. Otherwise the uploaded events stay
                    // queued and are re-sent by later runs.
                    if (latestStemp.VersionNumber > this.currentSelfStockStemp.VersionNumber)
                    {
                        lock (_behavors)
                        {
                            var remainingItems = _behavors.Where(item => item.State != SelfState.Uploaded).ToList();
                            _behavors.Clear();
                            _behavors.AddRange(remainingItems);
                            currentSelfStockStemp = latestStemp;
                            this.isNeedUpdate = true;
                        }
                    }
                    else
                    {
                        Logger.Info($"服务器上版本小于或等于比本地版本:服务器 {latestStemp.VersionNumber} 本地 {currentSelfStockStemp.VersionNumber}");
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("UploadSelfStockToCloudAsync Error, ErrorInfo:" + e.Message + Environment.NewLine + e.StackTrace);
                }
                finally
                {
                    _timer.Start();
                    // The cache is rewritten only if this run raised the version above the one
                    // captured at its start; for example, starting at 5 and ending at 7 saves the
                    // new source text.
                    if (currentSelfStockStemp != null && currentSelfStockStemp.VersionNumber > beforeUpdateVersion)
                    {
                        SaveToFile(this.currentSelfStockStemp.SourceString);
                    }
                }
            });
            try
            {
                await CurrentTask;
            }
            finally
            {
                // Released in finally so a faulted run cannot leave the semaphore held.
                _uploadLock.Release();
            }
        }

        public void Add(Security security, bool addToBegin = true)
        {
            this.AddRange(new List<Security> { security }, addToBegin);
        }

        public void AddRange(IEnumerable<Security> securities, bool addToBegin = true)
        {
            // When the list is already at the account limit, the whole batch is dropped without an
            // event.
            if (CurrentSecuities.Count >= _authInfo.SelfStockMaxCount)
            {
                return;
            }
            SelfStockEventInfo info = new SelfStockEventInfo()
            {
                Pos = addToBegin ? 0 : -1,
                Behave = SelfBehaveType.Add
            };
            info.Securities.AddRange(securities);
            this.AddBehavor(info);
            this.RaiseSelfStockChangedEvent(new SelfStockChangedEventArgs()
            {
                Added = securities,
                Removed = new List<Security>()
            });
        }

        public void Remove(Security security)
        {
            this.RemoveRange(new List<Security> { security });
        }

        public void RemoveRange(IEnumerable<Security> list)
        {
            SelfStockEventInfo info = new SelfStockEventInfo()
            {
                Behave = SelfBehaveType.Delete
            };
            info.Securities.AddRange(list);
            AddBehavor(info);
            this.RaiseSelfStockChangedEvent(new SelfStockChangedEventArgs
            {
                Added = new List<Security>(),
                Removed = list
            });
        }

        public bool Contains(Security security)
        {
            return this.CurrentSecuities.Contains(security);
        }

        private int GetSecurityIndex(Security code)
        {
            return this.CurrentSecuities.IndexOf(code);
        }

        /// <summary>
        /// The anchor's index is reduced by the number of moved items currently ahead of it,
        /// because those items leave the list first. For [A,B,C,D], moving A and B before D gives 3
        /// - 2 = 1, so [C,D] becomes [C,A,B,D]. An item not in the list has index -1 and is counted
        /// too.
        /// </summary>
        public void MoveSecuritiesBefore(Security newPositionSecurity, IEnumerable<Security> toBeMovedSecurities)
        {
            int newPos = GetSecurityIndex(newPositionSecurity);
            int removeCount = toBeMovedSecurities.Count(se => GetSecurityIndex(se) < newPos);
            newPos -= removeCount;
            var info = new SelfStockEventInfo()
            {
                Behave = SelfBehaveType.Move,
                Pos = newPos
            };
            info.Securities.AddRange(toBeMovedSecurities);
            AddBehavor(info);
            this.RaiseSelfStockChangedEvent(new SelfStockChangedEventArgs()
            {
                Added = new List<Security>(),
                Removed = new List<Security>()
            });
        }

        public void MoveSecuritiesAfter(Security newPositionSecurity, IEnumerable<Security> toBeMovedSecurities)
        {
            // Pos is the slot right after the anchor's current index; an anchor that is absent
            // (-1) gives 0.
            SelfStockEventInfo info = new SelfStockEventInfo
            {
                Behave = SelfBehaveType.Move,
                Pos = GetSecurityIndex(newPositionSecurity) + 1
            };
            info.Securities.AddRange(toBeMovedSecurities);
            AddBehavor(info);
            this.RaiseSelfStockChangedEvent(new SelfStockChangedEventArgs()
            {
                Added = new List<Security>(),
                Removed = new List<Security>()
            });

        }

        public void MoveSecuritiesToEnd(IEnumerable<Security> toBeMovedSecurities)
        {
            SelfStockEventInfo info = new SelfStockEventInfo()
            {
                Behave = SelfBehaveType.Move,
                Pos = -1
            };
            info.Securities.AddRange(toBeMovedSecurities);
            AddBehavor(info);
            // The end and begin moves report the moved securities as Added, while the other moves
            // report two empty lists.
            this.RaiseSelfStockChangedEvent(new SelfStockChangedEventArgs()
            {
                Added = toBeMovedSecurities,
                Removed = new List<Security>()
            });

        }

        public void MoveSecuritiesToBegin(IEnumerable<Security> toBeMovedSecurities)
        {
            SelfStockEventInfo info = new SelfStockEventInfo()
            {
                Behave = SelfBehaveType.Move,
                Pos = 0
            };
            info.Securities.AddRange(toBeMovedSecurities);
            AddBehavor(info);
            this.RaiseSelfStockChangedEvent(new SelfStockChangedEventArgs()
            {
                Added = toBeMovedSecurities,
                Removed = new List<Security>()
            });
        }

        /// <summary>
        /// A lazily created one-shot timer that batches bursts of edits into one upload run.
        /// </summary>
        Timer _updateTimer = null;
        private void AddBehavor(SelfStockEventInfo havor)
        {
            lock (_behavors)
            {
                _behavors.Add(havor);
                this.isNeedUpdate = true;
                if (_updateTimer == null)
                {
                    // A period of 0 means the timer fires once. Each new edit reschedules it to 1
                    // second if an upload is running and to 100 ms otherwise, so edits inside that
                    // window collapse into one callback.
                    _updateTimer = new Timer(HandleUpdateTimer, null, 1000, 0);
                }
                if (CurrentTask != null && !CurrentTask.IsCompleted)
                {
                    _updateTimer.Change(1000, -1);
                }
                else
                {
                    _updateTimer.Change(100, -1);
                }
            }
        }


        /// <summary>
        /// Waits for any running upload, then starts a new one only if events are still queued,
        /// because the previous run may already have sent them.
        /// </summary>
        private async void HandleUpdateTimer(object obj)
        {
            if (CurrentTask != null)
            {
                await CurrentTask;
            }
            lock (_behavors)
            {
                if (_behavors.Count <= 0)
                {
                    return;
                }
            }
            await this.UploadSelfStockToCloudAsync();
        }

        /// <summary>
        /// A version notice no newer than the local stamp is ignored; a newer one triggers a full
        /// sync run.
        /// </summary>
        public async Task NotifyUpdate(int data_version)
        {
            if (currentSelfStockStemp != null && data_version <= currentSelfStockStemp.VersionNumber)
            {
                return;
            }
            if (CurrentTask != null)
            {
                await CurrentTask;
            }
            await UploadSelfStockToCloudAsync();
        }

        public event SelfStockChangedEventHandler SelfStockChanged;

        /// <summary>
        /// No event fires until a stamp exists, so edits made before the first load do not notify
        /// listeners.
        /// </summary>
        private void RaiseSelfStockChangedEvent(SelfStockChangedEventArgs args)
        {
            if (currentSelfStockStemp != null)
            {
                this.SelfStockChanged?.Invoke(this, args);
            }
        }

        private void SelfStockOperationLog(long ver, List<Security> codes, bool isDown)
        {
            var upDownStr = isDown ? "自选股下载" : "自选股上传";
            string codeString = string.Join(",", codes.Select(item => item.ToString()));
            Logger.Info($"{upDownStr}【{ver}】:{codeString}");
        }

        /// <summary>
        /// Writes the raw server text to users\&lt;name&gt;\SelfStockV3.txt under the app base
        /// directory, creating the folder if needed and overwriting any earlier file. Errors are
        /// only logged.
        /// </summary>
        private void SaveToFile(string SourceString)
        {
            try
            {
                var mUsername = this._authInfo.UserName;
                string Filepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    string.Format($"users\\{mUsername}\\SelfStockV3.txt"));
                string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    string.Format($"users\\{mUsername}"));
                if (!Directory.Exists(Folder))
                {
                    Directory.CreateDirectory(Folder);
                }
                using (
                    StreamWriter streamWriter =
                        new StreamWriter(
                            new FileStream(Filepath, FileMode.Create), Encoding.Default))
                {
                    streamWriter.Write(SourceString);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("SaveToFile Error, ErrorInfo:" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// With no cache file, this returns without setting loadFileTask. Otherwise the parse runs
        /// on a pool thread, and the task is exposed so concurrent QueryAsync calls await the same
        /// load; it is cleared afterwards.
        /// </summary>
        private async Task LoadFile()
        {
            var mUsername = this._authInfo.UserName;
            string Filepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                            string.Format($"users\\{mUsername}\\SelfStockV3.txt"));
            if (!File.Exists(Filepath))
            {
                return;
            }
            this.loadFileTask = Task.Run(async () =>
           {
               if (File.Exists(Filepath))
               {
                   try
                   {
                       var result = await File.ReadAllText(Filepath, Encoding.Default).ParseSecurities(0);
                       // A positive version is adopted at once and followed by a background sync.
                       // Otherwise the periodic timer is set to 30 seconds so a sync follows soon.
                       if (result.VersionNumber > 0)
                       {
                           this.currentSelfStockStemp = result;
                           this.isNeedUpdate = true;
                           AsyncDownload();
                       }
                       else
                       {
                           this._timer.Interval = 30 * 1000;
                           _timer.Start();
                       }
                   }
                   catch (Exception)
                   {
                       return false;
                   }
               }
               return true;
           });
            await this.loadFileTask;
            loadFileTask = null;
        }

        /// <summary>
        /// Fire-and-forget: after one sync run, the periodic timer is set to 1 minute and started.
        /// </summary>
        private void AsyncDownload()
        {
            Task.Factory.StartNew(async () =>
            {
                await UploadSelfStockToCloudAsync();
                _timer.Interval = 1 * 60 * 1000;
                _timer.Start();
            });
        }

        private async Task<List<Security>> DoQuery()
        {
            // A second caller awaits the first caller's fetch instead of querying again, and then
            // returns the shared stamp's securities.
            if (this.currentDoQueryTask != null)
            {
                await this.currentDoQueryTask;
                return this.currentDoQueryTask != null ? this.currentSelfStockStemp.Securities : new List<Security>();
            }

            this.currentDoQueryTask = Task.Run(async () =>
            {
                Logger.Info("请求自选股：DoQuery");
                this.isNeedUpdate = true;
                // Version 0 is passed because no local stamp exists on this path.
                this.currentSelfStockStemp = await _protocol.QuerySelfStockStampAsync(_authInfo.UserName, _authInfo.PassWord, 0);
                // With server data, the cache is saved and the timer started at its current
                // period; with none, it is started at 30 seconds so pending local edits are
                // uploaded soon.
                if (this.currentSelfStockStemp.VersionNumber > 0)
                {
                    try
                    {
                        SaveToFile(this.currentSelfStockStemp.SourceString);
                    }
                    catch (Exception e)
                    {
                        Logger.Info(e.Message);
                    }
                    _timer.Start();
                }
                else
                {
                    //服务器无数据，30s内上传
                    this._timer.Interval = 30 * 1000;
                    _timer.Start();
                }
                return true;
            });
            await this.currentDoQueryTask;
            return this.currentSelfStockStemp.Securities ?? new List<Security>();
        }

        /// <summary>
        /// Each periodic tick runs a full sync; _uploadLock makes overlapping ticks wait their
        /// turn.
        /// </summary>
        private async void UploadSelfStockEventHandler(object sender, System.Timers.ElapsedEventArgs e)
        {
            await UploadSelfStockToCloudAsync();
        }
    }
}
