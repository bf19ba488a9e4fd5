/*
 * Chart settings of the user configuration (the KLineSettings section): the price coordinate of
 * the K-line chart, normal or percentage, which the chart's mask switches. Like MenuConfig, the
 * section is written under its Identity, so one class serves any chart's section.
 */
using System;
using System.Xml.Linq;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 图表设置
    /// </summary>
    public class ChartSettingsConfig : IConfig<XElement>
    {
        private bool _isUpdated;

        public string Identity { get; private set; }

        public CoordinateConfig CoordinateConfig { get; private set; } = new CoordinateConfig();

        public bool IsUpdated
        {
            get => _isUpdated || CoordinateConfig.IsUpdated;
            set => _isUpdated = value;
        }

        public XElement ExportConfig()
        {
            return new XElement(Identity, new XAttribute("Identity", Identity), CoordinateConfig.ExportConfig());
        }

        public void ImportConfig(XElement xe)
        {
            Identity = xe.Attribute("Identity")?.Value ?? xe.Name.LocalName;
            var coordinate = xe.Element("CoordinateConfig");
            if (coordinate != null) CoordinateConfig.ImportConfig(coordinate);
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            ImportConfig(xe_default);
            var coordinate = xe_user?.Element("CoordinateConfig");
            if (coordinate != null) CoordinateConfig.ImportConfig(coordinate);
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            _isUpdated = updated;
            if (method == UpdateMethod.Recursion) CoordinateConfig.UpdatedMarkAs(updated, method);
        }
    }

    /// <summary>
    /// 坐标设置
    /// </summary>
    public class CoordinateConfig : IConfig<XElement>
    {
        private CoordinateStatus _state;

        public CoordinateStatus State
        {
            get => _state;
            set { _state = value; IsUpdated = true; }
        }

        public bool IsUpdated { get; set; }

        public XElement ExportConfig()
        {
            return new XElement("CoordinateConfig", new XAttribute("State", State));
        }

        public void ImportConfig(XElement xe)
        {
            if (Enum.TryParse(xe.Attribute("State")?.Value, out CoordinateStatus state)) _state = state;
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            ImportConfig(xe_user ?? xe_default);
        }

        public void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct)
        {
            IsUpdated = updated;
        }
    }

    /// <summary>
    /// 坐标类型
    /// </summary>
    public enum CoordinateStatus
    {
        /// <summary>
        /// 普通坐标
        /// </summary>
        NormalCoordinate,
        /// <summary>
        /// 百分比坐标
        /// </summary>
        PercentageCoordinate,
    }
}
