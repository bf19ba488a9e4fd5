/*
 * Filters a batch of pushed alert items against the saved watch configuration, returning only the
 * items that satisfy at least one enabled rule. Rules come from `WatchAssistsConfig.Instance`: the
 * group whose `Identity` matches the current `DisplayFilter`, then its parents, then their
 * `WatchAssistItem` entries. Each item is checked in turn against every entry, and the first
 * branch whose condition fits decides how `Number`, `Gains` or `Price` is compared. The rise-speed
 * and fall-speed ID sets take priority over plain ID matching. The whole pass runs under `_lock`,
 * so it is serialized with any other code that takes that lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;
using DynamicData;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia;
using DrabeTia.Util;
using DrabeTia.Widgets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ReactiveUI;

namespace DrabeTia.Page.ViewModels;

public partial class WatchAssistViewModel : ViewModelBase
{
    private List<WatchAssistItemData> FilterPushedDataByConfig(List<WatchAssistItemData> orginalList)
    {
        // Holding `_lock` for the whole scan keeps the config walk and the list build in one
        // critical section, and the result is returned from inside it.
        lock (_lock)
        {
            // A fresh list is built on every call, so the caller's `orginalList` is never
            // modified. An empty input gives an empty result.
            List<WatchAssistItemData> dataList = new List<WatchAssistItemData>();
            // Items are visited in input order, and additions are appended, so kept items keep
            // their relative order.
            foreach (var item in orginalList)
            {
                foreach (var i in WatchAssistsConfig.Instance.WatchAssistItems)
                {
                    // Only the group whose `Identity` equals `DisplayFilter`'s string form is
                    // used. If no group matches, nothing is added for any item.
                    if(i.Identity == DisplayFilter.ToString())
                    {
                        foreach (var c in i.ItemParent)
                        {
                            foreach (WatchAssistItem v in c.WatchAssistItems)
                            {
                                // `isSpecialCondition` is the guard for every later access to
                                // `WatchAssistSpecialControls[0]`. Where it is false, those bounds
                                // are not read.
                                bool isSpecialCondition = v.ControlsTitle.Count > 0 && v.ControlsTitle[0].WatchAssistSpecialControls.Count > 0;

                                //涨速为10.5，拉升越来越大时才添加；
                                if (v.IsChecked && _riseQuicklyId.Contains(item.ID.ToString()) && v.Id == "1074269404")
                                {
                                    // An `EndValue` of exactly 10.5 turns the range into a lower
                                    // bound only. With Start 3 and End 10.5, Number 12 is kept.
                                    // With End 8, the next branch drops it because 12 is not below
                                    // 8.
                                    if(isSpecialCondition == true && ((dynamic)v.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue) == 10.5)
                                    {
                                        if(((dynamic)v.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue) <= item.Number)
                                        {
                                            dataList.Add(item);
                                        }
                                    }
                                    else
                                    {
                                        // Without special controls this branch adds nothing, even
                                        // if the entry is checked. The range is [Start, End), so
                                        // End itself is excluded.
                                        if(isSpecialCondition == true && ((dynamic)v.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue) <= item.Number && item.Number < ((dynamic)v.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue))
                                        {
                                            dataList.Add(item);
                                        }
                                    }
                            
                                }//下跌一样的道理；
                                else if (v.IsChecked && _fallQuicklyId.Contains(item.ID.ToString()) && v.Id == "1074269405")
                                {
                                    // The fall branch mirrors the rise branch with negated
                                    // thresholds. With Start 3 and End 10.5, an item needs Number
                                    // ≤ -3, with no further limit.
                                    if (isSpecialCondition == true && ((dynamic)v.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue) == 10.5)
                                    {
                                        if (-((dynamic)v.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue) >= item.Number)
                                        {
                                            dataList.Add(item);
                                        }
                                    }
                                    else
                                    {
                                        // With Start 3 and End 8, Number must lie in [-8, -3].
                                        // Both ends are inclusive here.
                                        if(isSpecialCondition == true && -((dynamic)v.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue) >= item.Number && item.Number >= -((dynamic)v.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue))
                                        {
                                            dataList.Add(item);
                                        }
                                    }
                                }
                                //isSpecialCondition判断目的：防手，封板价比率
                                else if (v.IsChecked && v.Id == item.ID.ToString())
                                {
                                    //如果没有设置，ID匹配就添加该项；
                                    if(v.ControlsTitle.Count == 0)
                                    {
                                        // An enabled entry with no control titles accepts every
                                        // item whose ID equals the entry's `Id`.
                                        dataList.Add(item);
                                    }
                                    else if (isSpecialCondition == true && v.ControlsTitle[0].WatchAssistControls.Count == 1)//设置共有一个前端控件；
                                    {             
                                        //封板价比率；
                                        if(item.ID.ToString() == "1074269433" || item.ID.ToString() == "1074269434")
                                        {
                                            // The single control value is scaled by 100000000
                                            // before comparing. For example, Value 1.5 requires
                                            // Number ≥ 150000000.
                                            if (item.Number >= ((dynamic)v.ControlsTitle[0].WatchAssistControls[0].Value) * 100000000)
                                            {
                                                dataList.Add(item); 
                                            }
                                        }//防手；
                                        else if(item.ID.ToString() == "1074269395")
                                        {
                                            // Two tests must both hold: Number ≥ Value, and Gains
                                            // within the inclusive special range. For example,
                                            // with Value 5 and range [2, 7], Number 6 and Gains 3
                                            // pass, while Gains 8 fails.
                                            if(item.Number >= ((dynamic)v.ControlsTitle[0].WatchAssistControls[0].Value) && ((dynamic)v.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue) <= item.Gains && item.Gains <= ((dynamic)v.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue))
                                            {
                                                dataList.Add(item);
                                            }
                                        }
                                        else
                                        {
                                            // Other IDs with special controls and one control need
                                            // only Number ≥ Value, unscaled.
                                            if (item.Number >= ((dynamic)v.ControlsTitle[0].WatchAssistControls[0].Value))
                                            {
                                                dataList.Add(item);
                                            }
                                        }
                                    }
                                    else if (v.ControlsTitle.Count > 0 && v.ControlsTitle[0].WatchAssistControls.Count == 1) //设置共有1个前端控件；
                                    {
                                        //1074269410 //突然冲高，截取幅度在10%--14%-15%----0为设置框默认值，前端0则不显示；
                                        //1074269411 //翘尾阳线，设置，4，5，6，10；
                                        //4132267 //早盘冲高回落幅度，只截取了正数大于指定值；
                                        if (item.ID.ToString() == "4132267" || item.ID.ToString() == "4132268")
                                        {
                                            // The comparison is strict, so Number equal to Value
                                            // is dropped.
                                            if (item.Number > ((dynamic)v.ControlsTitle[0].WatchAssistControls[0].Value))
                                            {
                                                dataList.Add(item);
                                            }
                                        }
                                        //截取7，8，10，20日线突破；
                                        else if(item.ID.ToString() == "4132269" || item.ID.ToString() == "4132270" || item.ID.ToString() == "4132271" || item.ID.ToString() == "4132272")
                                        {
                                            // These IDs test `Gains` rather than `Number` against
                                            // the control value, also strictly.
                                            if (item.Gains > ((dynamic)v.ControlsTitle[0].WatchAssistControls[0].Value))
                                            {
                                                dataList.Add(item);
                                            }
                                        }
                                        else if (item.ID.ToString() == "1074269410" || item.ID.ToString() == "1074269411")
                                        {
                                            // The value is scaled by 10000. Value 5 requires
                                            // Number > 50000. These IDs reach this branch only
                                            // when `isSpecialCondition` is false.
                                            if(item.Number > ((dynamic)v.ControlsTitle[0].WatchAssistControls[0].Value) * 10000)
                                            {
                                                dataList.Add(item);
                                            }
                                        }
                                        else
                                        {
                                            // Any other ID with one plain control passes without a
                                            // threshold test.
                                            dataList.Add(item);
                                        }
                                    }
                                    else if (v.ControlsTitle.Count > 0 && v.ControlsTitle[0].WatchAssistControls.Count == 2)//设置共有2个前端控件，比如价格，或者价格成交额等；
                                    {
                                        // `d1` and `d2` default to the first title group's two
                                        // controls. They may be replaced just below, depending on
                                        // the item's security.
                                        var d1 = ((dynamic)v.ControlsTitle[0].WatchAssistControls[0].Value);
                                        var d2 = ((dynamic)v.ControlsTitle[0].WatchAssistControls[1].Value);

                                        // When `IsKCBSecurity` or `IsCYBSecurity` is true, the
                                        // second title group's values are used if it exists. IDs
                                        // 1074269398 and 1074269399 always keep the first group.
                                        if (SecurityToBlock.Instance.IsKCBSecurity(item.Security) || SecurityToBlock.Instance.IsCYBSecurity(item.Security))
                                        {
                                            //屏蔽科创版和创业板，所以这里的设置更改成科创版和创业板的设置；
                                            if (v.ControlsTitle.Count > 1 && item.ID.ToString() != "1074269398" && item.ID.ToString() != "1074269399")
                                            {
                                                d1 = v.ControlsTitle[1].WatchAssistControls[0].Value;
                                                d2 = v.ControlsTitle[1].WatchAssistControls[1].Value;
                                            }
                                        }

                                        // Both tests are required: Number ≥ d1 and Gains ≥ d2.
                                        if (item.ID.ToString() == "1074269393")
                                        {
                                            if (item.Number >= d1 && item.Gains >= d2)
                                            {
                                                dataList.Add(item);
                                            }
                                        }//大于3%，小于6%；
                                        else if (item.ID.ToString() == "1074269394")
                                        {
                                            // Gains is compared with the negated second value.
                                            // With d2 3, Gains must be ≤ -3, along with Number ≥
                                            // d1.
                                            if (item.Number >= d1 && item.Gains <= -d2)
                                            {
                                                dataList.Add(item);
                                            }
                                        }
                                        else if(item.ID.ToString() == "133999")
                                        {
                                            // Either test is enough. Number is divided by 100.0,
                                            // so Number 550 gives 5.5, which meets d1 5. Price is
                                            // compared with d2 × 10000.
                                            if(item.Number/100.0 >= d1 || item.Price >= d2 * 10000)
                                            {
                                                dataList.Add(item);
                                            }
                                        }//250天涨幅，换手等，只截取连板单和2连板单的高位标的；
                                        else if(item.ID.ToString() == "1074269410" || item.ID.ToString() == "1074269411" || item.ID.ToString() == "1074269412" || item.ID.ToString() == "1074269422")
                                        {
                                            // The scaling is swapped relative to ID 133999. Price
                                            // is divided by 100.0 for d1, and Number must reach d2
                                            // × 10000. Either test is enough.
                                            if(item.Price/100.0 >= d1 || item.Number >= d2 * 10000)
                                            {
                                                dataList.Add(item);
                                            }
                                        }
                                        else
                                        {
                                            //前端有2个输入框；
                                            if(item.Number >= d1 || item.Price >= d2 * 10000)
                                            {
                                                // Default two-control rule: an item is kept if
                                                // Number ≥ d1 or Price ≥ d2 × 10000. With d1 100 and
                                                // d2 2, Price 20000 alone is enough.
                                                dataList.Add(item);
                                            }
                                        }
                                    }
                                }
                            }
                            
                        }
                    }
                }
                
            }
            // The returned list holds the kept items in their input order. It is empty when no
            // enabled rule matched.
            return dataList;
        }
    }
}
