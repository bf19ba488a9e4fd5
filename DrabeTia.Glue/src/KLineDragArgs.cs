using Avalonia;

namespace DrabeTia.Glue
{
    public class KLineDragArgs
    {
        /// <summary>
        /// 坐标位置
        /// </summary>
        public Point Position { get; set; }

        /// <summary>
        /// 左键是否被按下
        /// </summary>
        public bool IsLeftButtonPressed { get; set; }

        /// <summary>
        /// 事件是否已经被处理
        /// </summary>
        public bool IsHandled { get; set; }

    }
}
