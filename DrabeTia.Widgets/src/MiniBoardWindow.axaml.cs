/*
 * Hosts the watch-assist panel in a borderless, topmost, resizable window and ties that panel's
 * data refresh to whether the window is shown. Opening the window starts refresh on every
 * PrivotecControl among its visual children. The close icon hides the window and stops them again,
 * so the window object and the panel's DataContext are kept between uses. Because the frame has no
 * system decorations, the window is moved by dragging its title bar.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Privotec.Core;
using Privotec.Util;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.ViewBase;
using Avalonia.Platform;
using ReactiveUI;
using Privotec.Cbas;
using Avalonia.Media.Imaging;
using Avalonia.Controls.Primitives;

namespace DrabeTia.Widgets
{
    public partial class MiniBoardWindow : WindowImplBase
    {
        private readonly Grid _titleGrid;
        private readonly TextBlock _titleTextBlock;
        private readonly PrivotecIcon _closeIcon;
        private readonly WatchAssistWidget _watchAssistWidget;

        public MiniBoardWindow()
        {
            this.InitializeComponent();
            this.CanResize = true;
            this._titleGrid = this.FindControl<Grid>("titleGrid");
            this._titleTextBlock = this.FindControl<TextBlock>("titleTextBlock");
            this._closeIcon = this.FindControl<PrivotecIcon>("closeIcon");
            this._watchAssistWidget = this.FindControl<WatchAssistWidget>("watchAssistWidget");
            this._titleGrid.PointerPressed += TitleGrid_PointerPressed;
            this._closeIcon.Click += CloseIcon_Click;
            this._titleTextBlock.Text = "短线精灵";
            this.Opened += MiniBoardWindow_Opened;
        }
        /// <summary>
        /// Runs the parameterless constructor first, so the named controls are already resolved and
        /// _watchAssistWidget is set before the context is assigned.
        /// </summary>
        public MiniBoardWindow(object dataContext) : this()
        {
            SetDataContext(dataContext);
        }
        /// <summary>
        /// Assigns the context to the panel alone and leaves the window's own DataContext
        /// untouched.
        /// </summary>
        public void SetDataContext(object dataContext)
        {
            this._watchAssistWidget.DataContext = dataContext;
        }

        private void TitleGrid_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            this.BeginMoveDrag(e);
        }

        /// <summary>
        /// Hides the window instead of closing it, then stops every refreshing child, so a window
        /// that is not visible does not keep pulling data.
        /// </summary>
        private void CloseIcon_Click(object? sender, RoutedEventArgs e)
        {
            this.Hide();
            var item = this.GetVisualPrivotecControlChildren();
            foreach (var i in item)
            {
                i.StopRefreshData();
            }
        }

        private void MiniBoardWindow_Opened(object? sender, EventArgs e)
        {
            var item = this.GetVisualPrivotecControlChildren();
            foreach (var i in item)
            {
                i.StartRefreshData();
            }
        }

        /// <summary>
        /// Builds a fresh list on every call, so it holds the controls in the visual tree at the
        /// moment of opening or closing.
        /// </summary>
        private IEnumerable<PrivotecControl> GetVisualPrivotecControlChildren()
        {
            List<PrivotecControl> items = new List<PrivotecControl>();
            this.GetVisualChildren(ref items);
            return items;
        }
    }
}
