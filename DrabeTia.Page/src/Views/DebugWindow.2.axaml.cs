using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.NetworkInformation;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using DrabeTia.Page.ViewModels;
using Hevo.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using Hevo.Core.Multicast;
using Hevo.Core.Protocols;
using MouseEventArgs = Avalonia.Input.MouseEventArgs;
using Avalonia.VisualTree;
using Avalonia.Interactivity;

namespace DrabeTia.Page.Views
{
    public class DebugWindow : Window
    {
        bool isLogin = false;

        ContextMenu stateMenu;

        public DebugWindow()
        {
            InitializeComponent();
#if DEBUG
            this.AttachDevTools();
#endif
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            (DataContext as DebugViewModel).StopMonitor();
            base.OnClosed(e);
        }

        /// <summary>
        /// 更新用户状态菜单列表
        /// </summary>
        void UpdateStateList()
        {
            if (!isLogin && DataCenter.Current.UserToken != null)
            {
                isLogin = true;
                var items = GetStateMenuList("v2 默认服务", DataCenter.Current.ServerGroupsV2);
                var items2 = GetStateMenuList("v3 默认服务", DataCenter.Current.ServerGroupsV3);

                stateMenu.Items = System.Linq.Enumerable.Concat(items, items2);
            }
        }

        List<IControl> GetStateMenuList(string defaultName, IList<DataServerGroup> serverGroups)
        {
            var items = new List<IControl>();
            foreach (var group in serverGroups)
            {
                var tagString = string.Join(',', group.ServiceTags);
                tagString = string.IsNullOrEmpty(tagString) ? defaultName : tagString;
                var sessionGroupItem = new TextBlock() { Text = tagString }; 
                items.Add(sessionGroupItem);

                var ipAddresses = group.GetAddressList().Result;
                foreach (var ipAddress in ipAddresses)
                {
                    var ipItem = new HevoRadioButton() { Content = ipAddress.ToString(), GroupName = tagString, Tag = new Tuple<DataServerGroup, IPAddress>(group,ipAddress) };
                    ipItem.Checked+= async (c, e) => 
                    {
                        var session = DataCenter.Current.FindSessionByTags(tagString);
                        if (session == null)
                        {
                            ipItem.IsChecked = false;
                            return;
                        }
                        if (session?.ConnectedEndPoint != null && session.ConnectedEndPoint.Address.Equals(ipAddress))
                        {
                            return;
                        }
                        var result = await DataCenter.Current.ManuSwitchSession(tagString, new IPEndPoint(ipAddress, (int)group.Port));

                        if (result!=null&&result.IsSuccess)
                        {
                            Logger.Info($"站点切换成功：{ipAddress}:{group.Port}", true);
                        }
                    };

                    items.Add(ipItem);
                }
            }
            return items;
        }

        void SelectedItemChange(object sender, SelectionChangedEventArgs args)
        {

            if (args.AddedItems?.Count <= 0) return;
            var data = args.AddedItems[0] as MonitorData;

            var responseXml = this.FindControl<TextBox>("ResponseXml");
            responseXml.Text = data.ResponseXml;

            var requestString = this.FindControl<TextBox>("RequestString");
            requestString.Text = data.RequestString;

            SetResponseDataTable(data.ResponseTable);
        }

        void SetResponseDataTable(DataTable dt)
        {
            var dataGrid = this.FindControl<DataGrid>("RequestTable");
            dataGrid.Columns.Clear();
            dataGrid.HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Visible;
            dataGrid.VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Visible;


            if (dt == null || dt.Rows.Count <= 0) return;

            var columns = dt.Columns;

            for (int i = 0; i < columns.Count; i++)
            {
                dataGrid.Columns.Add(new DataGridTextColumn { Header = columns[i].Caption, Binding = new Avalonia.Data.Binding($"Row.ItemArray[{i}]") });
            }
            dataGrid.Items = dt.DefaultView;
        }

        async void StateMenu_MenuOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateStateList();
                if (stateMenu?.Items != null)
                {
                    foreach (var item in stateMenu.Items)
                    {
                        if (item is RadioButton radio)
                        {
                            var session = DataCenter.Current.FindSessionByTags(radio.GroupName);
                            var ip = ((radio.Tag as Tuple<DataServerGroup, IPAddress>)).Item2;
                            if (session?.ConnectedEndPoint != null && session.ConnectedEndPoint.Address.Equals(ip))
                            {
                                radio.IsChecked = true;
                            }


                            var ipString = ip.ToString();
                            radio.Content = ipString + " 测速中";
                            var ping = new Ping();
                            try
                            {
                                var reply = await ping.SendPingAsync(ip);

                                if (reply.Status == IPStatus.Success)
                                {
                                    var time = reply.RoundtripTime;//延迟
                                    var keyClass = string.Empty;
                                    if (time < 100)
                                    {
                                        keyClass = "快";
                                    }
                                    else if (time < 500)
                                    {
                                        keyClass = "中";
                                    }
                                    else if (time >= 500)
                                    {
                                        keyClass = "慢";
                                    }
                                    radio.Content = string.Format("{0} {1} {2} ms", ipString, keyClass, reply.RoundtripTime);
                                }
                                else
                                {
                                    radio.Content = ipString + " 无响应";
                                }
                            }
                            catch
                            {
                                radio.Content = ipString + " 无响应";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace, true);
            }
        }

        void Edit_BtnClick(object sender, RoutedEventArgs e)
        {
            stateMenu.Open();
        }

        void Close_BtnClick(object sender, EventArgs e)
        {
            stateMenu.Close();
        }
    }
}
