/*
 * Builds a floating keypad whose digit and letter keys are shuffled every time the layout is
 * built, and edits whichever TextBox last held focus. SoftKeyboardActivated records that element
 * and its selection range. Each key handler edits the text using that stored range, then
 * ResetFocus gives focus back and collapses both the box's selection and the stored range to the
 * caret. The window's position is the placement window's position plus PixelOffset, raised by the
 * scaled window height. It is recomputed when the offset changes, when the keyboard opens or is
 * resized and when the placement window moves.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Privotec.Core.Protocols;
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.B2BApp.B2BBase
{
    internal partial class SoftKeyboard : Window
    {

        /// <summary>
        /// The setter ignores an equal value and otherwise moves the window at once. Example:
        /// placement at (100, 500), offset (10, -20), height 200, scale 1.5 gives (110, 500 - 20 -
        /// 300) = (110, 180).
        /// </summary>
        public PixelPoint PixelOffset
        {
            get => _pixelOffset;
            set
            {
                if (value.Equals(_pixelOffset)) return;
                _pixelOffset = value;
                Position = GetPosition(placementTargetWindow.Position.X, _pixelOffset.X, placementTargetWindow.Position.Y, _pixelOffset.Y, (int)Bounds.Height);
            }
        }
        /// <summary>
        /// Multiplies the window height in GetPosition. It stays 1 only until a constructor
        /// replaces it.
        /// </summary>
        double _scale = 1;
        private readonly string numList = "0123456789";
        private readonly string engList = "abcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// The window the keyboard is anchored to, fixed for the keyboard's lifetime.
        /// </summary>
        private readonly Window placementTargetWindow;
        private Button funcButtonUpper;
        /// <summary>
        /// Holds only letter keys, so case toggles never touch the digits.
        /// </summary>
        private readonly List<Button> engListBtnList = new List<Button>();
        /// <summary>
        /// Selection indexes are kept here because tapping a key can disturb the box's own
        /// selection. Start may exceed end for a backward selection, and the handlers cover both
        /// orders.
        /// </summary>
        private IInputElement? focusInputElement = null;
        private int startSelectedIndex = 0;
        private int endSelectedIndex = 0;
        private PixelPoint _pixelOffset;
        /// <summary>
        /// Survives InitUI rebuilds, so a new layout keeps the last chosen case.
        /// </summary>
        private bool isUpper = false;

        public SoftKeyboard()
        {
            _scale = DrabeTia.Util.Formulas.GetDpiScale();
            this.InitScaling();
            // This constructor needs a classic desktop lifetime, since it anchors to that
            // lifetime's main window.
            var lifetime = Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime;
            placementTargetWindow = lifetime.MainWindow;
            Init();
        }

        public SoftKeyboard(Window placementWindow)
        {
            _scale = DrabeTia.Util.Formulas.GetDpiScale();
            this.InitScaling();
            this.placementTargetWindow = placementWindow;
            Init();
        }

        /// <summary>
        /// Borderless topmost window sized to its keys; it follows and closes with the placement
        /// window, and records the focused box each time it is activated.
        /// </summary>
        private void Init()
        {
            SystemDecorations = SystemDecorations.None;
            CanResize = false;
            ShowInTaskbar = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            // the login brushes (LoginBrushKey) the keys look up
            Styles.Add(new Avalonia.Markup.Xaml.Styling.StyleInclude((Uri)null) { Source = new Uri("avares://DrabeTia.B2BApp/B2BBase/Theme/Styles/LoginStyles.axaml") });
            Activated += (sender, e) => SoftKeyboardActivated();
            Opened += SoftKeyboard_Opened;
            // The keyboard is sized to its keys only after it opens, so its place is worked out again then.
            SizeChanged += SoftKeyboard_Opened;
            PointerPressed += SoftKeyboard_PointerPressed;
            placementTargetWindow.PositionChanged += MainWindow_PositionChanged;
            placementTargetWindow.Closed += MainWindow_Closed;
        }

        public void InitUI()
        {
            // Each character gets one fresh Guid as its sort key, giving a new random key order on
            // every call. Each character still appears exactly once.
            var rdNUMSList = numList.OrderBy(i => Guid.NewGuid());
            var rdENGSList = engList.OrderBy(i => Guid.NewGuid());

            int defWidth = 35;
            int defHeight = 35;

            int funcWidth = 70;
            int funcHeight = 40;

            // Keys are not focusable, so a tap does not move focus onto the key itself. ResetFocus
            // still restores the target afterwards.
            var funcButtonBack = new Button() { Focusable = false, Width = funcWidth, Height = funcHeight, Content = "退格", FontSize = 14 };
            var funcButtonClear = new Button() { Focusable = false, Width = funcWidth, Height = funcHeight, Content = "清除", FontSize = 14 };
            funcButtonUpper = new Button() { Focusable = false, Width = funcWidth, Height = funcHeight, Content = "大写", FontSize = 14 };
            var funcButtonClose = new Button() { Focusable = false, Width = funcWidth, Height = funcHeight, Content = "关闭", FontSize = 14 };

            funcButtonBack.Click += new EventHandler<Avalonia.Interactivity.RoutedEventArgs>(BackButton_Click);
            funcButtonClear.Click += new EventHandler<Avalonia.Interactivity.RoutedEventArgs>(ClearButton_Click);
            funcButtonUpper.Click += new EventHandler<Avalonia.Interactivity.RoutedEventArgs>(UpperButton_Click);
            funcButtonClose.Click += new EventHandler<Avalonia.Interactivity.RoutedEventArgs>(CloseButton_Click);

            var outmostGrid = new Grid() { Focusable = false, Margin = new Thickness(1) };
            // The fixed 225 px column fits six 35 px keys with 1 px margins on each side (6 × 37 =
            // 222). The 36 keys therefore wrap into six rows. The second column sizes to the
            // function keys.
            outmostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(225, GridUnitType.Pixel) });
            outmostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            var rightGrid = new Grid() { Focusable = false };
            rightGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            rightGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            rightGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            rightGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            Grid.SetRow(funcButtonBack, 0);
            Grid.SetRow(funcButtonClear, 1);
            Grid.SetRow(funcButtonUpper, 2);
            Grid.SetRow(funcButtonClose, 3);
            rightGrid.Children.Add(funcButtonBack);
            rightGrid.Children.Add(funcButtonClear);
            rightGrid.Children.Add(funcButtonUpper);
            rightGrid.Children.Add(funcButtonClose);

            WrapPanel numENGWrapPanel = new WrapPanel() { Focusable = false, Orientation = Orientation.Horizontal };

            foreach (char item in rdNUMSList)
            {
                var tmpbtn = new Button()
                {
                    Focusable = false,
                    Width = defWidth,
                    Height = defHeight,
                    Padding = new Thickness(0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(1),
                    Content = item,
                    FontSize = 14
                };
                // Only digit keys bind their foreground to a dynamic brush resource.
                tmpbtn[!TemplatedControl.ForegroundProperty] = new DynamicResourceExtension(LoginBrushKey.BrushForeground1);

                tmpbtn.Click += new EventHandler<Avalonia.Interactivity.RoutedEventArgs>(Button_Click);
                numENGWrapPanel.Children.Add(tmpbtn);
            }
            // Cleared so repeated InitUI calls do not leave old letter buttons in the toggle list.
            engListBtnList.Clear();
            foreach (char item in rdENGSList)
            {
                var tmpbtn = new Button()
                {
                    Focusable = false,
                    Width = defWidth,
                    Height = defHeight,
                    Padding = new Thickness(0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(1),
                    Content = item,
                    FontSize = 14
                };
                tmpbtn.Click += new EventHandler<Avalonia.Interactivity.RoutedEventArgs>(Button_Click);
                numENGWrapPanel.Children.Add(tmpbtn);
                engListBtnList.Add(tmpbtn);
            }


            // New buttons start lowercase, so the stored case is reapplied, which also sets the
            // toggle key's label.
            if (isUpper)
                EngToUpper();
            else
                EngToLowwer();



            Grid.SetColumn(numENGWrapPanel, 0);
            Grid.SetColumn(rightGrid, 1);
            outmostGrid.Children.Add(numENGWrapPanel);
            outmostGrid.Children.Add(rightGrid);


            var borderMost = new Border();
            borderMost.BorderThickness = new Thickness(0, 1, 1, 1);
            borderMost[!Border.BorderBrushProperty] = new DynamicResourceExtension(LoginBrushKey.BrushLine2);
            borderMost.Child = outmostGrid;
            this.Content = borderMost;
        }

        /// <summary>
        /// Must run while the target still has focus. Every handler acts only on the element
        /// captured here, and does nothing if it is not a TextBox.
        /// </summary>
        private void SoftKeyboardActivated()
        {
            this.focusInputElement = placementTargetWindow.FocusManager?.GetFocusedElement();
            if (this.focusInputElement is TextBox textbox)
            {
                this.startSelectedIndex = textbox.SelectionStart;
                this.endSelectedIndex = textbox.SelectionEnd;
            }
        }

        private void SoftKeyboard_Opened(object sender, EventArgs e)
        {
            // Same formula as the PixelOffset setter, using the placement window's current
            // position.
            Position = GetPosition(placementTargetWindow.Position.X, PixelOffset.X, placementTargetWindow.Position.Y, PixelOffset.Y, (int)Bounds.Height);
        }

        private void SoftKeyboard_PointerPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            ResetFocus();
        }

        private void MainWindow_PositionChanged(object? sender, Avalonia.Controls.PixelPointEventArgs e)
        {
            // Uses the new position carried by the event, so the keyboard follows the moving
            // window.
            Position = GetPosition(e.Point.X, PixelOffset.X, e.Point.Y, PixelOffset.Y, (int)Bounds.Height);
        }

        private void MainWindow_Closed(object? sender, EventArgs e)
        {
            // The keyboard closes together with the window it is tied to.
            Close();
        }

        private void Button_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            try
            {
                if (this.focusInputElement is TextBox textbox)
                {
                    var btn = (sender as Button);
                    // For an empty box the key becomes the whole text and the caret goes to its
                    // end. Any stored selection is ignored.
                    if (string.IsNullOrEmpty(textbox.Text))
                    {
                        textbox.Text = btn.Content.ToString();
                        textbox.CaretIndex = textbox.Text.Length;
                        return;
                    }
                    // With no selection the character is inserted at the caret and the caret
                    // advances. Example: "ab" with caret 1 and key x gives "axb" with caret 2.
                    if (this.startSelectedIndex == this.endSelectedIndex)
                    {
                        textbox.Text = textbox.Text.Insert(textbox.CaretIndex, btn.Content.ToString());
                        textbox.CaretIndex++;
                    }
                    else if (this.startSelectedIndex < this.endSelectedIndex)
                    {
                        // A forward selection is replaced by the character and the caret lands
                        // just after it. Example: "abcd" with start 1 and end 3 and key x gives
                        // "axd" with caret 2.
                        textbox.Text = textbox.Text.Remove(this.startSelectedIndex, this.endSelectedIndex - this.startSelectedIndex).Insert(this.startSelectedIndex, btn.Content.ToString());
                        textbox.CaretIndex = this.startSelectedIndex + 1;
                    }
                    else
                    {
                        // A backward selection is handled the same way with the bounds swapped, so
                        // end is the lower index.
                        textbox.Text = textbox.Text.Remove(this.endSelectedIndex, this.startSelectedIndex - this.endSelectedIndex).Insert(this.endSelectedIndex, btn.Content.ToString());
                        textbox.CaretIndex = this.endSelectedIndex + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. The finally block still restores focus and
                // collapses the selection.
                Logger.Warning("软键盘 Button_Click 报错: " + ex.Message, true);
            }
            finally
            {
                this.ResetFocus();
            }
        }

        private void BackButton_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            try
            {
                if (this.focusInputElement is TextBox textbox)
                {
                    if (string.IsNullOrEmpty(textbox.Text))
                        return;
                    if (this.startSelectedIndex == this.endSelectedIndex)
                    {
                        // With no selection the character before the caret is removed.
                        var caretIndex = textbox.CaretIndex;
                        textbox.Text = textbox.Text.Remove(caretIndex - 1, 1);
                        textbox.CaretIndex = caretIndex - 1;
                    }
                    else if (this.startSelectedIndex < this.endSelectedIndex)
                    {
                        // A forward selection is deleted and the caret moves to its lower bound.
                        textbox.Text = textbox.Text.Remove(this.startSelectedIndex, this.endSelectedIndex - this.startSelectedIndex);
                        textbox.CaretIndex = this.startSelectedIndex;
                    }
                    else
                    {
                        // A backward selection is deleted using end as the lower bound.
                        textbox.Text = textbox.Text.Remove(this.endSelectedIndex, this.startSelectedIndex - this.endSelectedIndex);
                        textbox.CaretIndex = this.endSelectedIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warning("软键盘 BackButton_Click 报错: " + ex.Message, true);
            }
            finally
            {
                this.ResetFocus();
            }

        }

        private void ClearButton_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            if (this.focusInputElement is TextBox textbox)
            {
                // Empties the text whatever the selection. ResetFocus then collapses the stored
                // range to the caret.
                textbox.Text = string.Empty;
            }
            this.ResetFocus();
        }

        private void UpperButton_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            // Toggles based on the stored flag. The helper called updates the flag and the toggle
            // key's label.
            if (isUpper)
                EngToLowwer();
            else
                EngToUpper();
            this.ResetFocus();
        }

        private void CloseButton_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            // Hides instead of closing, so the same window and its shuffled layout can be shown
            // again.
            this.Hide();
            this.ResetFocus();
        }
        private void EngToLowwer()
        {
            foreach (var item in engListBtnList)
            {
                // Rewrites each label's text. After the first toggle the content is a string
                // rather than the original char.
                item.Content = item.Content.ToString().ToLower();
            }
            // The toggle key always shows the opposite of the current case.
            funcButtonUpper.Content = "大写";

            isUpper = false;
        }
        private void EngToUpper()
        {
            foreach (var item in engListBtnList)
            {
                // Mirrors EngToLowwer. Uppercasing changes only the letters' display and the
                // character later typed.
                item.Content = item.Content.ToString().ToUpper();
            }

            funcButtonUpper.Content = "小写";
            isUpper = true;
        }

        private void ResetFocus()
        {
            try
            {
                // Refocuses only when focus has actually moved away from the captured element.
                if (this.focusInputElement != null && placementTargetWindow.FocusManager?.GetFocusedElement() != this.focusInputElement)
                    this.focusInputElement.Focus(NavigationMethod.Unspecified, KeyModifiers.None);
                if (this.focusInputElement is TextBox textbox)
                {
                    // The chained assignment collapses both the box's selection and the stored
                    // indexes to the caret. The next key press therefore inserts at the caret
                    // instead of replacing an old range.
                    textbox.SelectionStart = this.startSelectedIndex = textbox.CaretIndex;
                    textbox.SelectionEnd = this.endSelectedIndex = textbox.CaretIndex;
                }
            }
            catch (Exception ex)
            {
                // Focus errors are logged and swallowed, so a failed refocus never escapes a key
                // handler.
                Logger.Warning("软键盘 ResetFocus 报错: " + ex.Message, true);
            }
        }

        private PixelPoint GetPosition(int x, int offsetx, int y, int offsety, int height)
        {
            // The window's bottom edge sits at the anchor point (placement position plus offset).
            // The height from Bounds is scaled by _scale before it is subtracted from the pixel
            // coordinates.
            return new PixelPoint(x + offsetx, y + offsety - (int)(height * _scale));
        }
    }
}
