/*
 * A modal prompt that is built once per use and offers Yes and Cancel. The constructor with
 * arguments stores the message, a title (提示 by default) and a result callback, and binds the
 * window to itself. Buttons and the Enter/Escape hot keys all go through ReturnResult.
 * ReturnResult invokes the callback and then closes the window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.Util;
using System;

namespace DrabeTia.Widgets
{
    public class PromptBox : Window, IHotKey
    {
        /// <summary>
        /// Read by the XAML through the self DataContext set below.
        /// </summary>
        public string Message { get; private set; }

        private readonly Action<MessageResult> _selectAction;

        public PromptBox()
        {
            AvaloniaXamlLoader.Load(this);
            this.InitScaling();

            this.RegisterWindowHotKey((sender, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    this.ReturnResult(MessageResult.Cancel);
                }
                else if (e.Key == Key.Enter)
                {
                    this.ReturnResult(MessageResult.Yes);
                }
            }, new HotKeyRegisterPara(Key.Enter), new HotKeyRegisterPara(Key.Escape));
        }

        public PromptBox(string title, string message, Action<MessageResult> action = null) : this()
        {
            Message = message;
            // A null or empty title falls back to 提示.
            Title = string.IsNullOrEmpty(title) ? "提示" : title;
            _selectAction = action;
            DataContext = this;
        }

        private void CancelSelected(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            ReturnResult(MessageResult.Cancel);
        }

        private void YesSelected(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            ReturnResult(MessageResult.Yes);
        }

        private void ReturnResult(MessageResult result)
        {
            _selectAction?.Invoke(result);
            // Close, not Hide, because each prompt instance is used once; closing also completes
            // the awaited ShowDialog in MessageBox.ShowPromptBox.
            Close();
        }
    }
}
