/*
 * Builds a context menu of server address groups, where the user can switch servers and see
 * latency per address. The constructor binds its three command and collection properties one-way
 * to the DataContext. When the group collection changes, the menu is rebuilt through RefreshUI.
 * Clicking an address radio button records that address as its group's current one, runs
 * ClickItemCommand and closes the menu. SetSpeedAsync runs GetAddressSpeedCommand for one address
 * and its group's port, then writes the rated result onto that button on the UI thread. Styling
 * uses ContextMenu as the style key, so ContextMenu styles apply to this menu.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Avalonia.Threading;
using DrabeTia.Glue;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Threading.Tasks;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 行情服务器地址
    /// </summary>
    public partial class PrivotecServerAddresses : ContextMenu, IStyleable
    {
        /// <summary>
        /// <see cref="Avalonia.Styling.IStyleable"/>.
        /// </summary>
        Type IStyleable.StyleKey => typeof(ContextMenu);

        public readonly StyledProperty<IEnumerable<ServerAddressesMode>> ServerAddressesModeProperty =
            AvaloniaProperty.Register<PrivotecServerAddresses, IEnumerable<ServerAddressesMode>>(nameof(ServerAddressesMode));

        /// <summary>
        /// Registered under the name ClickItemCommand, which is the name of the CLR property that
        /// wraps it.
        /// </summary>
        public readonly StyledProperty<ReactiveCommandBase<ServerAddressClickArgs, Unit>> ClickItemProperty =
            AvaloniaProperty.Register<PrivotecServerAddresses, ReactiveCommandBase<ServerAddressClickArgs, Unit>>(nameof(ClickItemCommand));

        public readonly StyledProperty<ReactiveCommandBase<IPEndPoint, Task<ServerAddressSpeedMode>>> GetAddressSpeedProperty =
            AvaloniaProperty.Register<PrivotecServerAddresses, ReactiveCommandBase<IPEndPoint, Task<ServerAddressSpeedMode>>>(nameof(GetAddressSpeedCommand));

        #region 属性

        /// <summary>
        /// 服务器地址组
        /// </summary>
        public IEnumerable<ServerAddressesMode> ServerAddressesMode
        {
            get => GetValue(ServerAddressesModeProperty);
            set => SetValue(ServerAddressesModeProperty, value);
        }

        /// <summary>
        /// 触发服务器切换命令
        /// </summary>
        public ReactiveCommandBase<ServerAddressClickArgs, Unit> ClickItemCommand
        {
            get => GetValue(ClickItemProperty);
            set => SetValue(ClickItemProperty, value);
        }

        /// <summary>
        /// 触发服务器速度测试命令
        /// </summary>
        public ReactiveCommandBase<IPEndPoint, Task<ServerAddressSpeedMode>> GetAddressSpeedCommand
        {
            get => GetValue(GetAddressSpeedProperty);
            set => SetValue(GetAddressSpeedProperty, value);
        }

        #endregion

        /// <summary>
        /// ctor
        /// </summary>
        public PrivotecServerAddresses()
        {
            // Gives the menu a fixed width of 300.
            this.Width = 300;

            #region 绑定属性

            //绑定行情服务器分类集合
            this.Bind(ServerAddressesModeProperty, new Binding(nameof(ServerAddressesMode), BindingMode.OneWay));
            //绑定切换服务器命令
            this.Bind(ClickItemProperty, new Binding("ClickServerCommand", BindingMode.OneWay));
            //绑定服务器延迟测试命令
            this.Bind(GetAddressSpeedProperty, new Binding(nameof(GetAddressSpeedCommand), BindingMode.OneWay));

            #endregion

            //ServerAddressesModeProperty的更新事件
            this.GetPropertyChangedObservable(ServerAddressesModeProperty).Subscribe(ServerAddressesModePropertyChanged);
        }

        /// <summary>
        /// ServerAddressesModeProperty的更新事件
        /// </summary>
        /// <param name="args"></param>
        private void ServerAddressesModePropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            // Ignores null values, so clearing the collection leaves the current menu as it is.
            if (args.NewValue is IEnumerable<ServerAddressesMode> addressesModes)
            {
                // Writes the incoming value back through the setter before RefreshUI rebuilds the
                // menu.
                ServerAddressesMode = addressesModes;

                RefreshUI();
            }
        }

        /// <summary>
        /// 地址菜单栏中地址单选框的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GroupItemRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Only radio buttons whose Tag holds an IPAddress are handled. The button's GroupName
            // links it to its ServerAddressesMode.
            if (sender is RadioButton groupItenmRadioButton)
            {
                if (groupItenmRadioButton.Tag is IPAddress iPAddress)
                {
                    ServerAddressClickArgs clickArgs = new ServerAddressClickArgs
                    {
                        GroupName = groupItenmRadioButton.GroupName,
                        ServerAddress = iPAddress
                    };

                    // Matches the first group whose GroupName equals the button's and sets its
                    // CurrentServerAddress before the command runs.
                    ServerAddressesMode.FirstOrDefault(item => item.GroupName == groupItenmRadioButton.GroupName).
                        CurrentServerAddress = iPAddress;

                    // In ReactiveUI, Execute returns an observable that runs the command only when
                    // subscribed, so the Subscribe call is what starts it. A null command skips
                    // this step.
                    this.ClickItemCommand?.Execute(clickArgs).Subscribe();

                    // Closes the menu once the switch has been requested.
                    this.Close();
                }
            }
        }

        /// <summary>
        /// 异步设置地址测速结果
        /// </summary>
        /// <param name="addressRadioButton"></param>
        private void SetSpeedAsync(RadioButton addressRadioButton)
        {
            object tag = addressRadioButton.Tag;

            // Buttons whose Tag is not an IPAddress are left untouched.
            if (tag is IPAddress iPAddress)
            {
                ServerAddressesMode serverAddressesMode = ServerAddressesMode?.FirstOrDefault(item => item.GroupName == addressRadioButton.GroupName);
                // The endpoint pairs the button's address with its group's ServerPort, cast to
                // int.
                IPEndPoint endPoint = new IPEndPoint(iPAddress, (int)serverAddressesMode.ServerPort);

                //直接异步调用测速结果命令
                this.GetAddressSpeedCommand?.Execute(endPoint).Subscribe(async (task) =>
                {
                    // The command yields a Task, which the async subscriber awaits to get the
                    // measurement.
                    ServerAddressSpeedMode speedMode = await task;

                    //UI线程的异步调用
                    Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        // Button content must be set on the UI thread, hence the InvokeAsync
                        // wrapper. The label keeps the address and adds a rating and latency. For
                        // example, state Fast with Speed 35 gives "<address> 快 35 ms".
                        switch (speedMode.State)
                        {
                            case ServerAddressSpeedMode.ServerAddressState.Fast:
                                addressRadioButton.Content = $"{iPAddress} 快 {speedMode.Speed} ms";
                                break;
                            case ServerAddressSpeedMode.ServerAddressState.Medium:
                                addressRadioButton.Content = $"{iPAddress} 中 {speedMode.Speed} ms";
                                break;
                            case ServerAddressSpeedMode.ServerAddressState.Slow:
                                addressRadioButton.Content = $"{iPAddress} 慢 {speedMode.Speed} ms";
                                break;
                            // This state shows the address with a text and no latency value.
                            case ServerAddressSpeedMode.ServerAddressState.Juddering:
                                addressRadioButton.Content = $"{iPAddress} 测速中";
                                break;
                            // Any state not listed above shows the address with a no-response
                            // text.
                            default:
                                addressRadioButton.Content = $"{iPAddress} 无响应";
                                break;
                        }
                    }, DispatcherPriority.Normal);
                });
            }
        }
    }
}
