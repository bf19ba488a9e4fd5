/*
 * Filters a list of pushed watch-assist items down to those that pass the checked rules in the
 * shared WatchAssistsConfig for the current DisplayFilter. Each item is tested against every rule
 * entry of the matching config groups. The entry's Id and the item's ID pick the rule, and the
 * thresholds come from the entry's first ControlsTitle, or for some securities its second. Rise
 * and fall items are recognized through the _riseQuicklyId and _fallQuicklyId sets, while other
 * items must match an entry whose Id equals their own ID. The pass runs under _lock and builds a
 * new list, leaving the input unchanged.
 */
using DrabeTia.Glue;
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using DrabeTia.UI.Avalonia;
using Avalonia.Threading;
using System.Net.Sockets;
using Avalonia.Media;
using CefNet;
using Avalonia.Interactivity;
using Privotec.Sdk;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Controls.Presenters;
using Avalonia.Layout;

namespace DrabeTia.Page.ViewModels
{
    public partial class WatchAssistViewModel : ViewModelBase
    {
        /// <summary>
        /// An empty input, or no config group whose Identity matches DisplayFilter.ToString(),
        /// yields an empty list. An item is added once for each entry it satisfies, so it can
        /// appear more than once.
        /// </summary>
        List<WatchAssistItemData> FilterPushedDataByConfig(List<WatchAssistItemData> orginalList)
        {
            // The whole pass holds _lock, so it is serialized against any other section that locks
            // the same object while reading the config and the rise and fall id sets.
            lock (_lock)
            {
                List<WatchAssistItemData> filterList = new List<WatchAssistItemData>();

                // The item loop is outermost, so the result keeps the input order, with any
                // repeats of one item next to each other.
                foreach (WatchAssistItemData o in orginalList)
                {           
                    foreach (var v in WatchAssistsConfig.Instance.WatchAssistItems)
                    {
                        // Only groups whose Identity text equals DisplayFilter.ToString() take
                        // part; groups with any other Identity are skipped entirely.
                        if (v.Identity == DisplayFilter.ToString())
                        {
                            foreach (var con in v.ItemParent)
                            {
                                // Each entry is judged on its own; every continue below ends the
                                // current entry and moves to the next one, not to the next item.
                                foreach (var specialConfig in con.WatchAssistItems)
                                {                                
                                    // True when the first title has at least one range control. It
                                    // guards every [0] index into WatchAssistSpecialControls
                                    // below; without it those lookups would throw on titles that
                                    // have no range controls.
                                    bool isLimitinUp = specialConfig.ControlsTitle.Count > 0 && specialConfig.ControlsTitle[0].WatchAssistSpecialControls.Count > 0;

                                    //else0 watchassist上涨
                                    if (specialConfig.IsChecked && _riseQuicklyId.Contains(o.ID.ToString()) 
                                        && specialConfig.Id == "1074269404")
                                    {
                                        #region else0 watchassist上涨
                                        // An EndValue of exactly 10.5 leaves the range open at the
                                        // top, so only the lower bound applies; with StartValue 3,
                                        // a Number of 12 is kept.
                                        if (isLimitinUp && specialConfig.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue == 10.5)
                                        {
                                            if (specialConfig.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue <= o.Number)
                                            {
                                                filterList.Add(o);
                                            }
                                            // Skipping the rest of the entry keeps a rising item
                                            // from also being tried against the per-ID rules for
                                            // this same entry.
                                            continue;
                                        }
                                        // Otherwise the range is half-open, [StartValue,
                                        // EndValue): with 3 and 7, Numbers 3 and 6.9 are kept but
                                        // 7 is not. Without a range control the item is dropped
                                        // for this entry.
                                        if (isLimitinUp && specialConfig.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue <= o.Number && o.Number < specialConfig.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue)
                                        {
                                            filterList.Add(o);
                                        }
                                        continue;
                                        #endregion
                                    }
                                    //else1 watchassist下跌
                                    if (specialConfig.IsChecked && _fallQuicklyId.Contains(o.ID.ToString()) 
                                        && specialConfig.Id == "1074269405")
                                    {                                      
                                        #region else1 watchassist下跌
                                        // The fall rule mirrors the rise rule with negated bounds.
                                        // With EndValue 10.5, only the upper bound -StartValue
                                        // applies, so StartValue 3 keeps Numbers -3 and -8 but
                                        // drops -2.
                                        if (isLimitinUp && specialConfig.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue == 10.5)
                                        {
                                            if (-specialConfig.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue >= o.Number)
                                            {
                                                filterList.Add(o);
                                            }
                                            continue;
                                        }
                                        // Here the range is closed, [-EndValue, -StartValue]: with
                                        // 3 and 5, Numbers -3, -4 and -5 are kept, while -2 and
                                        // -5.5 are dropped.
                                        if (isLimitinUp && -specialConfig.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue >= o.Number && o.Number >= -specialConfig.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue)
                                        {
                                            filterList.Add(o);
                                        }
                                        continue;
                                        #endregion                                      
                                    }
                                    //else2 单独设置的选项
                                    if (specialConfig.IsChecked && specialConfig.Id == o.ID.ToString())
                                    {
                                        // An entry with no titles carries no thresholds, so a
                                        // checked entry with a matching ID is enough.
                                        if (specialConfig.ControlsTitle.Count == 0)
                                        {
                                            filterList.Add(o);
                                            continue;
                                        }
                                        // This branch needs a range control and exactly one value
                                        // control. An entry with one value control but no range
                                        // control goes to the next else-if, so the same control
                                        // count leads to different rules.
                                        if (isLimitinUp && specialConfig.ControlsTitle[0].WatchAssistControls.Count == 1)
                                        {
                                            //else2.1 watchassist急速上涨
                                            if (o.ID.ToString() == "1074269433" || o.ID.ToString() == "1074269434")
                                            {
                                                #region else2.1 watchassist急速上涨
                                                // The value is scaled by 100000000: a Value of 2
                                                // requires a Number of at least 200000000.
                                                if (o.Number >= (specialConfig.ControlsTitle[0].WatchAssistControls[0].Value * 100000000))
                                                {
                                                    filterList.Add(o);
                                                }
                                                continue;
                                                #endregion
                                            }
                                            //else2.2 watchassist急速下跌
                                            if (o.ID.ToString() == "1074269395")
                                            {           
                                                #region else2.2 watchassist急速下跌
                                                // This needs Number of at least Value and Gains
                                                // inside the closed range [StartValue, EndValue].
                                                // With Value 5 and range 1 to 3, Number 6 with Gains
                                                // 2 is kept, but Gains 3.5 is dropped.
                                                if (o.Number >= specialConfig.ControlsTitle[0].WatchAssistControls[0].Value && (o.Gains >= specialConfig.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue) && (o.Gains <= specialConfig.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue))
                                                {                                                                                   
                                                    filterList.Add(o);
                                                }
                                                #endregion
                                            }
                                            else
                                            {
                                                //else2.3 watchassist换手率
                                                if (o.Number >= specialConfig.ControlsTitle[0].WatchAssistControls[0].Value)
                                                {
                                                    // Any other ID in this branch gets only a lower
                                                    // bound on Number.
                                                    filterList.Add(o);
                                                }
                                            }
                                        }
                                        else if (specialConfig.ControlsTitle.Count > 0 && specialConfig.ControlsTitle[0].WatchAssistControls.Count == 1)
                                        {
                                            // Being dynamic, the comparisons below are resolved at
                                            // runtime against whatever numeric types Value, Number
                                            // and Gains have.
                                            dynamic fVal = specialConfig.ControlsTitle[0].WatchAssistControls[0].Value;
                                            
                                            //else2.4 watchassist量比
                                            if (o.ID.ToString() == "4132267" || o.ID.ToString() == "4132268")
                                            {
                                                #region          else2.4 watchassist量比
                                                // The comparison is strict, so a Number equal to the
                                                // threshold is dropped.
                                                if (o.Number > fVal)
                                                {
                                                    filterList.Add(o);
                                                    continue;
                                                }
                                                #endregion
                                            }
                                            //else2.5 watchassist资金
                                            else if (o.ID.ToString() == "4132269" || o.ID.ToString() == "4132270" || o.ID.ToString() == "4132271" || o.ID.ToString() == "4132272")
                                            {
                                                #region          else2.5 watchassist资金
                                                // These IDs are tested on Gains rather than Number.
                                                if (o.Gains > fVal)
                                                {
                                                    filterList.Add(o);
                                                    continue;
                                                }
                                                #endregion
                                            }
                                            //else2.6 watchassist均价
                                            else if (o.ID.ToString() == "1074269410" || o.ID.ToString() == "1074269411")
                                            {
                                                #region          else2.6 watchassist均价
                                                // The threshold is scaled by 10000: an fVal of 1.5
                                                // needs a Number above 15000. These two IDs also
                                                // appear in the two-control branch, and the number
                                                // of value controls decides which rule applies.
                                                if (o.Number > fVal * 10000)
                                                {
                                                    filterList.Add(o);
                                                    continue;
                                                }
                                                #endregion
                                            }
                                            else
                                            {
                                                // Other IDs with one value control and no range
                                                // control pass without any threshold.
                                                filterList.Add(o);
                                            }
                                        }  
                                        else if (specialConfig.ControlsTitle.Count > 0 && specialConfig.ControlsTitle[0].WatchAssistControls.Count == 2)
                                        {
                                            // This branch is reached only with exactly two value
                                            // controls. When the first title has zero, or more
                                            // than two, the item is not added for this entry. By
                                            // default both thresholds come from the first title.
                                            dynamic val = specialConfig.ControlsTitle[0].WatchAssistControls[0].Value;
                                            dynamic val2 = specialConfig.ControlsTitle[0].WatchAssistControls[1].Value;

                                            // For securities that SecurityToBlock reports as KCB
                                            // or CYB, the thresholds switch to the second title
                                            // when one exists. IDs 1074269398 and 1074269399
                                            // always keep the first title's values.
                                            if (SecurityToBlock.Instance.IsKCBSecurity(o.Security) || SecurityToBlock.Instance.IsCYBSecurity(o.Security))
                                            {
                                                if (specialConfig.ControlsTitle.Count > 1)
                                                {
                                                    if (o.ID.ToString() !="1074269398" && o.ID.ToString() != "1074269399")
                                                    {
                                                        val = specialConfig.ControlsTitle[1].WatchAssistControls[0].Value;
                                                        val2 = specialConfig.ControlsTitle[1].WatchAssistControls[1].Value;
                                                    }
                                                }                                                
                                            }
                                            //else2.7 watchassist资金净流入
                                            if (o.ID.ToString() == "1074269393")
                                            {
                                                #region          else2.7 watchassist资金净流入
                                                // Both conditions must hold: with val 100 and val2
                                                // 2, a Number of 150 with Gains 2 is kept, while
                                                // Gains 1 is dropped.
                                                if (o.Number >= val && o.Gains >= val2)
                                                {
                                                    filterList.Add(o);
                                                }
                                                #endregion
                                            }                                            
                                            //else2.8 watchassist开盘涨幅
                                            else if(o.ID.ToString() == "1074269394")
                                            {
                                                #region          else2.8 watchassist开盘涨幅
                                                // Gains is bounded from above by the negated second
                                                // value: a val2 of 2 needs Gains of -2 or less,
                                                // along with Number of at least val.
                                                if (o.Number >= val && o.Gains <= -val2)
                                                {
                                                    filterList.Add(o);
                                                }
                                                #endregion
                                            }  
                                            //else2.9 watchassist开盘溢价
                                            else if (o.ID.ToString() == "133999")
                                            {
                                                #region          else2.9 watchassist开盘溢价
                                                // Either condition is enough. Number is divided by
                                                // 100 before comparing, and val2 is scaled by 10000:
                                                // with val 50 and val2 1.2, a Number of 5000 or a
                                                // Price of 12000 passes.
                                                if ((o.Number / 100) >= val || o.Price >= val2 * 10000)
                                                {
                                                    filterList.Add(o);
                                                }
                                                #endregion
                                            }
                                           
                                            //else2.10 watchassist涨跌扑通
                                            else if(o.ID.ToString() == "1074269410" || o.ID.ToString() == "1074269411" || o.ID.ToString() == "1074269412" || o.ID.ToString() == "1074269422")
                                            {
                                                #region            else2.10 watchassist涨跌扑通
                                                // The roles swap compared with the branch above:
                                                // Price divided by 100 is compared with val, and
                                                // Number with val2 scaled by 10000.
                                                if ((o.Price / 100 >= val) || o.Number >= val2 * 10000)
                                                {
                                                    filterList.Add(o);
                                                }                                                
                                                #endregion
                                            }                                           
                                            else
                                            {
                                                // Any other ID with two value controls passes if
                                                // Number reaches val or Price reaches val2 times
                                                // 10000.
                                                if (o.Number >= val || o.Price >= val2 * 10000)
                                                {
                                                    filterList.Add(o);
                                                }
                                            }   
                                        }                                                                               
                                    }
                                }
                            }
                        }
                    }
                }

                // The returned list is built in this call and holds only items from the input.
                return filterList;
            }
        }
    }
}
