/*
 * Builds the list of watch instructions for the assistant. It walks the shared watch-assist
 * configuration singleton, keeps only the group whose Identity matches the current DisplayFilter,
 * and turns each checked item into one or more instruction strings. Items without controls
 * contribute their bare Id. Two Ids expand a slider range into per-step Ids taken from the rise or
 * fall tables. The rest encode thresholds as Id{controlId[low~high]}, with '-' for an open bound,
 * after scaling each control value by its Flag and folding it across the item's control titles.
 */
using Avalonia.Media;
using Privotec.Core.Common.Model;
using DrabeTia.Resources;
using DrabeTia.UI;
using DrabeTia.Util;
using ReactiveUI;
using SkiaSharp;
using System;
using System.Collections.Generic;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// 盯盘助手
    /// </summary>
    public partial class WatchAssistViewModel : ViewModelBase
    {
        /// <summary>
        /// 获得监控指令
        /// </summary>
        private List<string> GetWatchAssistConfig()
        {
            // Collects instructions in visiting order; the list stays empty when nothing matches
            // the filter or nothing is checked.
            List<string> wrs = new List<string>();
            foreach (var item in DrabeTia.Glue.WatchAssistsConfig.Instance.WatchAssistItems)
            {
                // Only a configuration group whose Identity equals the string form of
                // DisplayFilter contributes; every other group is skipped entirely.
                if (item.Identity == DisplayFilter.ToString())
                {
                    foreach (var itemParent in item.ItemParent)
                    {
                        // Every parent group's items are scanned, and a single checked item may
                        // add several entries.
                        foreach (var itemWatchAssist in itemParent.WatchAssistItems)
                        {
                            // Unchecked items produce nothing, so the result reflects only enabled
                            // items.
                            if (itemWatchAssist.IsChecked)
                            {
                                // An item with no control titles needs no parameters, so its Id
                                // alone is the instruction.
                                if (itemWatchAssist.ControlsTitle.Count == 0)
                                {
                                    string s_n = itemWatchAssist.Id;
                                    wrs.Add(s_n);
                                }
                                else
                                {
                                    // For this Id, the first special control's StartValue and
                                    // EndValue are looked up in _scale. Each index from the start
                                    // up to, but not including, the end selects an Id from
                                    // _riseQuicklyId. For example, a start at index 1 and an end
                                    // at index 3 add entries 1 and 2.
                                    if (itemWatchAssist.Id == "1074269404")
                                    {
                                        var indexOf = _scale.IndexOf(itemWatchAssist.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue);
                                        var indexOf2 = _scale.IndexOf(itemWatchAssist.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue);
                                        for (int i = indexOf; i < indexOf2; i++)
                                        {
                                            string s_n = _riseQuicklyId[i];
                                            wrs.Add(s_n);
                                        }
                                    }
                                    else if (itemWatchAssist.Id == "1074269405")
                                    {
                                        // Same range expansion as the branch above, but the Ids
                                        // come from _fallQuicklyId.
                                        var indexOf = _scale.IndexOf(itemWatchAssist.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue);
                                        var indexOf2 = _scale.IndexOf(itemWatchAssist.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue);
                                        for (int i = indexOf; i < indexOf2; i++)
                                        {
                                            string s_n = _fallQuicklyId[i];
                                            wrs.Add(s_n);
                                        }
                                    }
                                    else
                                    {
                                        // Both thresholds are declared outside the title loop, so
                                        // their values carry over from one control title to the
                                        // next within the same item; zero doubles as "not yet
                                        // set".
                                        double i_fallT1 = 0;
                                        double i_fallT2 = 0;
                                        foreach (var it in itemWatchAssist.ControlsTitle)
                                        {
                                            // A 'number' flag scales the value by 100 and 'price'
                                            // by 10000; any other flag leaves i_fallT1 unchanged.
                                            // While the threshold is zero the scaled value is
                                            // taken, with negatives clamped to 0 by Math.Max.
                                            // Later titles can only lower it through Math.Min:
                                            // values 2 then 1.5 with 'number' give 200, then 150.
                                            if (it.WatchAssistControls[0].Flag == "number")
                                            {
                                                if (i_fallT1 == 0)
                                                {
                                                    i_fallT1 = Math.Max(it.WatchAssistControls[0].Value * 100, i_fallT1);
                                                }
                                                else
                                                    i_fallT1 = Math.Min(it.WatchAssistControls[0].Value * 100, i_fallT1);
                                            }
                                            else if (it.WatchAssistControls[0].Flag == "price")
                                            {
                                                if (i_fallT1 == 0)
                                                {
                                                    i_fallT1 = Math.Max(it.WatchAssistControls[0].Value * 10000, i_fallT1);
                                                }
                                                else
                                                {
                                                    i_fallT1 = Math.Min(it.WatchAssistControls[0].Value * 10000, i_fallT1);
                                                }
                                            }

                                            // A title with a single control emits one instruction
                                            // per title, using the threshold accumulated so far as
                                            // the lower bound and leaving the upper bound open,
                                            // e.g. 'Id{c[350~-]}'.
                                            if (it.WatchAssistControls.Count == 1)
                                            {
                                                string s_n = itemWatchAssist.Id + "{" + String.Format("{0}[{1}~-]", it.WatchAssistControls[0].Id, i_fallT1) + "}";
                                                if (itemWatchAssist.Id == "1074269436")
                                                {
                                                    // For this Id, the negated threshold becomes an
                                                    // upper bound instead, so 350 is written as
                                                    // '[-~-350]'.
                                                    s_n = itemWatchAssist.Id + "{" + String.Format("{0}[-~{1}]", it.WatchAssistControls[0].Id, (-i_fallT1)) + "}";
                                                }
                                                else if (itemWatchAssist.Id == "1074269395")
                                                {
                                                    // This Id appends a second clause joined by '+',
                                                    // whose range is the raw StartValue and EndValue of
                                                    // the first title's special control.
                                                    s_n = itemWatchAssist.Id + "{" + String.Format("{0}[{1}~-]", it.WatchAssistControls[0].Id, i_fallT1) + String.Format("+{0}[{1}~{2}]", itemWatchAssist.ControlsTitle[0].WatchAssistSpecialControls[0].Id, itemWatchAssist.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue, itemWatchAssist.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue) + "}";
                                                }
                                                else if (itemWatchAssist.Id == "1074269433" || itemWatchAssist.Id == "1074269434")
                                                {
                                                    // These two Ids multiply the already scaled
                                                    // threshold by another 10000, so a 'price' value of
                                                    // 3 is written as 300000000.
                                                    s_n = itemWatchAssist.Id + "{" + String.Format("{0}[{1}~-]", it.WatchAssistControls[0].Id, i_fallT1 * 10000) + "}";
                                                }
                                                wrs.Add(s_n);
                                            }
                                            else if (it.WatchAssistControls.Count == 2)
                                            {

                                                // The second control is scaled into i_fallT2 by the
                                                // same rules, except that an unrecognised flag uses
                                                // the raw value instead of leaving the threshold
                                                // unchanged.
                                                if (it.WatchAssistControls[1].Flag == "number")
                                                {
                                                    if (i_fallT2 == 0)
                                                    {
                                                        i_fallT2 = Math.Max(it.WatchAssistControls[1].Value * 100, i_fallT2);
                                                    }
                                                    else
                                                        i_fallT2 = Math.Min(it.WatchAssistControls[1].Value * 100, i_fallT2);
                                                }
                                                else if (it.WatchAssistControls[1].Flag == "price")
                                                {
                                                    if (i_fallT2 == 0)
                                                    {
                                                        i_fallT2 = Math.Max(it.WatchAssistControls[1].Value * 10000, i_fallT2);
                                                    }
                                                    else
                                                    {
                                                        i_fallT2 = Math.Min(it.WatchAssistControls[1].Value * 10000, i_fallT2);
                                                    }
                                                }
                                                else
                                                {
                                                    if (i_fallT2 == 0)
                                                    {
                                                        i_fallT2 = Math.Max(it.WatchAssistControls[1].Value, i_fallT2);
                                                    }
                                                    else
                                                    {
                                                        i_fallT2 = Math.Min(it.WatchAssistControls[1].Value, i_fallT2);
                                                    }
                                                }
                                                // Ids 1074269393 and 1074269394 emit one instruction
                                                // per two-control title, joining both bounds with
                                                // '+'. The control Ids are always read from the
                                                // first title, whichever title is being visited.
                                                if (itemWatchAssist.Id == "1074269393")
                                                {
                                                    string s_n = itemWatchAssist.Id + "{" + String.Format("{0}[{1}~-]", itemWatchAssist.ControlsTitle[0].WatchAssistControls[0].Id, i_fallT1) + String.Format("+{0}[{1}~-]", itemWatchAssist.ControlsTitle[0].WatchAssistControls[1].Id, i_fallT2) + "}";
                                                    wrs.Add(s_n);
                                                }
                                                else if (itemWatchAssist.Id == "1074269394")
                                                {
                                                    // Here the second clause gets the negated threshold
                                                    // as an upper bound, e.g. an i_fallT2 of 50 gives
                                                    // '[-~-50]'.
                                                    string s_n = itemWatchAssist.Id + "{" + String.Format("{0}[{1}~-]", itemWatchAssist.ControlsTitle[0].WatchAssistControls[0].Id, i_fallT1) + String.Format("+{0}[-~{1}]", itemWatchAssist.ControlsTitle[0].WatchAssistControls[1].Id, (-i_fallT2)) + "}";
                                                    wrs.Add(s_n);
                                                }
                                            }
                                        }
                                        // Other items whose first title has two controls emit one
                                        // combined instruction after all titles are folded,
                                        // joining the two bounds with '|' instead of '+'.
                                        if (itemWatchAssist.ControlsTitle[0].WatchAssistControls.Count == 2 && (itemWatchAssist.Id != "1074269393" && itemWatchAssist.Id != "1074269394"))
                                        {
                                            string s_n = itemWatchAssist.Id + "{" + String.Format("{0}[{1}~-]", itemWatchAssist.ControlsTitle[0].WatchAssistControls[0].Id, i_fallT1) + String.Format("|{0}[{1}~-]", itemWatchAssist.ControlsTitle[0].WatchAssistControls[1].Id, i_fallT2) + "}";
                                            wrs.Add(s_n);
                                        }
                                    }
                                }

                            }
                        }
                    }

                }

            }

            // The order follows the configuration: groups, then parents, then items, then titles;
            // duplicate strings are kept.
            return wrs;
        }

    }
}
