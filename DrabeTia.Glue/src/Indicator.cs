/*
 * Models a chart indicator as a name, identity and period plus two ordered lists: parameters and
 * drawable styles. It also keeps a change flag that rolls up from those children. Settings move
 * through XML: ExportConfig writes an Indicator element with IndicatorPara and IndicatorStyle
 * children, ImportConfig rebuilds both lists from one, and ImportMergedConfig lays a user element
 * over a default element, pairing children by their Identity attribute. Property setters raise the
 * flag, but the imports write the indicator's own fields directly. EqualWith compares values and
 * appearance position by position, and UpdatedMarkAs sets or clears the flags, optionally down
 * into the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 指标
    /// </summary>
    public class Indicator : IConfig<XElement>
    {
        /// <summary>
        /// Holds only the indicator's own change state; the getter below adds the children's flags
        /// on top of it.
        /// </summary>
        private bool _isUpdated = false;
        /// <summary>
        /// 表达式是否已经更新，如果已更新，需要刷新指标数据
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                // True when the indicator itself or any parameter or style is flagged, so
                // Parameters and Styles must not be null here. Setting false through the setter
                // clears only the own flag, and flagged children keep this true; UpdatedMarkAs
                // with Recursion clears both.
                if (_isUpdated) return true;
                if (Parameters.Exists(c =>
                    {
                        return c.IsUpdated;
                    })) return true;
                if (Styles.Exists(c =>
                {
                    return c.IsUpdated;
                })) return true;
                return false;
            }
            set
            {
                _isUpdated = value;
            }
        }
        private string _name;
        /// <summary>
        /// 表达式的名称
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // Each setter here raises the own flag, including replacing a whole list; editing
                // a list's contents does not, though a child's own setters flag that child.
                IsUpdated = true;
            }
        }

        private string _identity;
        /// <summary>
        /// 标识符，在全局不能重复
        /// </summary>
        public string Identity
        {
            get
            {
                return _identity;
            }
            set
            {
                _identity = value;
                IsUpdated = true;
            }
        }

        private string _period;
        /// <summary>
        /// 指标周期
        /// </summary>
        public string Period
        {
            get
            {
                return _period;
            }
            set
            {
                _period = value;
                IsUpdated = true;
            }
        }

        private List<IndicatorPara> _parameters;
        /// <summary>
        /// 参数列表
        /// </summary>
        public List<IndicatorPara> Parameters
        {
            get
            {
                return _parameters;
            }
            set
            {
                _parameters = value;
                IsUpdated = true;
            }
        }

        private List<IndicatorStyle> _styles;
        /// <summary>
        /// 计算完成后，需要绘制的数据项列表
        /// </summary>
        public List<IndicatorStyle> Styles
        {
            get { return _styles; }
            set
            {
                _styles = value;
                IsUpdated = true;
            }
        }

        /// <summary>
        /// Writes parameters before styles, in list order. Name, Identity, Period and both lists
        /// must be non-null, since XAttribute rejects a null value and foreach over a null list
        /// throws.
        /// </summary>
        public virtual XElement ExportConfig()
        {
            XElement result = new XElement("Indicator",
                    new XAttribute("Name", Name),
                    new XAttribute("Identity", Identity),
                    new XAttribute("Period", Period)
                   );
            foreach (var p in Parameters)
            {
                result.Add(p.ExportConfig());
            }
            foreach (var s in Styles)
            {
                result.Add(s.ExportConfig());
            }
            return result;
        }

        public virtual void ImportConfig(XElement xe)
        {
            // Writes the backing fields, so the indicator's own flag is left as it was. A missing
            // attribute makes Attribute return null and the Value read throws.
            _name = xe.Attribute("Name").Value;
            _period = xe.Attribute("Period").Value;
            _identity = xe.Attribute("Identity").Value;

            // The lists are replaced, not appended to, so entries from an earlier load are
            // dropped; child elements with other names are ignored.
            _parameters = new List<IndicatorPara>();
            _styles = new List<IndicatorStyle>();

            var list = xe.Elements("IndicatorPara");
            foreach (var e in list)
            {
                var p = new IndicatorPara();
                p.ImportConfig(e);
                _parameters.Add(p);
            }
            var list2 = xe.Elements("IndicatorStyle");
            foreach (var e in list2)
            {
                var s = new IndicatorStyle();
                s.ImportConfig(e);
                _styles.Add(s);
            }
        }

        /// <summary>
        /// With one side null this is a plain import of the other side; with both null,
        /// ImportConfig receives null and throws.
        /// </summary>
        public virtual void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null) { ImportConfig(xe_default); return; }
            if (xe_default == null) { ImportConfig(xe_user); return; }

            // Per attribute the user value wins and the default fills in; an attribute missing
            // from both throws.
            _name = (xe_user.Attribute("Name") ?? xe_default.Attribute("Name")).Value;
            _period = (xe_user.Attribute("Period") ?? xe_default.Attribute("Period")).Value;
            _identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;

            _parameters = new List<IndicatorPara>();
            _styles = new List<IndicatorStyle>();

            // Distinct keeps first-seen order, so default entries come first and user-only entries
            // follow. Example: default A,B and user B,C give A,B,C; A merges (defaultA, null), B
            // merges both, C merges (null, userC).
            var list = xe_default.Elements("IndicatorPara").ToList();
            list.AddRange(xe_user.Elements("IndicatorPara"));

            foreach (var key in list.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                var p = new IndicatorPara();
                // If an identity repeats on one side, only its first element there is used.
                var para = xe_user.Elements("IndicatorPara").FirstOrDefault(e =>
                {
                    return e.Attribute("Identity").Value == key;
                });
                var para2 = xe_default.Elements("IndicatorPara").FirstOrDefault(e =>
                {
                    return e.Attribute("Identity").Value == key;
                });
                // Argument order is default first, then user, matching the child's
                // ImportMergedConfig signature.
                p.ImportMergedConfig(para2, para);
                _parameters.Add(p);
            }

            var list2 = xe_default.Elements("IndicatorStyle").ToList();
            list2.AddRange(xe_user.Elements("IndicatorStyle"));

            foreach (var key in list2.Select(e => e.Attribute("Identity").Value).Distinct())
            {
                var p = new IndicatorStyle();
                var para = xe_user.Elements("IndicatorStyle").FirstOrDefault(e =>
                {
                    return e.Attribute("Identity").Value == key;
                });
                var para2 = xe_default.Elements("IndicatorStyle").FirstOrDefault(e =>
                {
                    return e.Attribute("Identity").Value == key;
                });
                p.ImportMergedConfig(para2, para);
                _styles.Add(p);
            }
        }

        /// <summary>
        /// 和另一个指标进行参数值和样式的对比
        /// </summary>
        /// <param name="ind"></param>
        /// <param name="partToCompare"></param>
        /// <returns></returns>
        public virtual bool EqualWith(Indicator ind,IndicatorPart partToCompare)
        {
            // partToCompare is read as a bit set, so one call can compare parameters, styles or
            // both.
            bool compPara = ((byte)partToCompare & (byte)IndicatorPart.Para)>0;
            bool compStyle = ((byte)partToCompare & (byte)IndicatorPart.Style) > 0;

            
            // A count mismatch fails the comparison only for a part that was asked for.
            if (ind.Parameters.Count != Parameters.Count && compPara) return false;
            if (ind.Styles.Count != Styles.Count && compStyle) return false;

            // Items are paired by index, not by Identity, so both indicators must list them in the
            // same order; Value is compared with dynamic !=.
            if (compPara)
            {
                //比较过程中的计算参数
                for (int i = 0; i < ind.Parameters.Count; i++)
                {
                    if (this.Parameters[i].Value != ind.Parameters[i].Value) return false;
                }
            }
            if (compStyle)
            {
                // Only visibility, colour and thickness count; style Name and Identity differences
                // are ignored.
                for (int j = 0; j < ind.Styles.Count; j++)
                {
                    if (this.Styles[j].IsVisible != ind.Styles[j].IsVisible) return false;
                    if (this.Styles[j].StrokeColor != ind.Styles[j].StrokeColor) return false;
                    if (this.Styles[j].StrokeThickness != ind.Styles[j].StrokeThickness) return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 将状态设置为已经修改或者未修改
        /// </summary>
        /// <param name="updated"></param>
        /// <param name="method">是否递归修改所有参数、样式</param>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            // Direct touches only the own flag; Recursion also sets every parameter and style to
            // the same state.
            _isUpdated = updated;
            if (method == UpdateMethod.Recursion)
            {
                foreach (var para in Parameters)
                {
                    para.UpdatedMarkAs(updated, method);
                }
                foreach (var map in Styles)
                {
                    map.UpdatedMarkAs(updated, method);
                }
            }
        }

        /// <summary>
        /// 各线的线宽，按样式标识（如 MA5）取值；没有该标识时取 null（调用方按解析不出的文本处理）
        /// </summary>
        public IndicatorParas Paras
        {
            // Builds a new map on each read, so edits to it do not reach the styles. A null Styles
            // yields an empty map, a repeated style Identity keeps the last thickness, and
            // ToString formats the thickness with the current culture.
            get
            {
                var paras = new IndicatorParas();
                foreach (var style in Styles ?? new List<IndicatorStyle>())
                {
                    paras[style.Identity] = style.StrokeThickness.ToString();
                }
                return paras;
            }
        }

        /// <summary>
        /// 指标绘制时，指标的开始偏移量
        /// </summary>
        public int IndicatorOffsetBefore
        {
            // Returns the largest Value among parameters whose style at the same index is visible,
            // or 0 if none. Example: values 5,10,20 with styles visible,hidden gives 5: index 1 is
            // hidden and index 2 has no style. The cast to int needs a numeric Value and truncates
            // fractions.
            get
            {
                int offset = 0;
                for (int i = 0; i < Parameters.Count; i++)
                {
                    if (i >= 0 && i < Styles.Count && Styles[i].IsVisible)
                    {
                        int para = (int)Parameters[i].Value;
                        offset = para > offset ? para : offset;
                    }
                }
                return offset;
            }
        }
    }

    /// <summary>Line widths by style identity; a missing identity reads as null instead of throwing.</summary>
    public class IndicatorParas : Dictionary<string, string>
    {
        /// <summary>
        /// The new indexer hides the base one, so the null-on-missing read only applies through an
        /// IndicatorParas reference; through a Dictionary reference a missing key still throws.
        /// </summary>
        public new string this[string key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }
}
