/*
 * A floating, draggable window that summarizes interval statistics: title, interval count, start
 * and end time, and a list of per-interval items. Callers fill it with SetDisplayData and show it
 * at a screen position with Show. InnerHiden tells them the close button was used.
 */
namespace DrabeTia.Widgets
{
    using System;
    using System.Collections;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Input;
    using Avalonia.Interactivity;
    using Avalonia.Markup.Xaml;
    using DrabeTia.Glue;
    using DrabeTia.UI.Avalonia.Controls;
    using DrabeTia.Util;

    public class IntervalStatisticsPopWindow : Window
    {
        public static readonly StyledProperty<IEnumerable> ItemsProperty = AvaloniaProperty.Register<IntervalStatisticsPopWindow, IEnumerable>(nameof(Items));

        public IEnumerable Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        private readonly Label _title;
        private readonly Label _intervalCount;
        private readonly Label _startTime;
        private readonly Label _endTime;
        private readonly PrivotecItemsControl _mainList;

        public IntervalStatisticsPopWindow()
        {
            AvaloniaXamlLoader.Load(this);
            this.InitScaling();
            this._title = this.FindControl<Label>("title");
            this._intervalCount = this.FindControl<Label>("intervalCount");
            this._startTime = this.FindControl<Label>("startTime");
            this._endTime = this.FindControl<Label>("endTime");
            this._mainList = this.FindControl<PrivotecItemsControl>("main_list");
        }

        public void SetDisplayData(IntervalStatisticsData data)
        {
            // Null data leaves the previous content unchanged.
            if (data != null)
            {
                this._title.Content = data.Title;
                this._intervalCount.Content = data.IntervalCount.ToString();
                this._startTime.Content = data.StartTime.ToString(data.DateTimeFormat);
                this._endTime.Content = data.EndTime.ToString(data.DateTimeFormat);
                this.Items = data.IntervalData;

                var topHeight = 118;
                // Items take two per 20-pixel row, rounded up, below a 118-pixel header. Five
                // items give 3 rows, so MaxHeight is 118 + 60 = 178; four items give 158.
                var viewBoxHeight = data.IntervalData.Count % 2 == 0 ? (data.IntervalData.Count / 2) * 20 : (data.IntervalData.Count / 2 + 1) * 20;
                this.MaxHeight = topHeight + viewBoxHeight;
            }
        }

        public void Show(Window parent, PixelPoint position)
        {
            base.Show(parent);
            // The position is applied after the window is shown.
            this.Position = position;
        }

        public event EventHandler InnerHiden;

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Raised before closing, and only from the close button.
            this.InnerHiden?.Invoke(this, null);
            this.Close();
        }

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);
            // Pressing anywhere on the window starts dragging it.
            BeginMoveDrag(e);
        }
    }
}
