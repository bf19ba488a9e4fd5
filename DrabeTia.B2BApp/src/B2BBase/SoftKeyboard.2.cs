/*
 * Implements an on-screen keyboard window that types into whichever TextBox had focus in the
 * window it is attached to. InitUI builds the layout, with the digits and letters in a new random
 * order on each call, plus four function keys. SoftKeyboardActivated records the focused element
 * and its selection range. Each key handler then edits that TextBox's text at the recorded range
 * and ends with ResetFocus, which refocuses the TextBox and collapses the stored range to the
 * caret. The window's position follows the placement window: it is that window's position plus
 * PixelOffset, raised by the keyboard's own height.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Privotec.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.B2BApp.B2BBase
{
    /// <summary>
    /// 系统软键盘
    /// </summary>
    internal partial class SoftKeyboard : Window
    {
        /// <summary>
        /// Window the keyboard is positioned against and follows; fixed at construction.
        /// </summary>
        readonly Window placementTargetWindow;
        /// <summary>
        /// Source characters for the key buttons; InitUI shuffles both strings on every call.
        /// </summary>
        readonly string numList = "0123456789";
        readonly string engList = "abcdefghijklmnopqrstuvwxyz";
        /// <summary>
        /// 字母按键list
        /// </summary>
        readonly List<Button> engListBtnList = new List<Button>();
        /// <summary>
        /// Kept as a field because EngToUpper and EngToLowwer relabel it, so InitUI must create it
        /// before either of them runs.
        /// </summary>
        Button funcButtonUpper;
        /// <summary>
        /// 获取焦点的InputElement
        /// </summary>
        IInputElement focusInputElement;
        /// <summary>
        /// 获取焦点的InputElement的当前光标位置
        /// </summary>
        int startSelectedIndex;
        /// <summary>
        /// When the selection was made backwards, this can be smaller than startSelectedIndex; the
        /// edit handlers check for that case.
        /// </summary>
        int endSelectedIndex;

        /// <summary>
        /// Offset of the keyboard's bottom-left corner from the placement window's origin; Position
        /// subtracts Bounds.Height so the keyboard sits above this point.
        /// </summary>
        private PixelPoint _pixelOffset;
        /// <summary>
        /// 获取或设置键盘相对于placementTargetWindow主窗体的位置偏移
        /// </summary>
        public PixelPoint PixelOffset
        {
            get => _pixelOffset;
            set
            {
                // Setting the same offset again returns early and does not reposition. For
                // example, window at (100,200), offset (0,600) and height 250 give Position
                // (100,550).
                if (value.Equals(_pixelOffset))
                    return;
                _pixelOffset = value;
                Position = new PixelPoint(placementTargetWindow.Position.X + _pixelOffset.X,
                                          placementTargetWindow.Position.Y + _pixelOffset.Y - (int)Bounds.Height);
            }
        }

        /// <summary>
        /// 当前大小写状态 true 大写 false 小写
        /// </summary>
        bool isUpper;

        /// <summary>
        /// 构造软键盘
        /// </summary>
        public SoftKeyboard()
        {
            // The `as` cast yields null under any lifetime other than classic desktop, so the next
            // line needs a desktop application.
            var lifetime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            placementTargetWindow = lifetime.MainWindow;
            Init();
        }

        /// <summary>
        /// 构造软键盘
        /// </summary>
        /// <param name="placementWindow">依附的窗体</param>
        public SoftKeyboard(Window placementWindow)
        {
            // Both constructors set the placement window before Init, so anything Init does can
            // rely on it.
            this.placementTargetWindow = placementWindow;
            Init();
        }

        /// <summary>
        /// 初始化软键盘UI
        /// </summary>
        public void InitUI()
        {
            //随机
            var numListIOrderby = numList.ToList().OrderBy(i => Guid.NewGuid());
            // Ordering by a fresh Guid per element shuffles the keys, so each InitUI call produces
            // a new layout.
            var engListIOrderby = engList.ToList().OrderBy(i => Guid.NewGuid());

            // Each key is 35×35 plus a 1 px margin on every side, so it takes 37 px. In a 225 px
            // column that fits 6 keys per row (222 px), which puts the 36 keys in 6 rows.
            var textWidth = 35;
            var textHeight = 35;
            var btnWidth = textWidth * 2;
            var btnHeight = 40;

            //退格键
            var backButton = new Button()
            {
                Focusable = false,
                Content = "退格",
                Width = btnWidth,
                Height = btnHeight,
                FontSize = 14
            };
            //清除键
            var clearButton = new Button()
            {
                Focusable = false,
                Content = "清除",
                Width = btnWidth,
                Height = btnHeight,
                FontSize = 14
            };
            //大小写键
            funcButtonUpper = new Button()
            {
                Focusable = false,
                Content = "大写",
                Width = btnWidth,
                Height = btnHeight,
                FontSize = 14
            };
            //关闭键
            var closebutton = new Button()
            {
                Focusable = false,
                Content = "关闭",
                Width = btnWidth,
                Height = btnHeight,
                FontSize = 14
            };

            //绑定按钮点击事件
            backButton.Tapped += BackButton_Click;
            // Tapped is used on every button, and all buttons are non-focusable, so tapping a key
            // never takes focus from the target TextBox itself.
            clearButton.Tapped += ClearButton_Click;
            funcButtonUpper.Tapped += UpperButton_Click;
            closebutton.Tapped += CloseButton_Click;

            //最外层的Grid分两栏布局
            Grid gridMain = new Grid()
            {
                Focusable = false,
                Margin = new Thickness(1)
            };
            // Column 0 has a fixed 225 px width and holds the WrapPanel of character keys; column
            // 1 sizes to the function-key grid.
            gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(225, GridUnitType.Pixel)});
            gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto)});

            //左边的一栏放退格清除 大小写和关闭按钮
            Grid gridSpecialKay = new Grid()
            {
                Focusable = false
            };

            // Four equal star rows stack backspace, clear, case toggle and close from top to
            // bottom.
            gridSpecialKay.RowDefinitions.Add(new RowDefinition(1, GridUnitType.Star));
            gridSpecialKay.RowDefinitions.Add(new RowDefinition(1, GridUnitType.Star));
            gridSpecialKay.RowDefinitions.Add(new RowDefinition(1, GridUnitType.Star));
            gridSpecialKay.RowDefinitions.Add(new RowDefinition(1, GridUnitType.Star));

            Grid.SetRow(backButton, 0);
            Grid.SetRow(clearButton, 1);
            Grid.SetRow(funcButtonUpper, 2);
            Grid.SetRow(closebutton, 3);

            gridSpecialKay.Children.Add(backButton);
            gridSpecialKay.Children.Add(clearButton);
            gridSpecialKay.Children.Add(funcButtonUpper);
            gridSpecialKay.Children.Add(closebutton);

            //右边的一栏放数字和字母
            WrapPanel wrapPanel = new WrapPanel()
            {
                Focusable = false,
                Orientation = Orientation.Horizontal
            };

            //随机数
            foreach (var item in numListIOrderby)
            {
                // Content is the char itself. Button_Click inserts Content.ToString(), so the
                // label is exactly what gets typed.
                Button b = new Button()
                {
                    Focusable = false,
                    Content = item,
                    Width = textWidth,
                    Height = textHeight,
                    Padding = new Thickness(0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(1),
                    [!Button.ForegroundProperty] = new DynamicResourceExtension(LoginBrushKey.BrushForeground1),
                    FontSize = 14
                };
                // Only the digit keys bind Foreground to a dynamic theme resource; the letter keys
                // keep the default.
                b.Tapped += Button_Click;
                wrapPanel.Children.Add(b);
            }
            // Cleared so that rebuilding the UI does not leave old letter buttons in the list that
            // the case toggles walk.
            engListBtnList.Clear();
            foreach (var item in engListIOrderby)
            {
                Button b = new Button()
                {
                    Focusable = false,
                    Content = item,
                    Width = textWidth,
                    Height = textHeight,
                    Padding = new Thickness(0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(1),
                    FontSize = 14
                };
                // Letters are also kept in engListBtnList so the case toggle can relabel them.
                // After this loop, the current isUpper state is applied to the fresh buttons.
                b.Tapped += Button_Click;
                wrapPanel.Children.Add(b);
                //保存字母按键
                engListBtnList.Add(b);
            }
            //刷新大小写的显示
            if (isUpper)
                EngToUpper();
            else
                EngToLowwer();

            //最外层的Grid分两栏布局
            Grid.SetColumn(wrapPanel, 0);
            // Function keys go in the auto column to the right of the character keys.
            Grid.SetColumn(gridSpecialKay, 1);
            gridMain.Children.Add(wrapPanel);
            gridMain.Children.Add(gridSpecialKay);

            // The left border thickness is 0, so only the top, right and bottom edges are drawn.
            Border border = new Border
            {
                BorderThickness = new Thickness(0, 1, 1, 1),
                [!Border.BorderBrushProperty] = new DynamicResourceExtension(LoginBrushKey.BrushLine2),
                Child = gridMain
            };
            // Replaces the window's whole content, so calling InitUI again discards the previous
            // key set.
            Content = border;
        }

        /// <summary>
        /// 获取焦点的InputElement
        /// </summary>
        private void SoftKeyboardActivated()
        {
            //因为软键盘激活的话 应用程序会激活最后一个窗口 所以从顶动焦点管理窗口那里拿到的是最后一个窗口的InputElement
            //因为软键盘一激活 InputElement会变成软键盘里的对象  
            //需要把InputElement替换回原来应用程序里的对象 软键盘的事件才会起作用
            focusInputElement = FocusManager.Instance.Current;
            // Selection is read only when the focused element is a TextBox. Otherwise the key
            // handlers' casts give null and they do nothing.
            if (focusInputElement is TextBox focusTextbox)
            {
                startSelectedIndex = focusTextbox.SelectionStart;
                endSelectedIndex = focusTextbox.SelectionEnd;
            }
        }

        /// <summary>
        /// Same placement formula as the PixelOffset setter, applied when the window opens, once
        /// Bounds.Height is known.
        /// </summary>
        private void SoftKeyboard_Opened(object sender, EventArgs e)
        {
            Position = new PixelPoint(placementTargetWindow.Position.X + PixelOffset.X,
                                      placementTargetWindow.Position.Y + PixelOffset.Y - (int)Bounds.Height);
        }

        private void SoftKeyboard_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            //拖动软键盘自己的时候 松开鼠标 软键盘模型空间内FocusManager.Instance.Current会被修改 ，需要恢复原来的状态
            ResetFocus();
        }

        /// <summary>
        /// 主窗口的位置变化时跟着移动
        /// </summary>
        private void MainWindow_PositionChanged(object sender, PixelPointEventArgs e)
        {
            // Uses the placement window's new point from the event, so the keyboard keeps the same
            // relative spot while that window is dragged.
            Position = new PixelPoint(e.Point.X + PixelOffset.X,
                                      e.Point.Y + PixelOffset.Y - (int)Bounds.Height);
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // Closes rather than hides, so the keyboard's lifetime ends with the window it is
            // attached to.
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The target is the element recorded earlier, not the current focus, because focus
                // may have moved into the keyboard.
                var focustextbox = focusInputElement as TextBox;
                if (focustextbox != null)
                {
                    Button buttonClick = sender as Button;
                    // For empty text the key becomes the whole text, with the caret at its end,
                    // whatever the stored range says.
                    if (string.IsNullOrEmpty(focustextbox.Text))
                    {
                        focustextbox.Text = buttonClick.Content.ToString();
                        focustextbox.CaretIndex = focustextbox.Text.Length;
                        return;
                    }
                    //没有选中
                    if (startSelectedIndex == endSelectedIndex)
                    {
                        // With no stored selection, inserts at the TextBox's live CaretIndex and
                        // advances the caret past the new character.
                        focustextbox.Text = focustextbox.Text.Insert(focustextbox.CaretIndex,
                                    buttonClick.Content.ToString());
                        //光标向前移动
                        focustextbox.CaretIndex++;
                        return;
                    }
                    //向前选中
                    else if (startSelectedIndex < endSelectedIndex)
                    {
                        // Forward selection: the range is replaced by the key. For example,
                        // "abcdef" with range 1..4 and key x gives "axef" with the caret at 2.
                        focustextbox.Text = focustextbox.Text.Remove(startSelectedIndex, endSelectedIndex - startSelectedIndex)
                            .Insert(startSelectedIndex, buttonClick.Content.ToString());
                        //光标选择后面的值
                        focustextbox.CaretIndex = startSelectedIndex + 1;
                    }
                    //向后选中
                    else
                    {
                        // Backward selection: same replacement, with the smaller end index as the
                        // start.
                        focustextbox.Text = focustextbox.Text.Remove(endSelectedIndex, startSelectedIndex - endSelectedIndex)
                            .Insert(endSelectedIndex, buttonClick.Content.ToString());
                        //光标选择后面的值
                        focustextbox.CaretIndex = endSelectedIndex + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the edit is logged as a warning instead of propagating out
                // of the tap handler.
                Logger.Warning("软键盘 Button_Click 报错: " + ex.Message, true);
            }
            finally
            {
                // Runs on every path, including the early returns, so focus and the collapsed
                // range are restored after each key.
                ResetFocus();
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same target resolution as for character keys; nothing happens unless the
                // recorded element is a TextBox.
                var focustextbox = focusInputElement as TextBox;
                if (focustextbox != null)
                {
                    if (string.IsNullOrEmpty(focustextbox.Text))
                    {
                        // Returns early on empty text; the finally block still calls ResetFocus.
                        return;
                    }
                    //没有选中
                    if (startSelectedIndex == endSelectedIndex)
                    {
                        //没有选中的情况下 移除的是光标前面的值
                        focustextbox.Text = focustextbox.Text.Remove(focustextbox.CaretIndex - 1, 1);
                        // Steps the caret back one while it is still inside the shortened text,
                        // and otherwise clamps it to the new end.
                        focustextbox.CaretIndex = (focustextbox.Text.Length > focustextbox.CaretIndex) ? --focustextbox.CaretIndex : focustextbox.Text.Length;
                        return;
                    }
                    //选中向前
                    else if (startSelectedIndex < endSelectedIndex)
                    {
                        // With a selection, backspace deletes the selected span and leaves the
                        // caret where it began.
                        focustextbox.Text = focustextbox.Text.Remove(startSelectedIndex, endSelectedIndex - startSelectedIndex);
                        //光标选择前面的值
                        focustextbox.CaretIndex = startSelectedIndex;
                    }
                    //选中向后
                    else
                    {
                        focustextbox.Text = focustextbox.Text.Remove(endSelectedIndex, startSelectedIndex - endSelectedIndex);
                        //光标选择前面的值
                        focustextbox.CaretIndex = endSelectedIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and focus restoration still runs in the finally
                // block.
                Logger.Warning("软键盘 BackButton_Click 报错: " + ex.Message, true);
            }
            finally
            {
                ResetFocus();
            }
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears the text with no try/catch. The stored range is reset afterwards by
            // ResetFocus, using the TextBox's CaretIndex.
            var focustextbox = focusInputElement as TextBox;
            if (focustextbox != null)
            {
                // Only the text is set here; the caret position afterwards is left to the TextBox.
                focustextbox.Text = string.Empty;
            }
            ResetFocus();
        }

        private void UpperButton_Click(object sender, RoutedEventArgs e)
        {
            // Flips the case of every letter key and relabels the toggle, which in turn flips
            // isUpper.
            if (isUpper)
                EngToLowwer();
            else
                EngToUpper();
            ResetFocus();
        }

        /// <summary>
        /// 软键盘关闭
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Hides instead of closing, so the same window, its keys and recorded target can be
            // shown again.
            this.Hide();
            ResetFocus();
        }

        /// <summary>
        /// 英文改小写
        /// </summary>
        private void EngToLowwer()
        {
            // The first pass turns each char Content into a string; case changes apply only to
            // letter keys, never to digits.
            foreach (var item in engListBtnList)
            {
                item.Content = item.Content.ToString().ToLower();
            }
            // The toggle label names the mode a tap will switch to, not the current mode.
            funcButtonUpper.Content = "大写";
            isUpper = false;
        }

        /// <summary>
        /// 英文改大写
        /// </summary>
        private void EngToUpper()
        {
            foreach (var item in engListBtnList)
            {
                item.Content = item.Content.ToString().ToUpper();
            }
            // Upper case is shown, so the toggle now offers lower case.
            funcButtonUpper.Content = "小写";
            isUpper = true;
        }

        /// <summary>
        /// 恢复焦点获取的对象
        /// </summary>
        private void ResetFocus()
        {
            try
            {
                // Refocuses only when focus has actually moved, for example into the keyboard
                // after a tap or drag.
                if (focusInputElement != null && FocusManager.Instance.Current != focusInputElement)
                {
                    FocusManager.Instance.Focus(focusInputElement);
                }
                if (focusInputElement is TextBox focusTextbox)
                {
                    // Collapses the TextBox selection to the caret and stores that index in both
                    // fields. The next key is then treated as "no selection" until
                    // SoftKeyboardActivated records a new range.
                    focusTextbox.SelectionStart = startSelectedIndex = focusTextbox.CaretIndex;
                    focusTextbox.SelectionEnd = endSelectedIndex = focusTextbox.CaretIndex;
                }
            }
            catch (Exception ex)
            {
                // A failure while restoring focus is logged and does not escape to the calling
                // handler.
                Logger.Warning("软键盘 ResetFocus 报错: " + ex.Message, true);
            }
        }
    }
}
