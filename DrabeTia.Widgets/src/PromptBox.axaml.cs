/*
 * Shows a prompt window and reports the user's choice through an optional callback. Both buttons
 * and the Enter and Escape hot keys go through ReturnResult, which invokes the callback and then
 * closes the window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.ViewBase;
using System;
using System.Windows.Input;
using Key = Avalonia.Input.Key;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 提示框
    /// </summary>
    public partial class PromptBox : WindowImplBase, IHotKey
    {
        /// <summary>
        /// Null when no callback was given, in which case ReturnResult only closes.
        /// </summary>
        private readonly Action<MessageResult> _selectAction;

        public string Message { get; private set; }

        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public PromptBox()
        {
            InitializeComponent();
            // 添加快捷键
            this.RegisterWindowHotKey((_, e) => {
                if (e.Key == Key.Escape)
                    ReturnResult(MessageResult.Cancel);
                else if (e.Key == Key.Enter)
                    ReturnResult(MessageResult.Yes);
            }, new HotKeyRegisterPara(Key.Enter), new HotKeyRegisterPara(Key.Escape));
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the hot keys are registered before these
        /// properties are set.
        /// </summary>
        public PromptBox(string title, string message, Action<MessageResult> action = null) : this()
        {
            Message = message;
            // A null or empty title falls back to the default text.
            Title = string.IsNullOrEmpty(title) ? "提示" : title;
            _selectAction = action;
            // The Title and Message bindings in the markup resolve against the window itself.
            DataContext = this;
        }
        private void CancelSelected(object sender, RoutedEventArgs e) => ReturnResult(MessageResult.Cancel);

        private void YesSelected(object sender, RoutedEventArgs e) => ReturnResult(MessageResult.Yes);

        private void ReturnResult(MessageResult result)
        {
            // The callback runs before Close, so it sees the window still open.
            _selectAction?.Invoke(result);
            Close();
        }
    }
}
