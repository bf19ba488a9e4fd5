/*
 * Carries one chart drag step: the mouse position, whether the left button is down, and an
 * IsHandled flag, false by default, for marking the step consumed.
 */
using Avalonia;

namespace DrabeTia.Glue
{
    public class KLineDragArgs
    {
        /// <summary>
        /// 当前鼠标位置
        /// </summary>
        public Point Position { get; set; }
        /// <summary>
        /// 左键是否点击
        /// </summary>
        public bool IsLeftButtonPressed { get; set; }
        /// <summary>
        /// 操作是否已经执行过
        /// </summary>
        public bool IsHandled { get; set; } = false;
    }
}
