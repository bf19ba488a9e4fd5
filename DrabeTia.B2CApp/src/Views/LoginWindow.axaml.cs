/*
 * Shows a draggable login window bound to its own LoginViewModel, with Alt+Shift+F12 registered
 * globally to open the debug window and Enter inside the window calling the view model's hotkey
 * login. InitToolTip looks up four icon buttons by name and maps each to a Border named after it
 * with "Tip" appended. The pointer enter and exit handlers use that map to show or hide the
 * matching Border. Buttons missing from the markup are skipped entirely, and a button without a
 * tip Border still gets both handlers, which then do nothing.
 */
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using DrabeTia.Util;
using DrabeTia.Page.Controller;
using Avalonia.Media.Transformation;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using DrabeTia.UI.Avalonia.Input;
using static Privotec.Core.Protocols.Logger;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.B2CApp.ViewModels;
using System.Net.NetworkInformation;
using System.Collections.Concurrent;
using Avalonia.LogicalTree;

namespace DrabeTia.B2CApp.Views
{
    public partial class LoginWindow : Window,IHotKey
    {
        /// <summary>
        /// Holds only the buttons whose "Tip" Border was found; the hover handlers rely on this to
        /// decide whether there is anything to show or hide.
        /// </summary>
        private Dictionary<PrivotecEllipseIcon, Border> DicButtonToBorder = new Dictionary<PrivotecEllipseIcon, Border>();
        public LoginWindow()
        {
            InitializeComponent();
            this.InitScaling();
            var data = new LoginViewModel();
            this.DataContext = data;
            this.PointerPressed += LoginWindow_PointerPressed;
            this.RegisterGlobalHotKey(Key.F12, (_, _) => MainController.Instance.OpenDebugWindow(), KeyModifiers.Alt | KeyModifiers.Shift);
            // The DataContext is cast on each press, so if it is ever replaced by something other
            // than a LoginViewModel, Enter silently does nothing.
            this.RegisterWindowHotKey(Key.Enter, (_, _) =>
            {
                (this.DataContext as LoginViewModel)?.HotKeyLogin();
            });
            InitToolTip();
        }

        private void LoginWindow_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // Any press that reaches this handler starts a system window move, which lets the user
            // drag the window from any point.
            this.BeginMoveDrag(e);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);           
        }

        /// <summary>
        /// 设置登录按钮的提示信息
        /// </summary>
        private void InitToolTip()
        {
            string[] nameList = { "wxButton", "qqButton", "weiboButton", "guestButton" };
            foreach (var item in nameList)
            {
                PrivotecEllipseIcon btn = this.FindControl<PrivotecEllipseIcon>(item);
                if (btn != null)
                {
                    btn.PointerEntered += PrivotecEllipseIcon_PointerEnter;
                    btn.PointerExited += PrivotecEllipseIcon_PointerLeave;
                    btn.Tag = item;
                    // For example, "qqButton" looks up a Border named "qqButtonTip".
                    Border tBorder = this.FindControl<Border>(item + "Tip");
                    if (tBorder != null)
                    {
                        // Indexer assignment instead of Add, so calling this again overwrites the
                        // entries rather than throwing on duplicate keys.
                        DicButtonToBorder[btn] = tBorder;
                    }
                }
            }
        }

        private void PrivotecEllipseIcon_PointerEnter(object sender, PointerEventArgs e)
        {
            var btn = sender as PrivotecEllipseIcon;
            // Guards against the handler being attached to a control of another type.
            if (btn == null)
            {
                return;
            }
            Border tBorder;
            if(DicButtonToBorder.TryGetValue(btn, out tBorder))
            {
                // The Border is found once at setup, so hovering only toggles its visibility and
                // never searches the tree again.
                tBorder.IsVisible = true;
            }
        }
        private void PrivotecEllipseIcon_PointerLeave(object sender, PointerEventArgs e)
        {
            var btn = sender as PrivotecEllipseIcon;
            if (btn == null)
            {
                return;
            }
            Border tBorder;
            if (DicButtonToBorder.TryGetValue(btn, out tBorder))
            {
                tBorder.IsVisible = false;
            }
        }
    }
}
