/*
 * Loads, merges and saves the price-adjustment choices as XML. Each ExRightStatus element becomes
 * a status keyed by page and name, user settings are overlaid on the defaults attribute by
 * attribute, and export writes back only identity and selection. Update flags bubble up, so the
 * config counts as changed when it or any status was modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privotec.Core;

namespace DrabeTia.Glue;

/// <summary>
/// 复权的配置
/// </summary>
public class ExRightConfig:IConfig<XElement>
{
    /// <summary>
    /// Each default element is imported once per entry here, and its Identity gets the page plus an
    /// underscore as a prefix, e.g. page 1 and Name X give 1_X.
    /// </summary>
    private string[] pages = new string[] { "1" };

    private bool _isUpdated = false;

    private List<ExRightStatus> _exRightSettings =new List<ExRightStatus>();

    /// <summary>
    ///     复权状态
    /// </summary>
    public List<ExRightStatus> ExRightSettings
    {
        get { return _exRightSettings; }
        set
        {
            _exRightSettings = value;
            _isUpdated = true;
        }
    }

    #region IConfig<XElement> 成员

    /// <summary>
    /// Also true when any status is flagged, so setting false here does not clear a report coming
    /// from the children; UpdatedMarkAs with Recursion clears both.
    /// </summary>
    public bool IsUpdated
    {
        get
        {
            if (_isUpdated == false)
            {
                return ExRightSettings.Exists(s => s.IsUpdated);
            }
            return true;
        }
        set { _isUpdated = value; }
    }


    /// <summary>
    /// Appends without clearing the list, so a second import duplicates every status. Each element
    /// needs Name and Identity attributes, and its Identity is rewritten in the caller's XML.
    /// </summary>
    public void ImportConfig(XElement xe)
    {
        foreach (var page in pages)
        {
            foreach (var itemElement in xe.Elements("ExRightStatus"))
            {
                var identity = $"{ page}_{itemElement.Attribute("Name").Value}";
                var exRightStatus = new ExRightStatus();
                itemElement.Attribute("Identity").Value = identity;
                // Status import writes the backing fields, so freshly loaded statuses are not
                // flagged as updated.
                exRightStatus.ImportConfig(itemElement);
                ExRightSettings.Add(exRightStatus);
            }
        }
    }

    /// <summary>
    /// Only Identity and Selected are written, so on the next merge Name and Value always come from
    /// the defaults.
    /// </summary>
    public XElement ExportConfig()
    {
        var e = new XElement("ExRightConfig");
        foreach (var itemElement in ExRightSettings)
        {
            e.Add(itemElement.ExportConfig());
        }
        return e;
    }

    /// <summary>
    /// 导入合并的数据
    /// </summary>
    /// <param name="xe_default">默认数据</param>
    /// <param name="xe_user">用户数据</param>
    public void ImportMergedConfig(XElement xe_default, XElement xe_user)
    {
        // The defaults decide which statuses exist. User elements are matched by the rewritten
        // Identity and must carry that attribute, and a user element with no default counterpart
        // is dropped.
        if (xe_user == null)
        {
            ImportConfig(xe_default);
        }
        else
        {
            foreach (var page in pages)
            {
                foreach (var item in xe_default.Elements("ExRightStatus"))
                {
                    var identity = $"{ page}_{item.Attribute("Name").Value}";
                    var exRightStatus = new ExRightStatus();
                    item.Attribute("Identity").Value = identity;
                    var xe_user_item = xe_user.Elements("ExRightStatus").FirstOrDefault(e => e.Attribute("Identity").Value == identity);
                    exRightStatus.ImportMergedConfig(item, xe_user_item);
                    ExRightSettings.Add(exRightStatus);
                }

            }
        }


    }

    public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
    {
        _isUpdated = updated;
        if (UpdateMethod.Recursion == method)
        {
            ExRightSettings.ForEach(s => s.UpdatedMarkAs(updated, method));
        }
    }
    #endregion

    /// <summary>
    /// The underscore keeps page 1 from matching identities of page 10.
    /// </summary>
    public IEnumerable<ExRightStatus> GetrightstatusByPage(string page)
    {
        return _exRightSettings.Where(s => s.Identity.StartsWith(page + "_"));
    }

    //Cbas升级需求函数，获取当前状态
    public string GetCbasStatus()
    {
        // The first selected status wins; with none selected, the fixed default name is returned.
        var seled = ExRightSettings.FirstOrDefault(s => s.Selected);
        if (seled != null)
            return seled.Name;
        return "前复权";
    }
}


/// <summary>
/// 复权的状态
/// </summary>
public class ExRightStatus:IConfig<XElement>
{
    private string _identity;

    private string _name;

    private bool _selected;

    private RightStatus _value;

    /// <summary>
    ///标识
    /// </summary>
    public string Identity
    {
        get { return _identity; }
        set
        {
            _identity = value;
            IsUpdated = true;
        }
    }

    /// <summary>
    ///     复权状调整名字
    /// </summary>
    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            IsUpdated = true;
        }
    }

    /// <summary>
    ///     是否选中的特征
    /// </summary>
    public bool Selected
    {
        get { return _selected; }
        set
        {
            // Assigning the current value leaves IsUpdated untouched, unlike the other setters,
            // which flag every assignment.
            if (value.Equals(_selected))
            {
                return;
            }
            _selected = value;
            IsUpdated = true;
        }
    }

    /// <summary>
    ///     复权状态
    /// </summary>
    public RightStatus Value
    {
        get { return _value; }
        set
        {
            _value = value;
            IsUpdated = true;
        }
    }


    #region IConfig<XElement> 成员

    public bool IsUpdated { get; set; }


    public XElement ExportConfig()
    {
        return new XElement("ExRightStatus", new XAttribute("Identity", Identity), new XAttribute("Selected", Selected));
    }

    public void ImportConfig(XElement xe)
    {
        _identity = xe.Attribute("Identity").Value;
        _name = xe.Attribute("Name").Value;
        // Only the exact lowercase text true selects; XAttribute writes bools that way, so
        // exported values read back correctly.
        _selected = xe.Attribute("Selected").Value == "true";
        // Any integer is cast to RightStatus without a range check.
        _value = (RightStatus)int.Parse(xe.Attribute("Value").Value);
    }

    public void ImportMergedConfig(XElement xe_default, XElement xe_user)
    {
        if (xe_user == null)
        {
            ImportConfig(xe_default);
        }
        else
        {
            // Each attribute comes from the user element when present and otherwise from the
            // default, so a user element holding only Identity and Selected keeps the default Name
            // and Value.
            _identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
            _name = (xe_user.Attribute("Name") ?? xe_default.Attribute("Name")).Value;
            _selected = (xe_user.Attribute("Selected") ?? xe_default.Attribute("Selected")).Value == "true";
            _value = (RightStatus)int.Parse((xe_user.Attribute("Value") ?? xe_default.Attribute("Value")).Value);
        }
    }

    public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
    {
        IsUpdated = updated;
    }
    #endregion

    public override string ToString()
    {
        return Name;
    }
}
