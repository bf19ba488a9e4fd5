/*
 * Hosts the watch list. It loads its XAML layout, finds the inner list box and scroll bar, and
 * binds them and its own command properties to paths on the data context, so the view model
 * supplies the rows, the selected index and the scroll range. Apart from the two-way scroll bar
 * bindings, user actions reach the view model only as command calls: key presses, selected index,
 * size changes, and refresh start or stop. Each call runs only if its bound command is not null.
 * One static subscription to Bounds changes serves every instance.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Privotec.Glue;
using DrabeTia.UI.Avalonia.Controls;
using System;
using System.Windows.Input;

namespace DrabeTia.Widgets
{
    public class WatchListBox : PrivotecControl
    {
        #region 依赖属性


        /// <summary>
        /// These commands stay null until the data context supplies them. Every call site uses ?.
        /// so a missing command makes that action a no-op instead of throwing.
        /// </summary>
        public static readonly StyledProperty<ICommand> WatchListBoxOperationProperty = AvaloniaProperty.Register<WatchListBox, ICommand>(nameof(WatchListBoxOperation), null);
        public static readonly StyledProperty<ICommand> WatchListSelectedCommandProperty = AvaloniaProperty.Register<WatchListBox, ICommand>(nameof(WatchListSelectedCommand), null);
        public static readonly StyledProperty<ICommand> BoundsChangedCommandProperty = AvaloniaProperty.Register<WatchListBox, ICommand>(nameof(BoundsChangedCommand), null);

        #endregion 依赖属性

        #region CLR属性

        /// <summary>
        /// 行情列表快捷键操作命令
        /// </summary>
        public ICommand WatchListBoxOperation
        {
            get => GetValue(WatchListBoxOperationProperty);
            set => SetValue(WatchListBoxOperationProperty, value);
        }

        /// <summary>
        /// 选择某条行情后命令
        /// </summary>
        public ICommand WatchListSelectedCommand
        {
            get => GetValue(WatchListSelectedCommandProperty);
            set => SetValue(WatchListSelectedCommandProperty, value);
        }

        /// <summary>
        /// 行情控件尺寸变化时命令
        /// </summary>
        public ICommand BoundsChangedCommand
        {
            get => GetValue(BoundsChangedCommandProperty);
            set => SetValue(BoundsChangedCommandProperty, value);
        }

        #endregion CLR属性

        #region 构造函数

        static WatchListBox()
        {
            #region 注册相关的全局事件
            // Subscribes once, in the static constructor, to Bounds changes of every object that
            // has the property. BoundsPropertyChanged drops every sender that is not a
            // WatchListBox, so instances need no handler of their own.
            BoundsProperty.Changed.Subscribe(BoundsPropertyChanged);
            #endregion 注册相关的全局事件
        }

        public WatchListBox()
            : base()
        {
            //加载xaml
            InitializeComponent();

            #region 声明UI实例
            var selectionList = this.FindControl<NoneKeyListBox>("WatchNoneKeyListBox");
            // Value, Maximum and ViewportSize of this bar are bound TwoWay, so dragging it writes
            // ScrollValue back to the view model. The list's SelectedIndex is bound OneWay and
            // only follows the view model.
            var scrollbar = this.FindControl<ScrollBar>("WatchListScroll");
            #endregion 声明UI实例

            #region 绑定事件

            // Bindings with only a Path resolve against the inherited data context, so these
            // command properties remain null until a view model with matching members is attached.
            this.Bind(StartRefreshDataCommandProperty, new Binding() { Path = nameof(PrivotecControl.StartRefreshDataCommand), Mode = BindingMode.OneWay });
            this.Bind(StopRefreshDataCommandProperty, new Binding() { Path = nameof(PrivotecControl.StopRefreshDataCommand), Mode = BindingMode.OneWay });
            this.Bind(MarketChangedCommandProperty, new Binding() { Path = nameof(PrivotecControl.MarketChangedCommand), Mode = BindingMode.OneWay });
            this.Bind(WatchListBoxOperationProperty, new Binding() { Path = "WatchListBoxOperationCommand", Mode = BindingMode.OneWay });
            this.Bind(WatchListSelectedCommandProperty, new Binding() { Path = "WatchListSelectionChangedCommand", Mode = BindingMode.OneWay });
            this.Bind(BoundsChangedCommandProperty, new Binding() { Path = nameof(BoundsChangedCommand), Mode = BindingMode.OneWay });

            #endregion  绑定命令

            #region 绑定属性

            //绑定自选行情单
            selectionList.Bind(ItemsControl.ItemsProperty, new Binding() { Path = "WatchList", Mode = BindingMode.Default });
            //重新选中选中项
            selectionList.Bind(SelectingItemsControl.SelectedIndexProperty, new Binding() { Path = "SelectedIndex", Mode = BindingMode.OneWay });

            //绑定实时滚动数据
            scrollbar.Bind(RangeBase.ValueProperty, new Binding() { Path = "ScrollValue", Mode = BindingMode.TwoWay });
            //绑定滚动条最大值
            scrollbar.Bind(RangeBase.MaximumProperty, new Binding() { Path = "ScrollMaximum", Mode = BindingMode.TwoWay });
            //绑定显示行数
            scrollbar.Bind(ScrollBar.ViewportSizeProperty, new Binding() { Path = "ScrollViewportSize", Mode = BindingMode.TwoWay });

            // 设置键盘按下事件
            this.KeyDown += WatchListBox_KeyDown;

            #endregion 绑定属性
        }

        #endregion 构造函数

        #region 实现基类抽象方法

        public override void StartRefreshData()
        {
            if (ControlIsVisible)
            {
                StartRefreshDataCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Mirrors StartRefreshData with the opposite test: the stop command runs only while
        /// ControlIsVisible is false, and a call while it is true is ignored.
        /// </summary>
        public override void StopRefreshData()
        {
            if (!ControlIsVisible)
            {
                StopRefreshDataCommand?.Execute(null);
            }
        }

        #endregion 实现基类抽象方法

        #region 内部方法

        private void WatchListSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // Passes the list's SelectedIndex, which is -1 when nothing is selected, rather than
            // the item itself. Senders other than NoneKeyListBox are ignored.
            if (sender is NoneKeyListBox listBox) WatchListSelectedCommand?.Execute(listBox.SelectedIndex);
        }

        private void WatchListBox_KeyDown(object sender, KeyEventArgs e)
        {
            var arg = new PersonalEventArgs()
            {
                Args = e,
                TypeOption = EventTypeOption.PreviewKeyUp
            };
            WatchListBoxOperation?.Execute(arg);
        }

        #endregion 内部方法
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        #region 内部方法

        private void BoundsPropertyChangedHandle(Rect bounds)
        {
            // Sends the whole new Rect, which holds position as well as size, so a move without a
            // resize also reaches the command.
            BoundsChangedCommand?.Execute(bounds);
        }

        private static void BoundsPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if (args.Sender is WatchListBox watchListBox && args.NewValue is Rect rect)
            {
                watchListBox.BoundsPropertyChangedHandle(rect);
            }
        }
        #endregion 内部方法
    }
}
