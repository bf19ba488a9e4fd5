/*
 * Loads, merges and saves board-filter states as XML. A config element named by its own Identity
 * holds FilterBlockState children, each with an identity, an on/off state and a day count. Merging
 * walks the default states and overlays the user element with the same Identity, attribute by
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue;

public class FilterBlockConfig : IConfig<XElement>
{
    public List<FilterBlockState> FilterBlockStates = new List<FilterBlockState>();

    #region IConfig<XElement> 成员

    public bool IsUpdated { get; set; }

    /// <summary>
    ///     唯一标志
    /// </summary>
    public string Identity { get; private set; }

    public XElement ExportConfig()
    {
        // The element name is the Identity itself, so an import must set it first, and it must be
        // a valid XML name.
        var e = new XElement(Identity, new XAttribute("Identity", Identity));

        foreach (var list in FilterBlockStates)
        {
            e.Add(list.ExportConfig());
        }
        return e;
    }

    /// <summary>
    /// Appends to FilterBlockStates without clearing. Identity is read last, so a missing Identity
    /// attribute throws after the states were already added.
    /// </summary>
    public void ImportConfig(XElement xe)
    {
        foreach (var list in xe.Elements("FilterBlockState"))
        {
            var state = new FilterBlockState();
            state.ImportConfig(list);
            FilterBlockStates.Add(state);
        }
        Identity = xe.Attribute("Identity").Value;
    }

    public void ImportMergedConfig(XElement xe_default, XElement xe_user)
    {
        if (xe_user == null)
        {
            ImportConfig(xe_default);
        }
        else
        {
            // Only states present in the defaults survive; user states with no default counterpart
            // are dropped, and each user state needs an Identity attribute for the lookup.
            foreach (var state in xe_default.Elements("FilterBlockState"))
            {
                var stateConfig = new FilterBlockState();
                var identity = state.Attribute("Identity").Value;
                var user = xe_user.Elements("FilterBlockState").FirstOrDefault(item => item.Attribute("Identity").Value.Equals(identity));
                stateConfig.ImportMergedConfig(state, user);
                FilterBlockStates.Add(stateConfig);
            }
            Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;

        }
    }

    /// <summary>
    /// Direct resets only this flag; Recursion also resets each state's flag.
    /// </summary>
    public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
    {
        IsUpdated = updated;
        if (UpdateMethod.Recursion == method)
        {
            FilterBlockStates.ForEach(item => item.UpdatedMarkAs(updated, method));
        }
    }
    #endregion
}

public class FilterBlockState : IConfig<XElement>
{
    #region IConfig<XElement> 成员

    public bool IsUpdated { get; set; }

    /// <summary>
    ///     唯一标志
    /// </summary>
    public string Identity { get; set; }

    /// <summary>
    /// 状态
    /// </summary>
    public bool State { get; set; }

    /// <summary>
    /// 天数
    /// </summary>
    public int Days { get; set; }
    
    public XElement ExportConfig()
    {
        var e = new XElement("FilterBlockState", new XAttribute("Identity", Identity), new XAttribute("State", State), new XAttribute("Days", Days));
        return e;
    }

    public void ImportConfig(XElement xe)
    {
        Identity = xe.Attribute("Identity").Value;
        // State and Days are optional here: a missing or unparsable attribute leaves the current
        // value, e.g. Days="abc" keeps Days at 0 on a new state. bool.TryParse ignores case, so
        // True and true both work.
        var state = xe.Attribute("State");
        if (state != null)
        {
            if (bool.TryParse(state.Value, out var conditionState))
            {
                State = conditionState;
            }
        }

        var day = xe.Attribute("Days");
        if (day != null)
        {
            if (int.TryParse(day.Value, out var conditionState))
            {
                Days = conditionState;
            }
        }
    }

    public void ImportMergedConfig(XElement xe_default, XElement xe_user)
    {
        if (xe_user == null)
        {
            ImportConfig(xe_default);
        }
        else
        {
            Identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
            var xaUserState = xe_user.Attribute("State");
            var xaDefultState = xe_default.Attribute("State");
            // Unlike plain import, at least one of the two elements must have State and Days, or
            // reading Value throws. An unparsable user value does not fall back to the default but
            // leaves the property unchanged.
            var state = xaUserState ?? xaDefultState;

            if (bool.TryParse(state.Value, out var conditionState))
            {
                State = conditionState;
            }

            var xaUserDay = xe_user.Attribute("Days");
            var xaDefultDay = xe_default.Attribute("Days");
            var day = xaUserDay ?? xaDefultDay;

            if (int.TryParse(day.Value, out var conditionState1))
            {
                Days = conditionState1;
            }
        }
    }

    public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
    {
        IsUpdated = updated;
    }
    #endregion
}
