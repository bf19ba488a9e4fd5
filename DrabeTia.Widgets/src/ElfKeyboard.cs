/*
 * Input pop-up loaded from XAML whose text box mirrors keys reported by a shared event source and
 * takes keyboard focus when asked or when the control becomes visible. Before grabbing focus it
 * reserves hot-key focus in the hot-key manager, and the close click recovers it, so those calls
 * come in pairs. List items are made unfocusable whenever the list's items change, so clicking
 * them does not move focus.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using Privotec.Sdk;
using DrabeTia.UI.Avalonia.Controls;
using System.Threading.Tasks;
using Avalonia.Input;
using Avalonia.Threading;

namespace DrabeTia.Widgets
{
    public class ElfKeyBoard : PrivotecControl
    {
        private readonly TextBox tb;
        public ElfKeyBoard()
        {
            this.InitializeComponent();

            // The lookup needs the XAML loaded by InitializeComponent first, or the text box is
            // not found.
            tb = this.FindControl<TextBox>("ElfInputBox");

            EventHelper.Instance.KeyDownEvent += UIBaseStaticEventRegistry_KeyDownEvent;
            EventHelper.Instance.SetFocusEvent += () =>
            {
                if (!tb.IsFocused)
                {
                    DrabeTia.UI.Avalonia.Input.PrivotecHotKeyManager.Instance.ReserveHotKeyFocus();
                    this.tb.Focus();
                }
            };

            this.FindControl<ListBox>("list").PropertyChanged += this.List_PropertyChanged;
        }

        protected override void OnPropertyChanged<T>(AvaloniaPropertyChangedEventArgs<T> change)
        {
            if(change.Property.Name.Equals("IsVisible"))
            {
                // The value read is the new visibility despite the variable name; only a change to
                // visible acts.
                var oldValue = change.NewValue.Value as bool?;
                if(oldValue==true)
                {
                    //激活热键功能
                    DrabeTia.UI.Avalonia.Input.PrivotecHotKeyManager.Instance.ReserveHotKeyFocus();

                    FocusManager.Instance.Focus(tb);
                    // If the first focus call has not taken after 50 ms, it is retried on the UI
                    // thread.
                    Task.Factory.StartNew(() =>
                    {
                        System.Threading.Thread.Sleep(50);
                        if (!this.tb.IsFocused)
                        {
                            Dispatcher.UIThread.InvokeAsync(() =>
                            {
                                FocusManager.Instance.Focus(tb);
                            }, DispatcherPriority.Normal);
                        }
                    });
                }
            }
            base.OnPropertyChanged(change);
        }

        private void List_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
        {
            // nameof gives "ItemsProperty"; dropping its last 8 characters leaves "Items", the
            // property name matched here.
            if (e.Property.Name.Equals(nameof(ListBox.ItemsProperty).Substring(0, nameof(ListBox.ItemsProperty).Length - 8)))
            {
                foreach (var item in ((ListBox)sender).ItemContainerGenerator.Containers)
                {
                    ((item.ContainerControl as ListBoxItem)!).Focusable = false;
                }
            }
        }

        private void UIBaseStaticEventRegistry_KeyDownEvent(string key)
        {
            this.tb.Text = key;
            // The caret moves to the end so further typing continues after the pushed text.
            this.tb.CaretIndex = this.tb.Text.Length;
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <inheritdoc />
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // Marking key-up handled stops it bubbling to parent controls.
            e.Handled = true;
        }

        #region click event
        private void CloseClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            DrabeTia.UI.Avalonia.Input.PrivotecHotKeyManager.Instance.RecoverHotKeyFocus();
        }
        #endregion
    }
}
