/*
 * Models one drawable line of an indicator: its identity, display name, visibility, stroke
 * thickness and stroke colour. Every setter raises IsUpdated. The XML round trip writes with
 * XAttribute and reads back with an exact "true" test for visibility and an invariant-culture
 * parse for thickness. ImportConfig goes through the setters and so flags the style.
 * ImportMergedConfig writes the fields directly and leaves the flag unchanged.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    public class IndicatorStyle : IConfig<XElement>
    {
        public bool IsUpdated { get; set; } = false;
        private string _identity;
        /// <summary>
        /// 标识符，对应指标中发送过来的数据项名称，为空或者找不到对应的数据项的话，绘制图表将会报错记录错误日志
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

        private bool _isVisible;
        /// <summary>
        /// 是否可视，不可视的项目不绘制
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                IsUpdated = true;
            }
        }

        private string _name;
        /// <summary>
        /// 显示名称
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
                IsUpdated = true;
            }
        }

        private double _strokeThickness;
        /// <summary>
        /// 绘图线粗
        /// </summary>
        public double StrokeThickness
        {
            get
            {
                return _strokeThickness;
            }
            set
            {
                _strokeThickness = value;
                IsUpdated = true;
            }
        }

        private string _strokeColor;
        /// <summary>
        /// 绘图颜色
        /// </summary>
        public string StrokeColor
        {
            get
            {
                return _strokeColor;
            }
            set
            {
                _strokeColor = value;
                IsUpdated = true;
            }
        }
        /// <summary>
        /// XAttribute writes the bool as lowercase "true" or "false" and the double in invariant
        /// form, which ImportConfig parses back. A null Identity, Name or StrokeColor throws.
        /// </summary>
        public  virtual XElement ExportConfig()
        {
            return new XElement("IndicatorStyle",
                    new XAttribute("Identity", Identity),
                    new XAttribute("Name", Name),
                    new XAttribute("IsVisible", IsVisible),
                    new XAttribute("StrokeThickness", StrokeThickness),
                    new XAttribute("StrokeColor", StrokeColor));
        }

        public virtual void ImportConfig(XElement xe)
        {
           // These lines assign through the setters, unlike the other imports, so loading a style
           // leaves IsUpdated true.
           Identity = xe.Attribute("Identity").Value;
           Name = xe.Attribute("Name").Value;
           // The match is exact and case-sensitive: "True" or "1" reads as not visible.
           IsVisible = xe.Attribute("IsVisible").Value =="true" ;
           // The text is parsed with the invariant culture, so "1.5" is 1.5 whatever the machine
           // culture is; text that is not a number throws FormatException.
           StrokeThickness = Convert.ToDouble(xe.Attribute("StrokeThickness").Value, CultureInfo.InvariantCulture);
           StrokeColor = xe.Attribute("StrokeColor").Value;
        }

        public virtual void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            // A null user element falls back to a plain import of the default. With a null
            // default, each attribute the user element lacks throws.
            if (xe_user == null) { ImportConfig(xe_default); return; }

            // These lines write the fields directly, so unlike ImportConfig a merged load does not
            // raise IsUpdated.
            _identity = (xe_user.Attribute("Identity") ?? xe_default.Attribute("Identity")).Value;
            _name = (xe_user.Attribute("Name") ?? xe_default.Attribute("Name")).Value;
            _isVisible = (xe_user.Attribute("IsVisible") ?? xe_default.Attribute("IsVisible")).Value == "true";
            _strokeThickness = Convert.ToDouble((xe_user.Attribute("StrokeThickness") ?? xe_default.Attribute("StrokeThickness")).Value, CultureInfo.InvariantCulture);
            _strokeColor = (xe_user.Attribute("StrokeColor") ?? xe_default.Attribute("StrokeColor")).Value;
        }

        /// <summary>
        /// 将状态设置为已经修改或者未修改
        /// </summary>
        /// <param name="updated"></param>
        /// <param name="method">是否递归修改所有参数、样式</param>
        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            // method is ignored, since a style has no children.
            IsUpdated = updated;
        }
    }
}
