/*
 * Code-behind for the search popup that keeps keyboard input in its text box. The constructor
 * subscribes to shared key-down and set-focus events, so outside keystrokes land in the box and
 * focus can be pulled into it. Becoming visible reserves hotkey focus and focuses the box, with
 * one delayed retry. The list's items are made unfocusable, and the close icon gives hotkey focus
 * back.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;

namespace DrabeTia.Widgets
{
    public partial class ElfKeyBoard : PrivotecControl
    {
        private readonly TextBox tb;
       
        public ElfKeyBoard()
        {
            InitializeComponent();
            tb = this.FindControl<TextBox>("ElfInputBox");

            Privotec.Sdk.EventHelper.Instance.KeyDownEvent += UIBaseStaticEventRegistry_KeyDownEvent;

            // Hotkey focus is reserved only when the box is not already focused, so a repeated
            // request while focused does nothing.
            Privotec.Sdk.EventHelper.Instance.SetFocusEvent += () => {
                //switch to tb
                if(!tb.IsFocused)
                {
                    PrivotecHotKeyManager.Instance.ReserveHotKeyFocus();
                    tb.Focus();
                }
            };

            var list = this.FindControl<ListBox>("list");
            list.PropertyChanged += List_PropertyChanged;
            // A press focuses the first focusable control up from the pointer's capture (the elf and the window are, for
            // their hot keys), so a press on a row holds the pointer in the text box until the focus is settled, then
            // gives it back to the row, whose release and double-click follow.
            list.AddHandler(PointerPressedEvent, (_, e) => e.Pointer.Capture(tb), RoutingStrategies.Tunnel);
            list.AddHandler(PointerPressedEvent, (_, e) => e.Pointer.Capture(e.Source as IInputElement), RoutingStrategies.Bubble, true);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            if (change.Property.Name.Equals(nameof(IsVisible)) && change.NewValue is true)
            {
                PrivotecHotKeyManager.Instance.ReserveHotKeyFocus();
                tb?.Focus();

                // Focus may not take right after the visibility change, so after 50 ms the box's
                // focus is checked and, if still missing, retried on the UI thread.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(50);
                    if(!tb.IsFocused)
                    {
                        Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            tb.Focus();
                        });
                    }
                });
            }

            base.OnPropertyChanged(change);
        }

        private void List_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
        {
            // Each time the items source changes, the current item containers (none yet; the rows come
            // later) are made unfocusable; the press handlers above keep a click's focus in the text box.
            if(sender is ListBox lb && e.Property.Name.Equals(nameof(ItemsControl.ItemsSource)))
            {
                var children = lb.GetLogicalChildren();
                foreach(var child in children)
                {
                    if(child is ListBoxItem item)
                    {
                        item.Focusable = false;
                    }
                }
            }
        }

        private void UIBaseStaticEventRegistry_KeyDownEvent(string key)
        {
            // The key text replaces the whole input, and the caret moves to its end: for key "6",
            // Text becomes "6" and CaretIndex 1, so typing continues after it.
            tb.Text = key;
            tb.CaretIndex = tb.Text.Length;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // Every key-up is marked handled after base processing, so it stops at this control.
            e.Handled = true;
        }

        private void CloseClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            PrivotecHotKeyManager.Instance.RecoverHotKeyFocus();
        }
    }
}
