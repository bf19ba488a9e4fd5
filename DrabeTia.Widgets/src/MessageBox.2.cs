/*
 * Offers two static entry points for dialogs. One reuses a single lazily created ConfirmBox and
 * reports the result through a callback. The other builds a fresh PromptBox for each call and
 * returns the result as an awaitable value.
 */
using Avalonia.Controls;
using System;
using System.Threading.Tasks;

namespace DrabeTia.Widgets
{
    public static class MessageBox
    {
        /// <summary>
        /// Created on first use and shared by every ShowConfirmBox call, so overlapping calls reuse
        /// one window.
        /// </summary>
        private static Lazy<ConfirmBox> _confirm = new Lazy<ConfirmBox>(() => new ConfirmBox());

        /// <summary>
        /// 通用弹窗
        /// </summary>
        public static void ShowConfirmBox(string message, Action<MessageResult> action = null, string title = null, bool isShowSubTitle = true, Window parent = null)
        {
            _confirm.Value.ShowDialog(title, message, action, isShowSubTitle, parent);
        }

        public static async Task<MessageResult> ShowPromptBox(string message, string title = null, Window parent = null)
        {
            // This stays Unknown if the prompt is closed without pressing a button or hot key.
            MessageResult result = MessageResult.Unknown;
            var box = new PromptBox(title, message, r => result = r);
            if (parent == null)
            { parent = (Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow; }
            // The wait lasts until PromptBox closes itself in ReturnResult; by then the lambda has
            // written the chosen result.
            await box.ShowDialog(parent);
            return result;
        }
    }
}
