using System;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 指标项数据类（一个属性项数据对应一个属性名和值）
    /// </summary>
    public record BaseStyleItemData
    {


        /// <summary>
        /// 属性名
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 属性值
        /// </summary>
        public Object Value { get; set; }

        /// <summary>
        /// 属性值格式
        /// </summary>
        public ValueFormat ValueFormat { get; set; }

        /// <summary>
        /// 指标值显示颜色
        /// </summary>
        public ValueColor ValueColor { get; set; }

        /// <summary>
        /// 标准值
        /// </summary>
        public Object StandardValue { get; set; }

        /// <summary>
        /// 小数位数
        /// </summary>
        public int Digits { get; set; } = 2;

    }
}
