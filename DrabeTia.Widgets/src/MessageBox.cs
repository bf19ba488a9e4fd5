/*
 * Shows two dialogs: one lazily built confirmation box, reused for every call, which reports
 * through a callback; and a new prompt box for each call, shown modally and awaited, whose
 * callback answer is returned.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public static class MessageBox
    {
        public static void ShowConfirmBox(string message, Action<MessageResult>? action = null, string? title = null,bool isShowSubTitle=true, Window? parent = null)
        {
            _confirm.Value.ShowDialog(title, message, action,isShowSubTitle, parent);
        }

        /// <summary>
        /// Built on first use, then shared by all later confirm calls.
        /// </summary>
        private static Lazy<ConfirmBox> _confirm = new(() => new ConfirmBox());

        public static async Task<MessageResult> ShowPromptBox(string message, string? title = null, Window? parent = null)
        {
            // Stays Unknown if the callback never runs before the dialog closes.
            var result = MessageResult.Unknown;
            var view=new PromptBox(title, message, r =>
            {
                result = r;
            });
            parent ??= (Avalonia.Application.Current!.ApplicationLifetime! as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow;
            await view.ShowDialog(parent);
            return result;
        }
    }
}
