/*
 * Builds the condition strings for the alert items the user has checked, in groups whose identity
 * matches the current DisplayFilter, walking groups, parents and items in configuration order. An
 * item with no controls adds just its id. The two speed items turn a start/end pair into a run of
 * preset ids, found by position in _scale and taken from _riseQuicklyId or _fallQuicklyId. All
 * other items scale their control values and format them as Id{controlId[range]} strings. Settings
 * come from the WatchAssistsConfig singleton at call time, so the result reflects whatever is
 * checked when it runs.
 */
using System;
using System.Collections.Generic;
using DrabeTia.Glue;

namespace DrabeTia.Page.ViewModels;

public partial class WatchAssistViewModel : ViewModelBase
{

        /// <summary>
        /// Returns a new list on each call, and one item can add several strings.
        /// </summary>
        private List<string> GetWatchAssistConfig()
        {
            List<string> list = new List<string>();
            foreach (WatchAssistItems item in WatchAssistsConfig.Instance.WatchAssistItems)
            {
                // Groups are matched by comparing their Identity text with DisplayFilter's string
                // form.
                if (item.Identity != DisplayFilter.ToString())
                {
                    continue;
                }
                foreach (WatchAssistItemParent item2 in item.ItemParent)
                {
                    foreach (WatchAssistItem watchAssistItem in item2.WatchAssistItems)
                    {
                        if (!watchAssistItem.IsChecked)
                        {
                            continue;
                        }
                        // A checked item with no controls is a plain on/off alert and is sent as
                        // its bare id.
                        if (watchAssistItem.ControlsTitle.Count == 0) {
                            string text4 = watchAssistItem.Id;
                            list.Add(text4);
                        }
                        else if (watchAssistItem.Id == "1074269404")
                        {
                            // The ids run from the start index up to but not including the end
                            // index, so indices 2 and 5 add entries 2, 3 and 4. If start is not
                            // before end, nothing is added.
                            int num = _scale.IndexOf(((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue));
                            int num2 = _scale.IndexOf(((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue));
                            for (int j = num; j < num2; j++)
                            {
                                string text3 = _riseQuicklyId[j];
                                list.Add(text3);
                            }
                        }
                        else if (watchAssistItem.Id == "1074269405")
                        {
                            // Same band expansion as the previous item, but the ids come from
                            // _fallQuicklyId.
                            int num3 = _scale.IndexOf(((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue));
                            int num4 = _scale.IndexOf(((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue));
                            for (int k = num3; k < num4; k++)
                            {
                                string text5 = _fallQuicklyId[k];
                                list.Add(text5);
                            }
                        }
                        else
                        {
                            // These hold the first and second thresholds across all of the item's
                            // control titles, starting at zero.
                            double num5 = 0.0;
                            double num6 = 0.0;
                            foreach (WatchAssistItemControlsTitle controlsTitle in watchAssistItem.ControlsTitle)
                            {
                                if (controlsTitle.WatchAssistControls[0].Flag == "number")
                                {
                                    // The first nonzero value is taken and later titles keep the
                                    // smaller value. Values 5 then 3 give 500, then Math.Min(300,
                                    // 500) = 300. A negative first value leaves 0, because
                                    // Math.Max against 0 wins.
                                    num5 = (double)((num5 == 0.0) ? Math.Max(((dynamic)controlsTitle.WatchAssistControls[0].Value) * 100, num5) : Math.Min(((dynamic)controlsTitle.WatchAssistControls[0].Value) * 100, num5));
                                }
                                else if (controlsTitle.WatchAssistControls[0].Flag == "price")
                                {
                                    // Price values are scaled by 1000 instead of 100 and follow
                                    // the same first-then-minimum rule.
                                    num5 = ((num5 != 0.0) ? Math.Min(((dynamic)controlsTitle.WatchAssistControls[0].Value) * 1000, num5) : Math.Max(((dynamic)controlsTitle.WatchAssistControls[0].Value) * 1000, num5));
                                }

                                if (controlsTitle.WatchAssistControls.Count == 1)
                                {
                                    // This is the default single-threshold form. Control id 7 with
                                    // num5 = 300 gives Id{7[300~-]}, with the other side written
                                    // as '-'.
                                    string item3 = watchAssistItem.Id + "{" + $"{controlsTitle.WatchAssistControls[0].Id}[{num5}~-]" + "}";
                                    if (watchAssistItem.Id == "1074269436")
                                    {
                                        // This item negates the threshold and writes it on the
                                        // upper side, so 300 becomes [-~-300].
                                        item3 = watchAssistItem.Id + "{" + $"{controlsTitle.WatchAssistControls[0].Id}[-~{-num5}]" + "}";
                                    }
                                    else if (watchAssistItem.Id == "1074269395")
                                    {
                                        // Adds the first title's special-control range as a second
                                        // term joined with '+', using its raw start and end
                                        // values.
                                        item3 = watchAssistItem.Id + "{" + $"{controlsTitle.WatchAssistControls[0].Id}[{num5}~-]" + $"+{watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].Id}[{((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue)}~{((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue)}]" + "}";
                                    }
                                    else if (watchAssistItem.Id == "1074269433" || watchAssistItem.Id == "1074269434")
                                    {
                                        // The already scaled threshold is multiplied by a further
                                        // 10000, so 300 becomes 3000000.
                                        item3 = watchAssistItem.Id + "{" + $"{controlsTitle.WatchAssistControls[0].Id}[{num5 * 10000.0}~-]" + "}";
                                    }

                                    // This runs once per single-control title, so an item with
                                    // several such titles yields several strings.
                                    list.Add(item3);
                                }
                                else if (controlsTitle.WatchAssistControls.Count == 2)
                                {
                                    if (controlsTitle.WatchAssistControls[1].Flag == "number")
                                    {
                                        // The second threshold follows num5's rule with its own
                                        // scales: number ×100, price ×10000, and any other flag
                                        // unscaled.
                                        num6 = (double)((num6 == 0.0) ? Math.Max(((dynamic)controlsTitle.WatchAssistControls[1].Value) * 100, num6) : Math.Min(((dynamic)controlsTitle.WatchAssistControls[1].Value) * 100, num6));
                                    }
                                    else if (controlsTitle.WatchAssistControls[1].Flag == "price")
                                    {
                                        num6 = (double)((num6 != 0.0) ? Math.Min(((dynamic)controlsTitle.WatchAssistControls[1].Value) * 10000, num6) : Math.Max(((dynamic)controlsTitle.WatchAssistControls[1].Value) * 10000, num6));
                                    }
                                    else
                                    {
                                        num6 = (double)((num6 != 0.0) ? Math.Min(((dynamic)controlsTitle.WatchAssistControls[1].Value), num6) : Math.Max(((dynamic)controlsTitle.WatchAssistControls[1].Value), num6));
                                    }

                                    if (watchAssistItem.Id == "1074269393")
                                    {
                                        // Both term ids come from the first title, whichever title
                                        // is being processed, and the terms are joined with '+'.
                                        string item4 = watchAssistItem.Id + "{" + $"{watchAssistItem.ControlsTitle[0].WatchAssistControls[0].Id}[{num5}~-]" + $"+{watchAssistItem.ControlsTitle[0].WatchAssistControls[1].Id}[{num6}~-]" + "}";
                                        list.Add(item4);
                                    }
                                    else if (watchAssistItem.Id == "1074269394")
                                    {
                                        // Same as the previous item, except the second threshold
                                        // is negated onto the upper side.
                                        string item5 = watchAssistItem.Id + "{" + $"{watchAssistItem.ControlsTitle[0].WatchAssistControls[0].Id}[{num5}~-]" + $"+{watchAssistItem.ControlsTitle[0].WatchAssistControls[1].Id}[-~{-num6}]" + "}";
                                        list.Add(item5);
                                    }
                                }
                            }

                            // This runs once after all titles, so it uses the final num5 and num6.
                            // Other items whose first title has two controls get a single
                            // '|'-joined string here.
                            if (watchAssistItem.ControlsTitle[0].WatchAssistControls.Count == 2 && watchAssistItem.Id != "1074269393" && watchAssistItem.Id != "1074269394")
                            {
                                string item6 = watchAssistItem.Id + "{" + $"{watchAssistItem.ControlsTitle[0].WatchAssistControls[0].Id}[{num5}~-]" + $"|{watchAssistItem.ControlsTitle[0].WatchAssistControls[1].Id}[{num6}~-]" + "}";
                                list.Add(item6);
                            }
                        }
                    }
                }
            }

            // The list is empty when no group matches the filter or nothing is checked.
            return list;
        }
}
