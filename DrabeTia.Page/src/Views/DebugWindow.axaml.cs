/*
 * Code-behind that shows the selected capture and builds the node-switch menu. It starts the view
 * model's monitor when constructed and stops it on close. Picking a list item copies its request
 * text and XML into the text boxes and rebuilds the grid from its response table. The menu has,
 * for each server group, a caption followed by one radio button per address. Each button's Tag
 * carries its group and address: the open handler reads it to mark the connected address and ping
 * it, and the check handler uses it to switch the session.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Privotec.Core;
using Avalonia.Controls;
using Privotec.Core.Protocols;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Page.ViewModels;
using DrabeTia.Glue;
using Avalonia.Interactivity;
using System.Collections.Generic;
using Avalonia.Input;

namespace DrabeTia.Page.Views;

public partial class DebugWindow : UI.ViewBase.WindowImplBase
{
    /// <summary>
    /// Makes UpdateStateList build the menu only once. It is set before the awaits, so a second
    /// call during the first build does nothing.
    /// </summary>
    private bool isLogin = false;

    public DebugWindow()
    {
        InitializeComponent();

        MonitarDatas.SelectionChanged += SelectedItemChange;
        ((DebugViewModel)DataContext).InitMonitor();
        // Tapping the label opens the menu directly, so a left tap works as well as the usual
        // context-menu gesture.
        stateName.Tapped += (_, __) => stateMenu.Open();
        stateMenu.Opened += StateMenu_MenuOpened;
        Closed += (_, __) => stateMenu.Close();
        // Does nothing until a user token exists; later calls come from each menu opening.
        UpdateStateList();
    }

    protected override void OnClosed(EventArgs e)
    {
        ((DebugViewModel)DataContext).StopMonitor();
        base.OnClosed(e);
    }

    private async void UpdateStateList()
    {
        if (!isLogin && DataCenter.Current.UserToken != null)
        {
            isLogin = true;
            try
            {
                // V2 entries come first and V3 entries are appended. ItemsSource is assigned only
                // after both lists have been awaited.
                var items = await GetStateMenuList("v2 默认服务", DataCenter.Current.ServerGroupsV2);
                stateMenu.ItemsSource = items.Concat(await GetStateMenuList("v3 默认服务", DataCenter.Current.ServerGroupsV3));
                if (stateMenu.IsOpen)
                    StateMenu_MenuOpened(stateMenu, new RoutedEventArgs());
            }
            catch (Exception ex)
            {
                isLogin = false;
                Logger.Warning($"{ex.Message + ex.StackTrace}", true);
            }
        }
    }

    private void SelectedItemChange(object? sender, SelectionChangedEventArgs args)
    {
        // A pure deselection in Toggle mode adds nothing, so the panels keep showing the last
        // selected capture.
        if (args.AddedItems?.Count <= 0)
            return;
        if (args.AddedItems?[0] is MonitorData monitor)
        {
            ResponseXml.Text = monitor.ResponseXml;
            RequestString.Text = monitor.RequestString;
            SetResponseDataTable(monitor.ResponseTable);
        }
    }

    private void SetResponseDataTable(DataTable? dt)
    {
        // Columns are cleared first because each response table has its own schema.
        RequestTable.Columns.Clear();
        RequestTable.HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Visible;
        RequestTable.VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Visible;
        if (dt == null || dt.Rows.Count <= 0)
            return;
        var columns = dt.Columns;
        for (int i = 0; i < columns.Count; i++)
        {
            // Column i binds by position to the DataRowView's Row.ItemArray, so it shows the row's
            // i-th field under that DataColumn's caption.
            RequestTable.Columns.Add(new DataGridTextColumn
            {
                Header = columns[i].Caption,
                Binding = new Avalonia.Data.Binding($"Row.ItemArray[{i}]")
            });
        }
        RequestTable.ItemsSource = dt.DefaultView;
    }

    private async void StateMenu_MenuOpened(object? sender, RoutedEventArgs e)
    {
        try
        {
            UpdateStateList();
            if (stateMenu?.ItemsSource is not null)
            {
                foreach (Control? item in stateMenu.ItemsSource)
                {
                    // Group captions are TextBlocks and are skipped; only address entries are
                    // radio buttons.
                    if (item is not RadioButton radioBtn)
                        continue;
                    // GroupName holds the group's joined tag string, which is also the key for the
                    // session lookup.
                    var currentSession = DataCenter.Current.FindSessionByTags(radioBtn.GroupName);
                    var point = ((Tuple<DataServerGroup, IPAddress>)radioBtn.Tag).Item2;
                    if (currentSession?.ConnectedEndPoint?.Address.Equals(point) == true)
                    {
                        radioBtn.IsChecked = true;
                    }

                    var ipStr = point.ToString();
                    radioBtn.Content = $"{ipStr} 测速中";
                    using var ping = new System.Net.NetworkInformation.Ping();

                    try
                    {
                        // Each ping is awaited in turn, so the labels change from "测速中" to a
                        // result one after another.
                        var pingReply = await ping.SendPingAsync(point);
                        if (pingReply.Status == System.Net.NetworkInformation.IPStatus.Success)
                        {
                            var pv = pingReply.RoundtripTime;
                            var pvLevel = string.Empty;
                            // For example, 80 ms gives 快, 300 ms gives 中, and 600 ms gives 慢.
                            if (pv < 100)
                                pvLevel = "快";
                            else if (pv < 500)
                                pvLevel = "中";
                            else if (pv >= 500)
                                pvLevel = "慢";

                            radioBtn.Content = $"{ipStr} {pvLevel} {pingReply.RoundtripTime} ms";
                        }
                        else
                        {
                            radioBtn.Content = ipStr + " 无响应";
                        }
                    }
                    catch
                    {
                        // A ping that throws is shown the same way as a reply without success.
                        radioBtn.Content = ipStr + " 无响应";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are logged rather than rethrown, because this is an async void handler.
            Logger.Warning($"{ex.Message + ex.StackTrace}", true);
        }
    }

    private async Task<List<Control>> GetStateMenuList(string defaultName, IList<DataServerGroup> serverGroups)
    {
        List<Control> list = new();
        foreach (var group in serverGroups)
        {
            // Tags ["a","b"] give "a,b" as both the caption and the radio GroupName. A group with
            // no tags uses defaultName instead.
            var tagString = string.Join(',', group.ServiceTags);
            if (string.IsNullOrEmpty(tagString))
                tagString = defaultName;
            list.Add(new TextBlock { Text = tagString });
            var addressList = await group.GetAddressList();
            foreach (var ipAddress in addressList)
            {
                var ipItem = new PrivotecRadioButton
                {
                    Content = ipAddress.ToString(),
                    GroupName = tagString,
                    Tag = new Tuple<DataServerGroup, IPAddress>(group, ipAddress)
                };
                // Checking a button switches the session for this tag string to the address on the
                // group's port.
                ipItem.IsCheckedChanged += new EventHandler<RoutedEventArgs>(async (_, _) =>
                {
                    if (ipItem.IsChecked == true)
                    {
                        var currentSession = DataCenter.Current.FindSessionByTags(tagString);
                        if (currentSession is null)
                        {
                            // With no session for these tags, the check is undone.
                            ipItem.IsChecked = false;
                            return;
                        }

                        // The button is already at the connected address, for example when the
                        // open handler checks it, so no switch is needed.
                        if (currentSession?.ConnectedEndPoint?.Address.Equals(ipAddress) == true) return;

                        var result = await DataCenter.Current.ManuSwitchSession(tagString, new IPEndPoint(ipAddress, group.Port));
                        // Only a successful switch is logged.
                        if (result is not null && result.IsSuccess)
                        {
                            Logger.Info($"站点切换成功：{ipAddress}:{group.Port}", true);
                        }
                    }
                });
                list.Add(ipItem);
            }
        }
        return list;
    }
}
