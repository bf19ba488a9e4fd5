/*
 * Turns raw quote-field dictionaries into alert records, filters them against the user's
 * thresholds, stores them in a master cache and in the cache of the current view, sorts the caches
 * by time and maps a page of them onto the bound display rows. CreateWatchAssistItem builds a
 * record, or returns null when any field is unusable. CheckWatchAssistItemData decides whether the
 * record is shown. CacheWatchAssistData and Sort both work on whichever list DisplayFilter selects
 * under _lock. ShowDataView then reads a window of that list, so DisplayFilter must not change
 * between caching and showing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Media;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Util.Inherit;

namespace DrabeTia.Page.ViewModels
{
    public partial class WatchAssistViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns false only for null, or when the checked config entry whose Id equals the
        /// alert's ID has exactly two control titles and neither threshold is met; any other case,
        /// including no matching entry, returns true.
        /// </summary>
        private bool CheckWatchAssistItemData(WatchAssistItemData item)
        {
            if (item == null)
            {
                return false;
            }

            // Only entries under the config group whose Identity equals the filter's name are
            // examined.
            if (DisplayFilter.ToString() != "Index") // 其它控件不需要判断Index页面
            {
                foreach (WatchAssistItems models in WatchAssistsConfig.Instance.WatchAssistItems)
                {
                    if (models.Identity != DisplayFilter.ToString())
                    {
                        continue;
                    }

                    foreach (WatchAssistItemParent parent in models.ItemParent)
                    {
                        foreach (WatchAssistItem watchAssistItem in parent.WatchAssistItems)
                        {
                            if (watchAssistItem.IsChecked && watchAssistItem.Id == item.ID.ToString())
                            {
                                // The first title holds the general thresholds and the second the
                                // ones for securities in the two special blocks; within a title,
                                // control 0 is the volume limit and control 1 the price limit.
                                if (watchAssistItem.ControlsTitle.Count == 2)
                                {
                                    if (SecurityToBlock.Instance.IsKCBSecurity(item.Security) ||
                                        SecurityToBlock.Instance.IsCYBSecurity(item.Security))
                                    {
                                        // Passing either limit is enough. Prices of 10000 or more
                                        // are compared against the limit times 10000: with a limit
                                        // of 5, a price of 60000 passes because 60000 >= 50000,
                                        // and a price of 8 passes because 8 >= 5.
                                        if (item.Number >=
                                            ((dynamic)watchAssistItem.ControlsTitle[1].WatchAssistControls[0].Value) ||
                                            (item.Price >= 10000
                                                ? item.Price >= ((dynamic)watchAssistItem.ControlsTitle[1].WatchAssistControls[1].Value) * 10000
                                                : item.Price >= ((dynamic)watchAssistItem.ControlsTitle[1].WatchAssistControls[1].Value)))
                                        {
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        if (item.Number >=
                                            ((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistControls[0].Value) ||
                                            (item.Price >= 10000
                                                ? item.Price >= ((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistControls[1].Value) * 10000
                                                : item.Price >= ((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistControls[1].Value)))
                                        {
                                            return true;
                                        }
                                    }
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null for any missing or invalid field, so callers must treat null as "drop this
        /// update".
        /// </summary>
        private async Task<WatchAssistItemData> CreateWatchAssistItem(Dictionary<Field, object> data)
        {
            // NUL padding is stripped before the "--" and empty checks, so a code made only of
            // NULs is rejected as empty.
            string fullCode = data[QuoteFields.full_code].ValueAsString().Replace("\0", string.Empty);
            if (fullCode == "--" || fullCode.Length <= 0)
            {
                return null;
            }

            double floatNumber = data[QuoteFields.transaction_amount].ValueAsDouble(); // 手数
            if (double.IsNaN(floatNumber))
            {
                return null;
            }

            double floatGains = data[QuoteFields.transaction_count].ValueAsDouble(), // 成交
                floatPrice = data[QuoteFields.open_vol].ValueAsDouble(); // 价格
            string unusualId = data[QuoteFields.unusual_type].ValueAsString(); // ID识别
            // The type must parse to a non-zero integer; zero and "--" both mean no alert type.
            if (unusualId == "--" || unusualId.ValueAsInt32() == 0 || double.IsNaN(unusualId.ValueAsDouble()))
            {
                return null;
            }

            int id = unusualId.ValueAsInt32();

            // For types listed in _volumeIdList the amount is divided by 100, for example 25000
            // becomes 250.
            if (_volumeIdList.Contains(id))
            {
                floatNumber /= 100;
                if (double.IsNaN(floatNumber.ValueAsDouble()))
                {
                    return null;
                }
            }

            // A type missing from _dictIdName leaves unusualName null, and the record is dropped.
            _dictIdName.TryGetValue(unusualId.ValueAsInt32(), out string unusualName);
            if (string.IsNullOrEmpty(unusualName))
            {
                return null;
            }

            var timeStamp = data[QuoteFields.time_stamp].ValueAsInt64();

            var security = new Security(fullCode.Replace("\0", string.Empty));

            try
            {
                string securityName = string.Empty;
                // The security name is fetched asynchronously from the quote field cache for this
                // one code; an empty reply or a "--" name drops the record.
                var responseName = await CurrentQuoteFieldCache.Instance.GetQuoteFieldAsync(DataCenter.Current,
                    security.Market, QuoteFields.security_name, new List<Code> {security.Code});
                if (responseName.Count == 0)
                {
                    return null;
                }

                securityName = responseName[security].ValueAsString();
                if (string.IsNullOrEmpty(securityName) || securityName == "--")
                {
                    return null;
                }

                return new WatchAssistItemData
                {
                    Security = security,
                    TimeStamp = timeStamp,
                    Number = floatNumber,
                    Price = floatPrice,
                    Gains = floatGains,
                    Name = securityName,
                    UnusualName = unusualName,
                    FullCode = fullCode,
                    ID = id
                };
            }
            catch (Exception ex)
            {
                // A failure during the name lookup is logged and the update is dropped rather than
                // thrown to the caller.
                Logger.Error("短线精灵代码表缓存bug" + ex.ToString(), true);
                return null;
            }
        }

        /// <summary>
        /// Null input is ignored. Duplicates, as judged by Contains, are never added twice.
        /// </summary>
        private void CacheWatchAssistData(WatchAssistItemData data)
        {
            if (data == null)
            {
                return;
            }

            // Every record goes into the master list, whatever the current view.
            lock (_lock)
            {
                if (!_cacheWatchAssistList.Contains(data))
                {
                    _cacheWatchAssistList.Add(data);
                }
            }

            // Only the list of the active view receives the record; the other view lists are left
            // unchanged.
            lock (_lock)
            {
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
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sorts the master list and the active view list under the same lock used for adding, so
        /// records are not added while a sort is running.
        /// </summary>
        private void Sort()
        {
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
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sorts the list it is given without taking _lock, so the caller is responsible for
        /// locking.
        /// </summary>
        private void Sort(List<WatchAssistItemData> watchAssistItemDataList)
        {
            watchAssistItemDataList.Sort(SortCallback);
        }

        /// <summary>
        /// Orders records by ascending TimeStamp, oldest first: 100 against 200 gives -1. List.Sort
        /// is not stable, so records with equal timestamps may change order.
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
        /// Returns 0 for a filter without a cache list, matching the null from GetCurrentDataList.
        /// </summary>
        private int GetCurrentDataCount()
        {
            switch (DisplayFilter)
            {
                case WatchAssistDisplayFilter.AllMarket:
                    return _cacheAllMarketList.Count;
                case WatchAssistDisplayFilter.SelfStock:
                    return _cacheSelfStockList.Count;
                case WatchAssistDisplayFilter.CurrentSecurity:
                    return _cacheCurrentSecurityList.Count;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the cache list itself rather than a copy, so changes made through it reach the
        /// cache.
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
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds at most _displayCount rows starting at firstIndex. With firstIndex 10,
        /// _displayCount 20 and 25 cached records, indices 10 to 24 are used and 15 rows are built.
        /// </summary>
        private void ShowDataView(int firstIndex, List<WatchAssistItemData> cacheData)
        {
            var tempList = new PrivotecObservableCollection<WatchAssistDisplayItemData>();
            for (int i = 0; i < _displayCount; ++i)
            {
                int index = i + firstIndex;
                if (index >= cacheData.Count)
                {
                    break;
                }

                var data = cacheData[index];

                // The stamp is converted from microseconds and shown as HH:mm:ss only, so the date
                // is not displayed.
                DateTime time = PrivotecHelper.ConvertMicroSecondsStampToDateTime(data.TimeStamp);
                Brush valueForeground = GetBrush(data.ID);
                // The name colour is derived from the security and from the brush chosen by alert
                // type.
                Brush securityNameFroeground = GetSecurityNameBrush(data.Security, valueForeground);
                var item = new WatchAssistDisplayItemData
                {
                    TimeStamp = time.ToString("HH:mm:ss"),
                    SecurityName = data.Name,
                    UnusualName = data.UnusualName,
                    VolumeVol = GetStringNumber(data.ID, data.Number, data.Price),
                    ValueForeground = valueForeground,
                    SecurityNameForeground = securityNameFroeground
                };

                tempList.Add(item);
            }

            // When the row count is unchanged, the existing row objects are updated field by field
            // and only differing values are assigned, so the bound collection stays the same
            // instance.
            if (DisplayWatchAssistList.Count == tempList.Count)
            {
                for (int i = 0; i < DisplayWatchAssistList.Count; ++i)
                {
                    var oldData = DisplayWatchAssistList[i];
                    var newData = tempList[i];
                    if (oldData.TimeStamp != newData.TimeStamp)
                    {
                        oldData.TimeStamp = newData.TimeStamp;
                    }

                    if (oldData.SecurityName != newData.SecurityName)
                    {
                        oldData.SecurityName = newData.SecurityName;
                    }

                    if (oldData.UnusualName != newData.UnusualName)
                    {
                        oldData.UnusualName = newData.UnusualName;
                    }

                    if (oldData.VolumeVol != newData.VolumeVol)
                    {
                        oldData.VolumeVol = newData.VolumeVol;
                    }

                    if (oldData.ValueForeground != newData.ValueForeground)
                    {
                        oldData.ValueForeground = newData.ValueForeground;
                    }

                    if (oldData.SecurityNameForeground != newData.SecurityNameForeground)
                    {
                        oldData.SecurityNameForeground = newData.SecurityNameForeground;
                    }
                }
            }
            else
            {
                // A different row count replaces the whole collection with the newly built list.
                DisplayWatchAssistList = tempList;
            }
        }
    }
}
