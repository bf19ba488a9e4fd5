/*
 * Shows captured request and response records and lets the user pick which data server each
 * service group uses. Selecting a record fills the request text, the XML reply and a grid built
 * from the reply table. Opening the server menu builds its items once, after login, from the v2
 * and v3 server groups. It then marks the address each group's session is connected to and pings
 * every address to label its response time. Checking an address switches that group's session to
 * it. The view model is shared through Desktop.Instance, and its monitoring is stopped when the
 * window closes.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.Glue;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.ViewBase;
using Privotec.Core;
using Privotec.Core.Protocols;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Privotec.Core.Common;
using System;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Page.Views
{
    /// <summary>
    /// 监控质量界面类
    /// </summary>
    public class DebugWindow : WindowImplBase
    {
        #region Fields

        /// <summary>
        /// Set once the server menu has been built after a user token exists, so later menu
        /// openings reuse the same items instead of rebuilding them.
        /// </summary>
        private bool isLogin;
        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        public DebugWindow()
        {
            // When PowerOn is false the window gets no XAML, no named controls and no view model,
            // and Desktop is not pointed at it.
            if(Desktop.PowerOn == false)
            {
                return;
            }

            this.InitializeComponent();
            // The view model and this window are stored on Desktop.Instance so other code can
            // reach them; the DataContext is set only after the named controls are found.
            DebugViewModel vmodel = new DebugViewModel();
            Desktop.Instance.DebugViewModel = vmodel;
            Desktop.Instance.DebugWindow = this;
            this.DataContext = vmodel;
        }

        protected override void OnClosed(EventArgs e)
        {
            (DataContext as DebugViewModel)?.StopMonitor();
            base.OnClosed(e);
        }

        private async void UpdateStateList()
        {
            await UpdateStateListAsync();
        }

        private async Task UpdateStateListAsync()
        {
            // Runs only once, after login has produced a user token; v2 groups are listed before
            // v3 groups, each with its own default heading.
            if (isLogin == false && DataCenter.Current.UserToken != null)
            {
                isLogin = true;
                stateMenu.ItemsSource = (await GetStateMenuList("v2 默认服务", DataCenter.Current.ServerGroupsV2))
                    .Concat(await GetStateMenuList("v3 默认服务", DataCenter.Current.ServerGroupsV3));
            }
        }

        private void SelectedItemChange(object sender, SelectionChangedEventArgs args)
        {
            // Empty AddedItems means a deselection, so the three panes keep what they last showed.
            if (args.AddedItems?.Count <= 0)
            {
                return;
            }

            var logData = args.AddedItems[0] as MonitorData;
            ResponseXml.Text = logData.ResponseXml;
            RequestString.Text = logData.RequestString;
            SetResponseDataTable(logData.ResponseTable);
        }

        private void SetResponseDataTable(DataTable dt)
        {
            // Old columns are cleared first so a previous table's columns never remain; on a null
            // or empty table the grid is left with no columns and its ItemsSource unchanged.
            RequestTable.Columns.Clear();
            RequestTable.HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Visible;
            RequestTable.VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Visible;
            if (dt == null || dt.Rows.Count <= 0)
            {
                return;
            }

            var columns = dt.Columns;
            for (var i = 0; i < columns.Count; i++)
            {
                // Columns bind by position into each DataRowView's row, so the third column binds
                // Row.ItemArray[2], headed by that column's caption.
                RequestTable.Columns.Add(new DataGridTextColumn
                {
                    Header = columns[i].Caption,
                    Binding = new Avalonia.Data.Binding(string.Format("Row.ItemArray[{0}]", i))
                });
            }
            RequestTable.ItemsSource = dt.DefaultView;
        }

        private async void StateMenu_MenuOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                await UpdateStateListAsync();
                if (stateMenu?.ItemsSource == null)
                {
                    return;
                }

                foreach (Control item in stateMenu.ItemsSource)
                {
                    if (item is RadioButton radioButton)
                    {
                        var session = DataCenter.Current.FindSessionByTags(radioButton.GroupName);
                        var ipEndPoint = ((item as RadioButton).Tag as Tuple<DataServerGroup, IPAddress>).Item2;
                        // The radio button for the address the group's session is connected to is
                        // checked; its change handler then finds the addresses equal and does not
                        // switch.
                        if (session?.ConnectedEndPoint != null && session.ConnectedEndPoint.Address.Equals(ipEndPoint))
                        {
                            radioButton.IsChecked = true;
                        }

                        // The label shows a measuring state while the ping is pending and is then
                        // replaced with the result.
                        var ip = ipEndPoint.ToString();
                        radioButton.Content = $"{ip} 测速中";
                        try
                        {
                            using Ping pingSender = new Ping();
                            var reply = await pingSender.SendPingAsync(ipEndPoint);
                            if (reply.Status == IPStatus.Success)
                            {
                                var time = reply.RoundtripTime;
                                var sped = string.Empty;
                                // Under 100 ms is fast, 100 to 499 ms is medium, 500 ms and over
                                // is slow; a 230 ms reply gives the medium label followed by "230
                                // ms".
                                if (time < 100)
                                {
                                    sped = "快";
                                }
                                else if (time < 500)
                                {
                                    sped = "中";
                                }
                                else if (time >= 500)
                                {
                                    sped = "慢";
                                }

                                radioButton.Content = $"{ip} {sped} {reply.RoundtripTime} ms";
                            }
                            else
                            {
                                radioButton.Content = $"{ip} 无响应";
                            }
                        }
                        catch
                        {
                            // A ping that throws is shown the same as one that fails, so one bad
                            // address does not stop the remaining labels.
                            radioButton.Content = $"{ip} 无响应";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure while updating the menu is logged as a warning with its stack
                // trace.
                Logger.Warning(ex.Message + ex.StackTrace, true);
            }
        }

        /// <summary>
        /// Each group adds a heading of its comma-joined service tags, or the default name when it
        /// has none, followed by one radio button per address. That heading text is also the
        /// GroupName, which keeps one choice per group and is the key used to find its session.
        /// </summary>
        private async Task<List<Control>> GetStateMenuList(string defaultName, IList<DataServerGroup> serverGroups)
        {
            var items = new List<Control>();
            foreach (var group in serverGroups)
            {
                var tagString = string.Join(',', group.ServiceTags);
                if (string.IsNullOrEmpty(tagString))
                {
                    tagString = defaultName;
                }

                items.Add(new TextBlock() { Text = tagString });
                var addressList = await group.GetAddressList();
                foreach (var ipAddress in addressList)
                {
                    var ipItem = new PrivotecRadioButton()
                    {
                        Content = ipAddress.ToString(),
                        GroupName = tagString,
                        Tag = new Tuple<DataServerGroup, IPAddress>(group, ipAddress),
                    };
                    // Switches only when the session is not already on this address, using the
                    // group's port; with no session for the tag string the button is unchecked
                    // again.
                    ipItem.IsCheckedChanged += async (_, e) =>
                    {
                        if (ipItem.IsChecked == true)
                        {
                            var session = DataCenter.Current.FindSessionByTags(tagString);
                            if (session != null)
                            {
                                if (session.ConnectedEndPoint == null || !session.ConnectedEndPoint.Address.Equals(ipAddress))
                                {
                                    var result = await DataCenter.Current.ManuSwitchSession(tagString, new IPEndPoint(ipAddress, group.Port));
                                    if (result != null && result.IsSuccess)
                                    {
                                        Logger.Info($"站点切换成功：{ipAddress}:{group.Port}", true);
                                    }
                                }
                            }
                            else
                            {
                                ipItem.IsChecked = false;
                            }
                        }
                    };
                    items.Add(ipItem);
                }
            }

            return items;
        }

        #region InitializeComponent

        /// <summary>
        /// With loadXaml false, the named controls are only looked up and no XAML is loaded.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                   
                AvaloniaXamlLoader.Load(this);
               
            }
            this.Monitor = this.FindControl<global::Avalonia.Controls.Button>("Monitor");
            this.stateName = this.FindControl<global::Avalonia.Controls.TextBlock>("stateName");
            this.stateMenu = this.FindControl<global::Avalonia.Controls.ContextMenu>("stateMenu");
            this.filterList = this.FindControl<global::Avalonia.Controls.ComboBox>("filterList");
            this.MonitarDatas = this.FindControl<global::Avalonia.Controls.ListBox>("MonitarDatas");
            this.RequestString = this.FindControl<global::Avalonia.Controls.TextBox>("RequestString");
            this.RequestTable = this.FindControl<global::Avalonia.Controls.DataGrid>("RequestTable");
            this.ResponseXml = this.FindControl<global::Avalonia.Controls.TextBox>("ResponseXml");
        }

        internal Avalonia.Controls.Button Monitor;
        internal Avalonia.Controls.TextBlock stateName;
        internal Avalonia.Controls.ContextMenu stateMenu;
        internal Avalonia.Controls.ComboBox filterList;
        internal Avalonia.Controls.ListBox MonitarDatas;
        internal Avalonia.Controls.TextBox RequestString;
        internal Avalonia.Controls.DataGrid RequestTable;
        internal Avalonia.Controls.TextBox ResponseXml;

        #endregion

        private void Monitor_Click(object c, Avalonia.Input.TappedEventArgs d)
        {
            // Opens the server menu when the Monitor button is tapped.
            stateMenu.Open();
        }

        private void Window_Closed(object c, System.EventArgs d)
        {
            // The server menu is closed together with the window.
            stateMenu.Close();
        }
    }
}
