/*
 * Turns raw quote field dictionaries into watch-assist records, checks them against the checked
 * rules of the current configuration, and caches them in a master list plus one list per display
 * filter. CreateWatchAssistItem validates the fields and looks up the security name
 * asynchronously. CacheWatchAssistData and Sort take the shared _lock, so the master list and the
 * list for the current filter change together. The DisplayFilter value in effect when an item is
 * cached decides which per-filter list receives it. GetCurrentDataList and GetCurrentDataCount
 * pick that list again by DisplayFilter, and ShowDataView pages a window of it into the bound
 * DisplayWatchAssistList.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Avalonia.Media;
using Privotec.Api.Quotes;
using Privotec.Api.Quotes.Cache;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Driver;
using Privotec.Sdk;
using DrabeTia.Glue;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Text.Json;
using DynamicData;
using Newtonsoft.Json;
using Avalonia.Media.Imaging;
using Avalonia.Controls;
using DrabeTia.Resources;
namespace DrabeTia.Page.ViewModels
{
    public partial class WatchAssistViewModel : ViewModelBase
    {
        /// <summary>
        /// 检查短线精灵数据项是否符合当前方案规则
        /// </summary>
        /// <param name="item">数据项</param>
        /// <returns>符合返回True，不符合返回FIase</returns>
        private bool CheckWatchAssistItemData(WatchAssistItemData item)
        {
            if (item == null)
            {
                return false;
            }
            // The Index filter accepts every non-null item. Any other filter is matched, by its
            // name, against the Identity of a configuration group.
            if (DisplayFilter.ToString() != "Index")
            {
                // Inside the matching group, only checked entries whose Id equals the item's
                // numeric ID as text can decide the result.
                foreach (var items in WatchAssistsConfig.Instance.WatchAssistItems)
                {
                    if (items.Identity == DisplayFilter.ToString())
                    {
                        foreach (var itm in items.ItemParent)
                        {
                            foreach (var i in itm.WatchAssistItems)
                            {
                                if (i.IsChecked)
                                {
                                    if (i.Id == item.ID.ToString())
                                    {
                                        // Thresholds are tested only when an entry has exactly two
                                        // control titles. Entries with another count fall through,
                                        // and if nothing decides, the item is accepted by the
                                        // final return.
                                        if (i.ControlsTitle.Count == 2)
                                        {
                                            // Securities for which IsKCBSecurity or IsCYBSecurity
                                            // is true use the second title's thresholds; all
                                            // others use the first title's.
                                            if (SecurityToBlock.Instance.IsKCBSecurity(item.Security) || SecurityToBlock.Instance.IsCYBSecurity(item.Security))
                                            {
                                                // The item passes if Number reaches the first
                                                // control value or Price reaches the second. When
                                                // Price is 10000 or more, the threshold is
                                                // multiplied by 10000 first. With a threshold of 50,
                                                // a Price of 600000 is compared with 500000 and
                                                // passes, while a Price of 60 is compared with 50
                                                // directly. The dynamic casts leave the comparison
                                                // to the runtime type of each control's Value.
                                                if (item.Number >= (dynamic)i.ControlsTitle[1].WatchAssistControls[0].Value || (item.Price >= 10000 ?
                                                    item.Price >= (dynamic)i.ControlsTitle[1].WatchAssistControls[1].Value * 10000
                                                    : item.Price >= (dynamic)i.ControlsTitle[1].WatchAssistControls[1].Value))
                                                {
                                                    return true;
                                                }
                                                // The first matching checked entry with two titles
                                                // settles the result, and later entries are not
                                                // consulted.
                                                return false;
                                            }
                                            else
                                            {
                                                if (item.Number >= (dynamic)i.ControlsTitle[0].WatchAssistControls[0].Value || (item.Price >= 10000 ?
                                                    item.Price >= (dynamic)i.ControlsTitle[0].WatchAssistControls[1].Value * 10000
                                                    : item.Price >= (dynamic)i.ControlsTitle[0].WatchAssistControls[1].Value))
                                                {
                                                    return true;
                                                }
                                                return false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            else
            {

                return true;
            }

            // Reached when no checked entry matched the ID, or when matching entries lacked two
            // titles, so such items are kept.
            return true;
        }

        /// <summary>
        /// Maps transaction_amount to Number, transaction_count to Gains and open_vol to Price.
        /// Returns null instead of a record when any required field is a placeholder, NaN, zero or
        /// unknown, or when the name lookup fails.
        /// </summary>
        private async Task<WatchAssistItemData> CreateWatchAssistItem(Dictionary<Field, object> data)
        {
            // NUL padding is stripped before the emptiness check, so a code made only of padding
            // counts as missing.
            string fullCode = data[QuoteFields.full_code].ValueAsString().Replace("\0", string.Empty);
            if (fullCode == "--" || fullCode.Length <= 0)
            {
                return null;
            }
            double floatNumber = data[QuoteFields.transaction_amount].ValueAsDouble();
            if (double.IsNaN(floatNumber))
            {
                return null;
            }
            double floatGains = data[QuoteFields.transaction_count].ValueAsDouble();
            double floatPrice = data[QuoteFields.open_vol].ValueAsDouble();
            string unusualTypeString = data[QuoteFields.unusual_type].ValueAsString();
            // The unusual type must parse to a non-zero number. It later serves as the ID that
            // CheckWatchAssistItemData and the display brushes key on.
            if(unusualTypeString == "--" || unusualTypeString.ValueAsInt32() == 0 || double.IsNaN(unusualTypeString.ValueAsDouble()))
            {
                return null;
            }
            int id = unusualTypeString.ValueAsInt32();
            // For IDs listed in _volumeIdList, Number is divided by 100; for example, 250000
            // becomes 2500.
            if (_volumeIdList.Contains(id))
            {
                floatNumber /= 100;
                if (double.IsNaN(floatNumber.ValueAsDouble()))
                {
                    return null;
                }
            }
            // The type name comes from _dictIdName. IDs without a non-empty name produce null, so
            // unnamed types never reach the cache.
            _dictIdName.TryGetValue(unusualTypeString.ValueAsInt32(), out string unusualName);
            if (string.IsNullOrEmpty(unusualName))
            {
                return null;
            }
            long timeStamp = data[QuoteFields.time_stamp].ValueAsInt64();
            var security = new Security(fullCode.Replace("\0", string.Empty));
            try
            {
                var name = string.Empty;
                // Asks the quote field cache for the name of this one code in its market. Because
                // of the await, the record is only available once the lookup completes.
                var result = await CurrentQuoteFieldCache.Instance.GetQuoteFieldAsync(DataCenter.Current, security.Market, QuoteFields.security_name, new List<Code> { security.Code });
                if (result.Count == 0)
                {
                    return null;
                }
                // The result is read by the Security key; a blank or placeholder name rejects the
                // item.
                name = result[security].ValueAsString();
                if (string.IsNullOrEmpty(name) || name == "--")
                {
                    return null;
                }
                var watchAssistData = new WatchAssistItemData
                {
                    Security = security,
                    TimeStamp = timeStamp,
                    Number = floatNumber,
                    Price = floatPrice,
                    Gains = floatGains,
                    Name = name,
                    UnusualName = unusualName,
                    FullCode = fullCode,
                    ID = id,
                };
                return watchAssistData;
            }
            catch (Exception e)
            {
                // A failed lookup is logged and the item dropped, so the caller gets null rather
                // than an exception.
                Logger.Error("短线精灵代码表缓存bug" + e.ToString(), true);
                return null;
            }
        }
        /// <summary>
        /// 将短线精灵数据缓存
        /// </summary>
        private void CacheWatchAssistData(WatchAssistItemData data)
        {
            if (data == null)
            {
                return;
            }
            // The master list receives every non-null item. The Contains check stops the same item
            // from being added twice, as judged by WatchAssistItemData equality.
            lock (_lock)
            {
                if (!_cacheWatchAssistList.Contains(data))
                {
                    _cacheWatchAssistList.Add(data);
                }
            }
            lock (_lock)
            {
                // The item also goes into the list for the current filter only. Filter values
                // without a case here add nothing to the per-filter lists.
                switch (DisplayFilter)
                {
                    case WatchAssistDisplayFilter.AllMarket:
                        if (!_cacheAllMarketList.Contains(data))
                        {
                            _cacheAllMarketList.Add(data);
                        }
                        break;
                    case WatchAssistDisplayFilter.SelfStock:
                        if (!_cacheSelfStockList.Contains(data))
                        {
                            _cacheSelfStockList.Add(data);
                        }
                        break;
                    case WatchAssistDisplayFilter.CurrentSecurity:
                        if (!_cacheCurrentSecurityList.Contains(data))
                        {
                            _cacheCurrentSecurityList.Add(data);
                        }
                        break;

                }
            }
        }

        private void Sort()
        {
            // Sorts the master list and the active per-filter list under the same lock that
            // CacheWatchAssistData uses, so sorting never overlaps an insert.
            lock (_lock)
            {
                _cacheWatchAssistList.Sort(SortCallback);
                switch (DisplayFilter)
                {
                    case WatchAssistDisplayFilter.AllMarket:
                        _cacheAllMarketList.Sort(SortCallback);
                        break;
                    case WatchAssistDisplayFilter.SelfStock:
                        _cacheSelfStockList.Sort(SortCallback);
                        break;
                    case WatchAssistDisplayFilter.CurrentSecurity:
                        _cacheCurrentSecurityList.Sort(SortCallback);
                        break;
                }
            }
        }

        /// <summary>
        /// Sorts the given list without taking _lock, so the caller must ensure nothing else writes
        /// to it meanwhile.
        /// </summary>
        private void Sort(List<WatchAssistItemData> watchAssistItemDataList)
        {
            watchAssistItemDataList.Sort(SortCallback);
        }
        /// <summary>
        /// Sorts ascending by TimeStamp, oldest first; for example, stamps 100 and 200 give -1, so
        /// 100 comes first. List.Sort is not stable, so items with equal stamps may swap places.
        /// </summary>
        private int SortCallback(WatchAssistItemData rep1, WatchAssistItemData rep2)
        {
            if (rep1.TimeStamp > rep2.TimeStamp)
            {
                return 1;
            }
            else if (rep1.TimeStamp == rep2.TimeStamp)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// 获取当前缓存数据数量
        /// </summary>
        /// <returns>当前缓存数据数量</returns>
        private int GetCurrentDataCount()
        {
            // Counts only the list for the active filter and returns 0 for filter values without a
            // case; it reads the count without taking _lock.
            switch (DisplayFilter)
            {
                case WatchAssistDisplayFilter.AllMarket:
                    return _cacheAllMarketList.Count;
                case WatchAssistDisplayFilter.SelfStock:
                    return _cacheSelfStockList.Count;
                case WatchAssistDisplayFilter.CurrentSecurity:
                    return _cacheCurrentSecurityList.Count;
            }
            return 0;
        }

        /// <summary>
        /// Returns the live cached list, not a copy, so callers share it with CacheWatchAssistData.
        /// Filter values without a case return null, so callers must check before passing the
        /// result to ShowDataView.
        /// </summary>
        private List<WatchAssistItemData> GetCurrentDataList()
        {
            switch (DisplayFilter)
            {
                case WatchAssistDisplayFilter.AllMarket:
                    return _cacheAllMarketList;
                case WatchAssistDisplayFilter.SelfStock:
                    return _cacheSelfStockList;
                case WatchAssistDisplayFilter.CurrentSecurity:
                    return _cacheCurrentSecurityList;
            }
            return null;
        }

        private void ShowDataView(int firstIndex, List<WatchAssistItemData> cacheData)
        {
            var showData = new ObservableCollection<WatchAssistDisplayItemData>();
            // Builds at most _displayCount rows starting at firstIndex and stops at the end of the
            // list. With firstIndex 10, _displayCount 20 and 25 cached items, rows 10 to 24 give
            // 15 rows.
            for (int i = 0; i < _displayCount; i++)
            {
                int p = i + firstIndex;
                if (p >= cacheData.Count)
                {
                    break;
                }
                var data = cacheData[p];
                // The timestamp is treated as microseconds and shown only as time of day.
                DateTime dateTime = PrivotecHelper.ConvertMicroSecondsStampToDateTime(data.TimeStamp);
                // The value colour depends on the unusual type ID, and that colour is passed in to
                // decide the security name colour.
                Brush foreground = GetBrush(data.ID);
                Brush securityNameForeground = GetSecurityNameBrush(data.Security, foreground);
                var displayData = new WatchAssistDisplayItemData
                {
                    TimeStamp = dateTime.ToString("HH:mm:ss"),
                    SecurityName = data.Name,
                    UnusualName = data.UnusualName,
                    VolumeVol = GetStringNumber(data.ID, data.Number, data.Price),
                    ValueForeground = foreground,
                    SecurityNameForeground = securityNameForeground,
                };
                showData.Add(displayData);
            }

            // When the row count is unchanged, existing row objects are updated field by field,
            // and only where values differ, so the bound rows keep their identity.
            if (DisplayWatchAssistList.Count == showData.Count)
            {
                for (var i = 0; i < DisplayWatchAssistList.Count; i++)
                {
                    var old = DisplayWatchAssistList[i];
                    var cur = showData[i];
                    if (old.TimeStamp != cur.TimeStamp)
                        old.TimeStamp = cur.TimeStamp;
                    if (old.SecurityName != cur.SecurityName)
                        old.SecurityName = cur.SecurityName;
                    if (old.UnusualName != cur.UnusualName)
                        old.UnusualName = cur.UnusualName;
                    if (old.VolumeVol != cur.VolumeVol)
                        old.VolumeVol = cur.VolumeVol;
                    if (old.ValueForeground != cur.ValueForeground)
                        old.ValueForeground = cur.ValueForeground;
                    if (old.SecurityNameForeground != cur.SecurityNameForeground)
                        old.SecurityNameForeground = cur.SecurityNameForeground;
                }
            }
            else
                DisplayWatchAssistList = showData;
        }
    }
}
