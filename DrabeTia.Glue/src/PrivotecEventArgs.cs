/*
 * Two event-argument types: a mouse move's sender and pointer, and a tag-button click's panel name
 * and security.
 */
using System;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 鼠标移动EventArg
    /// </summary>
    public class MouseMoveHandlerArgs : EventArgs
    {
        public Object sender { get; set; }
        public Object Pointer { get; set; }
    }


    /// <summary>
    /// 标签按钮点击EventArg
    /// </summary>
    public class PrivotecTagButtonClickHandlerArgs : EventArgs
    {
        public string PanelName { get; set; }
        public Privotec.Core.Security Security { get; set; }
    }
}
