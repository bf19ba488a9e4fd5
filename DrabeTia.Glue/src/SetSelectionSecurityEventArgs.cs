namespace DrabeTia.Glue
{
    using System;

    using Privotec.Core;

    /// <summary>
    /// 设置默认选中的品种
    /// </summary>
    public class SetSelectionSecurityEventArgs : EventArgs
    {
        /// <summary>
        /// 品种
        /// </summary>
        public Security Security { get; set; }
    }
}
