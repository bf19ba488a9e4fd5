/*
 * Links the watch list to its view model only through bindings and commands. The constructor binds
 * the command properties, the list items, the selected index and the scroll bar values to named
 * view model members. The control then passes key presses, selection changes and size changes on
 * by executing those commands. One static subscription sends Bounds changes to the matching
 * instance. Refresh start and stop depend on visibility: only a visible control starts refresh,
 * and only a hidden one stops it.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Privotec.Glue;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;

namespace DrabeTia.Widgets
{
    public partial class WatchListBox : PrivotecControl
    {
        /// <summary>
        /// OneWay: the command flows from the view model to the control, and the control never
        /// writes it back.
        /// </summary>
        public static readonly StyledProperty<ICommand> WatchListBoxOperationProperty =
            AvaloniaProperty.Register<WatchListBox, ICommand>(nameof(WatchListBoxOperation), defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        public static readonly StyledProperty<ICommand> WatchListSelectedCommandProperty =
            AvaloniaProperty.Register<WatchListBox, ICommand>(nameof(WatchListSelectedCommand), defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        public static readonly StyledProperty<ICommand> BoundsChangedCommandProperty = 
            AvaloniaProperty.Register<WatchListBox, ICommand>(nameof(BoundsChangedCommand), defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        public ICommand WatchListBoxOperation
        {
            get => GetValue(WatchListBoxOperationProperty);
            set => SetValue(WatchListBoxOperationProperty, value);
        }

        public ICommand WatchListSelectedCommand
        {
            get => GetValue(WatchListSelectedCommandProperty);
            set => SetValue(WatchListSelectedCommandProperty, value);
        }

        public ICommand BoundsChangedCommand
        {
            get => GetValue(BoundsChangedCommandProperty);
            set => SetValue(BoundsChangedCommandProperty, value);
        }

        /// <summary>
        /// 构造
        /// </summary>
        public WatchListBox()
        {
            InitializeComponent();
            // The names must match the Name attributes in the markup, and the lookup must come
            // after InitializeComponent, because the controls only exist from then on.
            var WatchNoneKeyListBox = this.FindControl<NoneKeyListBox>("WatchNoneKeyListBox");
            var WatchListScroll = this.FindControl<ScrollBar>("WatchListScroll");
            // 绑定基础请求命令
            this.Bind(StartRefreshDataCommandProperty, new Avalonia.Data.Binding("StartRefreshDataCommand", Avalonia.Data.BindingMode.OneWay));
            this.Bind(StopRefreshDataCommandProperty, new Avalonia.Data.Binding("StopRefreshDataCommand", Avalonia.Data.BindingMode.OneWay));
            this.Bind(MarketChangedCommandProperty, new Avalonia.Data.Binding("MarketChangedCommand", Avalonia.Data.BindingMode.OneWay));
            // The control property and the view model member have different names here:
            // WatchListBoxOperation reads WatchListBoxOperationCommand, and
            // WatchListSelectedCommand reads WatchListSelectionChangedCommand.
            this.Bind(WatchListBoxOperationProperty, new Avalonia.Data.Binding("WatchListBoxOperationCommand", Avalonia.Data.BindingMode.OneWay));
            this.Bind(WatchListSelectedCommandProperty, new Avalonia.Data.Binding("WatchListSelectionChangedCommand", Avalonia.Data.BindingMode.OneWay));
            this.Bind(BoundsChangedCommandProperty, new Avalonia.Data.Binding("BoundsChangedCommand",Avalonia.Data.BindingMode.OneWay));

            WatchNoneKeyListBox.Bind(ItemsControl.ItemsSourceProperty, new Avalonia.Data.Binding("WatchList", Avalonia.Data.BindingMode.Default));
            // OneWay: the view model can set the selection, but a user's click reaches it only
            // when WatchListSelectionChanged executes the selected command.
            WatchNoneKeyListBox.Bind(SelectingItemsControl.SelectedIndexProperty, new Avalonia.Data.Binding("SelectedIndex", Avalonia.Data.BindingMode.OneWay));

            // TwoWay, so that dragging the bar writes the new value, maximum and viewport size
            // back to the view model.
            WatchListScroll.Bind(ScrollBar.ValueProperty, new Avalonia.Data.Binding("ScrollValue", Avalonia.Data.BindingMode.TwoWay));
            WatchListScroll.Bind(ScrollBar.MaximumProperty, new Avalonia.Data.Binding("ScrollMaximum", Avalonia.Data.BindingMode.TwoWay));
            WatchListScroll.Bind(ScrollBar.ViewportSizeProperty, new Avalonia.Data.Binding("ScrollViewportSize", Avalonia.Data.BindingMode.TwoWay));

            // Key presses anywhere in the control, not only in the list, go to the operation
            // command.
            this.KeyDown += WatchListBox_KeyDown;
        }


        static WatchListBox()
        {
            // Runs once for the type. The Changed stream reports Bounds changes of every control,
            // so BoundsPropertyChanged must filter for this type.
            BoundsProperty.Changed.Subscribe(BoundsPropertyChanged);
                
        }

        /// <summary>
        /// 此组件需要控制它自己的数据刷新， 注意区分
        /// </summary>
        public override void StartRefreshData()
        {
            // Skipped while hidden, so a hidden instance never asks for a refresh.
            if (ControlIsVisible)
            {
                StartRefreshDataCommand?.Execute(null);
            }
        }

        public override void StopRefreshData()
        {
            // Only a hidden control stops refreshing; a call while it is still visible does
            // nothing.
            if (!ControlIsVisible)
            {
                StopRefreshDataCommand?.Execute(null);
            }
        }


        /// <summary>
        /// 列表选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void WatchListSelectionChanged(object? sender, SelectionChangedEventArgs args)
        {
            // The command gets the list's index, for example 2 when the third row is picked and -1
            // when the selection is cleared.
            var e = sender as NoneKeyListBox;
            if (e != null)
            {
                WatchListSelectedCommand?.Execute(e.SelectedIndex);
            }
        }

        /// <summary>
        /// 键盘按下事件
        /// </summary>
        private void WatchListBox_KeyDown(object? sender, Avalonia.Input.KeyEventArgs e)
        {
            // The ListBoxKeyDown tag lets the single operation command tell key events apart from
            // other kinds of event.
            var pe = new PersonalEventArgs()
            {
                Args = e,
                TypeOption = EventTypeOption.ListBoxKeyDown,
            };
            WatchListBoxOperation?.Execute(pe);
        }
        /// <summary>
        /// 大小变化通知
        /// </summary>
        /// <param name="bounds"></param>
        private void BoundsPropertyChangedHandle(Rect bounds)
        {
            // Passes the whole new Rect, both position and size.
            BoundsChangedCommand?.Execute(bounds);
        }

        private static void BoundsPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            var control = args.Sender as WatchListBox;
            // The pattern check drops changes from other controls and any value that is not a
            // Rect.
            if (control is not null && args.NewValue is Rect bounds)
            {
                control.BoundsPropertyChangedHandle(bounds);
            }
        }
    }
}
