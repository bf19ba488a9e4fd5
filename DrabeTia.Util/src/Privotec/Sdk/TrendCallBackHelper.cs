/*
 * Passes requests between callers and whichever code owns the history trend window. Callers use
 * the Do and Get methods on Instance, and the window side subscribes to the three events. With no
 * subscriber, show and hide do nothing and the visibility query returns false.
 */
using Privotec.Core;

namespace Privotec.Sdk
{
    public class TrendCallBackHelper
    {
        private static readonly TrendCallBackHelper instance = new TrendCallBackHelper();
        /// <summary>
        /// 单一实例
        /// </summary>
        public static TrendCallBackHelper Instance => instance;

        public delegate void ShowHistoryTrendWindowDelegate(Security security, DateTime playDate, List<DateTime> allDates);
        /// <summary>
        /// 显示历史分时窗口事件委托
        /// </summary>
        public event ShowHistoryTrendWindowDelegate HistoryTrendWindow;
        /// <summary>
        /// 显示历史分时窗口
        /// </summary>
        public void DoShowHistoryTrendWindow(Security security, DateTime playDate, List<DateTime> allDates)
        {
            // Handlers run synchronously on the caller's thread.
            HistoryTrendWindow?.Invoke(security, playDate, allDates);
        }

        /// <summary>
        /// 隐藏历史分时窗口回调函数
        /// </summary>
        public delegate void HideHistoryTrendWindowDelegate();
        /// <summary>
        /// 隐藏历史分时窗口事件
        /// </summary>
        public event HideHistoryTrendWindowDelegate HideHistoryTrendWindow;
        /// <summary>
        /// 隐藏历史分时窗口
        /// </summary>
        public void DoHideHistoryTrendWindow()
        {
            HideHistoryTrendWindow?.Invoke();
        }

        /// <summary>
        /// 是否显示历史分时回调函数
        /// </summary>
        public delegate bool IsHistoryTrendWindowVisibleDelegate();
        /// <summary>
        /// 历史分时窗口是否已经显示事件
        /// </summary>
        public event IsHistoryTrendWindowVisibleDelegate IsHistoryTrendWindowVisible;
        /// <summary>
        /// 历史分时窗口是否已经显示
        /// </summary>
        public bool GetHistoryTrendWindowVisible()
        {
            // With more than one subscriber, the multicast delegate returns the result of the last
            // handler.
            return IsHistoryTrendWindowVisible?.Invoke() ?? false;
        }
    }
}
