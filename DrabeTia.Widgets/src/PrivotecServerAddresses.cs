/*
 * Builds a context menu, 300 units wide, that lists server addresses under one header per group
 * and lets the user pick one address per group with radio buttons. The group list, a click command
 * and a speed-test command all arrive by one-way binding from the DataContext, and the items are
 * rebuilt whenever the list changes. Each rebuilt button at once starts a speed measurement, and
 * the result later replaces its label on the UI thread. Clicking an address stores it as the
 * group's current address, runs the click command with the group name and address, and closes the
 * menu.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace DrabeTia.Widgets;

using Avalonia;
using Avalonia.Data;
using DrabeTia.Glue;
using System.Reactive;

public class PrivotecServerAddresses : ContextMenu
{
    /// <summary>
    /// Avalonia finds control themes by style key, so returning ContextMenu makes this subclass use
    /// the stock context menu theme.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(ContextMenu);
    public static readonly StyledProperty<IEnumerable<ServerAddressesMode>> ServerAddressesModeProperty = AvaloniaProperty.Register<PrivotecServerAddresses, IEnumerable<ServerAddressesMode>>(
        nameof(ServerAddressesMode));
    public IEnumerable<ServerAddressesMode> ServerAddressesMode
    {
        get => GetValue(ServerAddressesModeProperty);
        set => SetValue(ServerAddressesModeProperty, value);
    }

    //点击分组项
    public static readonly StyledProperty<ReactiveCommandBase<ServerAddressClickArgs, Unit>?> ClickItemProperty = AvaloniaProperty.Register<PrivotecServerAddresses, ReactiveCommandBase<ServerAddressClickArgs, Unit>?>(
        nameof(ClickItemCommand));
    public ReactiveCommandBase<ServerAddressClickArgs, Unit>? ClickItemCommand
    {
        get => GetValue(ClickItemProperty);
        set => SetValue(ClickItemProperty, value);
    }
    //获取地址网速
    public static readonly StyledProperty<ReactiveCommandBase<IPEndPoint,Task<ServerAddressSpeedMode>>?> GetAddressSpeedProperty = AvaloniaProperty.Register<PrivotecServerAddresses, ReactiveCommandBase<IPEndPoint,Task<ServerAddressSpeedMode>>?>(
      nameof(GetAddressSpeedCommand));
    public ReactiveCommandBase<IPEndPoint,Task<ServerAddressSpeedMode>>? GetAddressSpeedCommand
    {
        get => GetValue(GetAddressSpeedProperty);
        set => SetValue(GetAddressSpeedProperty, value);
    }
    public PrivotecServerAddresses()
    {
       
        Width = 300;
        // Each property is bound one way from the DataContext: the view model supplies the groups,
        // the click command (under the path ClickServerCommand) and the speed command, and nothing
        // flows back.
        this.Bind(ServerAddressesModeProperty, new Binding(nameof(ServerAddressesMode), BindingMode.OneWay));
        this.Bind(ClickItemProperty, new Binding("ClickServerCommand", BindingMode.OneWay));
        this.Bind(GetAddressSpeedProperty, new Binding(nameof(GetAddressSpeedCommand), BindingMode.OneWay));
        // Any change of the group list rebuilds the menu items.
        this.GetPropertyChangedObservable(ServerAddressesModeProperty).Subscribe(ServerAddressesModePropertyChanged!);
    }

    /// <summary>
    /// Items are rebuilt from scratch on each call: for each group, a header TextBlock followed by
    /// one RadioButton per address. The whole list then replaces ItemsSource.
    /// </summary>
    private void RefreshUI()
    {
        if (ServerAddressesMode == null) { return; }
        var items = new List<Control>();
        foreach (var group in ServerAddressesMode)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Text = group.GroupName;
            items.Add(textBlock);
            foreach (var address in group.ServerAddresses)
            {
                var addressRadioButton = new RadioButton();
                // Only the address equal to the group's CurrentServerAddress starts checked, and a
                // null current address leaves the whole group unchecked.
                if ((group.CurrentServerAddress != null && address != null) && (group.CurrentServerAddress.Equals(address)))
                {
                    addressRadioButton.IsChecked = true;
                }
                // Tag carries the IPAddress that click handling and speed testing read back.
                // GroupName makes the buttons of one group exclusive.
                addressRadioButton.Tag = address;
                addressRadioButton.GroupName = group.GroupName;
                addressRadioButton.Content = address.ToString() + " 测速中";
                // Measurement starts here and rewrites the label later, so the 测速中 text shows
                // until a result arrives.
                SetSpeedAsync(addressRadioButton);
                addressRadioButton.Click += GroupItemRadioButton_Click;
                items.Add(addressRadioButton);
            }
        }
        this.ItemsSource = items;
    }
    private void ServerAddressesModePropertyChanged(AvaloniaPropertyChangedEventArgs args)
    {
        // A null value, or one of another type, is ignored, so the menu keeps its previous items.
        var value = args.NewValue as IEnumerable<ServerAddressesMode>;
        if (value == null) { return; }
        ServerAddressesMode = value;
        RefreshUI();
    }

    private void GroupItemRadioButton_Click(object? sender, RoutedEventArgs e)
    {
        // 选择项，点击后关闭ServerAddresses
        if (sender is RadioButton radioButton && radioButton.Tag is IPAddress address)
        {
            var clickArgs = new ServerAddressClickArgs
            {
                GroupName = radioButton.GroupName,
                ServerAddress = address
            };
            // The group is found by name, and the first match wins. The selection is written into
            // that group model so that a later rebuild checks the new address.
            var serverAddressMode =
                ServerAddressesMode.FirstOrDefault(item => item.GroupName == radioButton.GroupName);
            serverAddressMode.CurrentServerAddress = address;
            // Execute returns a cold observable, and Subscribe is what runs the command. A null
            // command is skipped, but the model still updates and the menu still closes.
            ClickItemCommand?.Execute(clickArgs).Subscribe();
            this.Close();
        }
    }
    private void SetSpeedAsync(RadioButton addressRadioButton)
    {
        var addressTag = addressRadioButton.Tag;
        if(addressTag is  IPAddress address)
        {
            var serverAddress = ServerAddressesMode.FirstOrDefault(item => item.GroupName == addressRadioButton.GroupName);
            // The port comes from the group, so every address in a group is measured on the same
            // port.
            IPEndPoint ipEndPoint = new IPEndPoint(address, (int)serverAddress.ServerPort);
            // The command yields a Task rather than the result. The handler awaits it and then
            // moves to the UI thread, because the Task may finish elsewhere and Content must be
            // set on the UI thread.
            GetAddressSpeedCommand?.Execute(ipEndPoint).Subscribe(async task =>
            {
                var speedMode = await task;
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // The label follows the state: Fast with Speed 35 gives the address followed
                    // by 快 35 ms. Request keeps the measuring text, and any state not listed reads
                    // 无响应.
                    switch (speedMode.State)
                    {
                        case ServerAddressSpeedMode.ServerAddressState.Fast:
                            addressRadioButton.Content = $"{address.ToString()} 快 {speedMode.Speed} ms";
                            break;
                        case ServerAddressSpeedMode.ServerAddressState.Medinum:
                            addressRadioButton.Content = $"{address.ToString()} 中 {speedMode.Speed} ms";
                            break;
                        case ServerAddressSpeedMode.ServerAddressState.Slow:
                            addressRadioButton.Content = $"{address.ToString()} 慢 {speedMode.Speed} ms";
                            break;
                        case ServerAddressSpeedMode.ServerAddressState.Request:
                            addressRadioButton.Content = $"{address.ToString()} 测速中";
                            break;
                        default:
                            addressRadioButton.Content = $"{address.ToString()} 无响应";
                            break;
                    }
                });

            });
        }
    }
}
