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
            foreach (WatchAssistItems group in WatchAssistsConfig.Instance.WatchAssistItems)
            {
                // Groups are matched by comparing their Identity text with DisplayFilter's string
                // form.
                if (group.Identity != DisplayFilter.ToString())
                {
                    continue;
                }
                foreach (WatchAssistItemParent parent in group.ItemParent)
                {
                    foreach (WatchAssistItem watchAssistItem in parent.WatchAssistItems)
                    {
                        if (!watchAssistItem.IsChecked)
                        {
                            continue;
                        }
                        // A checked item with no controls is a plain on/off alert and is sent as
                        // its bare id.
                        if (watchAssistItem.ControlsTitle.Count == 0) {
                            list.Add(watchAssistItem.Id);
                        }
                        else if (watchAssistItem.Id == "1074269404")
                        {
                            // The ids run from the start index up to but not including the end
                            // index, so indices 2 and 5 add entries 2, 3 and 4. If start is not
                            // before end, nothing is added.
                            int startIndex = _scale.IndexOf(((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue));
                            int endIndex = _scale.IndexOf(((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue));
                            for (int j = startIndex; j < endIndex; j++)
                            {
                                list.Add(_riseQuicklyId[j]);
                            }
                        }
                        else if (watchAssistItem.Id == "1074269405")
                        {
                            // Same band expansion as the previous item, but the ids come from
                            // _fallQuicklyId.
                            int startIndex = _scale.IndexOf(((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue));
                            int endIndex = _scale.IndexOf(((dynamic)watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue));
                            for (int k = startIndex; k < endIndex; k++)
                            {
                                list.Add(_fallQuicklyId[k]);
                            }
                        }
                        else
                        {
                            // These hold the first and second thresholds across all of the item's
                            // control titles, starting at zero.
                            double firstThreshold = 0.0;
                            double secondThreshold = 0.0;
                            foreach (WatchAssistItemControlsTitle controlsTitle in watchAssistItem.ControlsTitle)
                            {
                                if (controlsTitle.WatchAssistControls[0].Flag == "number")
                                {
                                    // The first nonzero value is taken and later titles keep the
                                    // smaller value. Values 5 then 3 give 500, then Math.Min(300,
                                    // 500) = 300. A negative first value leaves 0, because
                                    // Math.Max against 0 wins.
                                    firstThreshold = ((firstThreshold == 0.0) ? Math.Max(((dynamic)controlsTitle.WatchAssistControls[0].Value) * 100, firstThreshold) : Math.Min(((dynamic)controlsTitle.WatchAssistControls[0].Value) * 100, firstThreshold));
                                }
                                else if (controlsTitle.WatchAssistControls[0].Flag == "price")
                                {
                                    // Price values are scaled by 10000 instead of 100, as for the
                                    // second control, and follow the same first-then-minimum rule.
                                    firstThreshold = ((firstThreshold != 0.0) ? Math.Min(((dynamic)controlsTitle.WatchAssistControls[0].Value) * 10000, firstThreshold) : Math.Max(((dynamic)controlsTitle.WatchAssistControls[0].Value) * 10000, firstThreshold));
                                }

                                if (controlsTitle.WatchAssistControls.Count == 1)
                                {
                                    // This is the default single-threshold form. Control id 7 with
                                    // firstThreshold = 300 gives Id{7[300~-]}, with the other side
                                    // written as '-'.
                                    string condition = watchAssistItem.Id + "{" + $"{controlsTitle.WatchAssistControls[0].Id}[{firstThreshold}~-]" + "}";
                                    if (watchAssistItem.Id == "1074269436")
                                    {
                                        // This item negates the threshold and writes it on the
                                        // upper side, so 300 becomes [-~-300].
                                        condition = watchAssistItem.Id + "{" + $"{controlsTitle.WatchAssistControls[0].Id}[-~{-firstThreshold}]" + "}";
                                    }
                                    else if (watchAssistItem.Id == "1074269395")
                                    {
                                        // Adds the first title's special-control range as a second
                                        // term joined with '+', using its raw start and end
                                        // values.
                                        condition = watchAssistItem.Id + "{" + $"{controlsTitle.WatchAssistControls[0].Id}[{firstThreshold}~-]" + $"+{watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].Id}[{watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue}~{watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue}]" + "}";
                                    }
                                    else if (watchAssistItem.Id == "1074269433" || watchAssistItem.Id == "1074269434")
                                    {
                                        // The already scaled threshold is multiplied by a further
                                        // 10000, so 300 becomes 3000000.
                                        condition = watchAssistItem.Id + "{" + $"{controlsTitle.WatchAssistControls[0].Id}[{firstThreshold * 10000.0}~-]" + "}";
                                    }

                                    // This runs once per single-control title, so an item with
                                    // several such titles yields several strings.
                                    list.Add(condition);
                                }
                                else if (controlsTitle.WatchAssistControls.Count == 2)
                                {
                                    if (controlsTitle.WatchAssistControls[1].Flag == "number")
                                    {
                                        // The second threshold follows firstThreshold's rule with its
                                        // own scales: number ×100, price ×10000, and any other flag
                                        // unscaled.
                                        secondThreshold = ((secondThreshold == 0.0) ? Math.Max(((dynamic)controlsTitle.WatchAssistControls[1].Value) * 100, secondThreshold) : Math.Min(((dynamic)controlsTitle.WatchAssistControls[1].Value) * 100, secondThreshold));
                                    }
                                    else if (controlsTitle.WatchAssistControls[1].Flag == "price")
                                    {
                                        secondThreshold = ((secondThreshold != 0.0) ? Math.Min(((dynamic)controlsTitle.WatchAssistControls[1].Value) * 10000, secondThreshold) : Math.Max(((dynamic)controlsTitle.WatchAssistControls[1].Value) * 10000, secondThreshold));
                                    }
                                    else
                                    {
                                        secondThreshold = ((secondThreshold != 0.0) ? Math.Min(((dynamic)controlsTitle.WatchAssistControls[1].Value), secondThreshold) : Math.Max(((dynamic)controlsTitle.WatchAssistControls[1].Value), secondThreshold));
                                    }

                                    if (watchAssistItem.Id == "1074269393")
                                    {
                                        // Both term ids come from the first title, whichever title
                                        // is being processed, and the terms are joined with '+'.
                                        list.Add(watchAssistItem.Id + "{" + $"{watchAssistItem.ControlsTitle[0].WatchAssistControls[0].Id}[{firstThreshold}~-]" + $"+{watchAssistItem.ControlsTitle[0].WatchAssistControls[1].Id}[{secondThreshold}~-]" + "}");
                                    }
                                    else if (watchAssistItem.Id == "1074269394")
                                    {
                                        // Same as the previous item, except the second threshold
                                        // is negated onto the upper side.
                                        list.Add(watchAssistItem.Id + "{" + $"{watchAssistItem.ControlsTitle[0].WatchAssistControls[0].Id}[{firstThreshold}~-]" + $"+{watchAssistItem.ControlsTitle[0].WatchAssistControls[1].Id}[-~{-secondThreshold}]" + "}");
                                    }
                                }
                            }

                            // This runs once after all titles, so it uses the final firstThreshold
                            // and secondThreshold. Other items whose first title has two controls
                            // get a single '|'-joined string here.
                            if (watchAssistItem.ControlsTitle[0].WatchAssistControls.Count == 2 && watchAssistItem.Id != "1074269393" && watchAssistItem.Id != "1074269394")
                            {
                                list.Add(watchAssistItem.Id + "{" + $"{watchAssistItem.ControlsTitle[0].WatchAssistControls[0].Id}[{firstThreshold}~-]" + $"|{watchAssistItem.ControlsTitle[0].WatchAssistControls[1].Id}[{secondThreshold}~-]" + "}");
                            }
                        }
                    }
                }
            }

            // The list is empty when no group matches the filter or nothing is checked.
            return list;
        }
}
