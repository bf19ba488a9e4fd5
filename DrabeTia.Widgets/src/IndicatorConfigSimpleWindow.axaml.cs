/*
 * Shows a borderless dialog whose title and description text come from an IndicatorStatus assigned
 * before the window opens. The constructor wires dragging on the top panel, closing on Escape, and
 * the Opened handler. Once the window is shown, that handler copies the status into the
 * description viewer and the window title. The close icon and the cancel button both route to
 * CloseHandle.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using DrabeTia.Glue;
using DrabeTia.UI.ViewBase;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Util;
using DrabeTia.Util;

namespace DrabeTia.Widgets
{
    public partial class IndicatorConfigSimpleWindow : WindowImplBase
    {
        public static readonly StyledProperty<Indicator> IndicatorProperty =
            AvaloniaProperty.Register<IndicatorConfigWindow, Indicator>(nameof(Indicator));

        public static readonly StyledProperty<IndicatorStatus> IndicatorStatusProperty =
            AvaloniaProperty.Register<IndicatorConfigWindow, IndicatorStatus>(nameof(IndicatorStatus));

        private ScrollViewer scrollDescription;

        /// <summary>
        /// Read only when the window opens, so set it before showing the window; it appears in
        /// parentheses after the title.
        /// </summary>
        public string Period = "";

        public IndicatorConfigSimpleWindow()
        {
            InitializeComponent();

            var dockPanel = this.FindControl<DockPanel>("panel");
            scrollDescription = this.FindControl<ScrollViewer>("DescrptionViewer");
            var img = this.FindControl<Image>("TitleImage");
            Opened += IndicatorConfigWindow_Opened;
            KeyUp += IndicatorKeyUp;
            // The window has no system decorations, so pressing anywhere on the top panel starts a
            // move drag instead.
            dockPanel.PointerPressed += Grid_PointerPressed;
            img.Source = Avalonia.Application.Current.GetBitmap();

        }

        private void IndicatorKeyUp(object sender, KeyEventArgs e)
        {
            // Handled on key release, so the window closes only when Escape is let go.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
        private void IndicatorConfigWindow_Opened(object sender, EventArgs e)
        {
            LoadDefaultConfig(Indicator);
        }

        private void Grid_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            BeginMoveDrag(e);
        }

        public Indicator Indicator
        {
            get => GetValue(IndicatorProperty);
            set => SetValue(IndicatorProperty, value);
        }

        public IndicatorStatus IndicatorStatus
        {
            get => GetValue(IndicatorStatusProperty);
            set => SetValue(IndicatorStatusProperty, value);
        }

        private void LoadDefaultConfig(Indicator defaultIndicator)
        {
            // IndicatorStatus must be set before opening, since a null value throws here.
            this.scrollDescription.IsVisible = IndicatorStatus.IsShowDescription;
            this.scrollDescription.Content = IndicatorStatus.Description;

            // The header text block binds to Title, so a status title "MA" with Period "5m" shows
            // "MA(5m)".
            Title = IndicatorStatus.Title + "(" + Period + ")";
        }

        private void CloseHandle(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
