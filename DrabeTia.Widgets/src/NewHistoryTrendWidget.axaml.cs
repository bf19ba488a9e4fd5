/*
 * Wires the historical intraday chart, its cross-line mask and the quote-detail widgets to data
 * bindings, and passes the bound security to the chart. It also builds a checkbox list of chart
 * indicators inside a popup. Each checkbox's Tag holds its key/label pair, so toggling a box
 * switches that indicator on the chart, and GetCheckIndex reads the selected keys back from the
 * same boxes. RefreshTitleBar shows or hides the playback-related header items from a flag. The
 * chart only starts following the security once LoadWidget has run, because that subscription is
 * made there and not in the constructor.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Media;
using Privotec.Core;
using Privotec.Core.Common;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.Widgets;

public partial class NewHistoryTrendWidget : PrivotecControl
{
    public NewHistoryTrendWidget()
    {
        this.InitializeComponent();

        // The popup border gets the F3 brush colour at a fixed opacity, but only when that theme
        // resource is a SolidColorBrush. Otherwise the markup background is left as it is.
        if (TrendBlurryBorder is not null)
        {
            var borderColor = PrivotecTheme.Brushes[BrushKeys.F3] as SolidColorBrush;
            if (borderColor is not null)
            {
                var color = borderColor.Color;
                TrendBlurryBorder.Background = new SolidColorBrush(color, OpacityKeys.Opacity7);
            }
        }

        // The one-way binding takes SecurityChangeCommand from the current DataContext.
        this.Bind(SecurityChangeProperty, new Binding("SecurityChangeCommand", BindingMode.OneWay));

        this.PlayProgressBar.PlayStarted += PlayProgressBar_PlayStarted;
    }

    private void PlayProgressBar_PlayStarted()
    {
        // In the markup IsEnableControl is bound two-way to IsEnableCtrl, so setting it to true
        // here also writes true back to the view model.
        if (this.PlayProgressBar is not null)
        {
            this.PlayProgressBar.IsEnableControl = true;
        }
    }

    /// <summary>
    /// 加载Widget
    /// </summary>
    public void LoadWidget()
    {
        if (this.trendChart is not null)
        {
            // Each named child gets its bindings on its own, and the null checks skip any child
            // that is missing.
            PrivotecControlFactory.AddBinding(this.trendChart);
        }
        if (this.crossLine is not null)
        {
            PrivotecControlFactory.AddBinding(this.crossLine);
        }
        if (this.SecurityInfoWidget is not null)
        {
            PrivotecControlFactory.AddBinding(this.SecurityInfoWidget);
        }
        if (this.BidAskBoardWidget is not null)
        {
            PrivotecControlFactory.AddBinding(this.BidAskBoardWidget);
        }
        if (this.WatchBoardWidget is not null)
        {
            PrivotecControlFactory.AddBinding(this.WatchBoardWidget);
        }
        if (this.TradingHistoryWidget is not null)
        {
            PrivotecControlFactory.AddBinding(this.TradingHistoryWidget);
        }
        if (this.trendChart is not null)
        {
            this.trendChart.SetIsHistoryTrend(true);
        }
        // GetObservable emits the current value right away and then every change, so the chart
        // also receives a security that was set before LoadWidget ran.
        this.GetObservable(SecurityProperty).Subscribe(value =>
        {
            if (this.trendChart is not null)
            {
                this.trendChart.Security = value;
            }
        });
    }

    /// <summary>
    /// 指标设定面板初始化
    /// </summary>
    /// <param name="AllIndicators">所有指标</param>
    /// <param name="SelIndicators">已选中指标</param>
    public void InitIndexPanel(Dictionary<string, string> AllIndicators, HashSet<string> SelIndicators)
    {
        // The panel is rebuilt only when both collections are non-empty. An empty SelIndicators
        // leaves the old checkboxes in place, even when AllIndicators has entries.
        if (this.leftPanel is not null
            && AllIndicators is not null && AllIndicators.Count > 0
            && SelIndicators is not null && SelIndicators.Count > 0)
        {
            //清理 panel
            this.leftPanel.Children.Clear();
            foreach (var item in AllIndicators)
            {
                //创建 CheckBox
                var privotecControl_Check = new PrivotecCheckBox()
                {
                    Margin = new Thickness(0, 2, 0, 2),
                    Content = item.Value,
                    Tag = item,
                    FontSize = 12d,
                    VerticalContentAlignment = Avalonia.Layout.VerticalAlignment.Center,
                    IsChecked = SelIndicators.Contains(item.Key),
                };
                //绑定 修改事件
                privotecControl_Check.IsCheckedChanged += CheckBox_IsCheckedChanged;
                //panel.Children -> add
                this.leftPanel.Children.Add(privotecControl_Check);

                // IsChecked is set in the initializer before the handler is attached, so building
                // the list never fires CheckBox_IsCheckedChanged. The chart gets each starting
                // state only from this call, made with false as the last argument. For example,
                // AllIndicators {"MACD":…} with SelIndicators {"MACD"} calls
                // IndexSwitchClick("MACD", true, false).
                this.trendChart?.IndexSwitchClick(item.Key, privotecControl_Check.IsChecked, false);
            }
        }
    }

    /// <summary>
    /// 获取被选中指标类型
    /// </summary>
    public HashSet<string> GetCheckIndex()
    {
        var hashSet = new HashSet<string>();
        if (this.leftPanel is not null && this.leftPanel.Children is not null && this.leftPanel.Children.Count > 0)
        {
            foreach (var children in this.leftPanel.Children)
            {
                // IsChecked is a bool?, so an indeterminate (null) box counts as unchecked. The
                // result is an empty set if the panel was never filled.
                if (children is PrivotecCheckBox privotecControl_Check
                    && privotecControl_Check.IsChecked == true
                    && children.Tag is KeyValuePair<string, string> item)
                {
                    hashSet.Add(item.Key);
                }
            }
        }
        return hashSet;
    }

    /// <summary>
    /// 选中 checkbox Event => 触发 分时图绘图
    /// </summary>
    private void CheckBox_IsCheckedChanged(object? sender, RoutedEventArgs e)
    {
        if (sender is PrivotecCheckBox privotecControl_Check
            && privotecControl_Check.Tag is KeyValuePair<string, string> item
            && this.trendChart is not null)
        {
            // User toggles pass true as the last argument, unlike the initial setup in
            // InitIndexPanel.
            this.trendChart.IndexSwitchClick(item.Key, privotecControl_Check.IsChecked, true);
        }
    }

    /// <summary>
    /// 刷新标题栏信息
    /// </summary>
    public void RefreshTitleBar(bool bSupportPlayback, bool SupportSuperTrade)
    {
        //集合竞价
        if (this.AuctionLabel is not null)
        {
            // The auction label is hidden whatever the flags are.
            this.AuctionLabel.IsVisible = false;
        }
        //盘口金额/手数
        if (this.BoardAmountSet is not null)
        {
            this.BoardAmountSet.IsVisible = bSupportPlayback;
        }
        //盘口
        if (this.BoardLabel is not null)
        {
            this.BoardLabel.IsVisible = bSupportPlayback;
        }
        //集合竞价图标
        if (this.AuctionTipsLabel is not null)
        {
            this.AuctionTipsLabel.IsVisible = bSupportPlayback;
        }
        //播放进度条
        if (this.PlayProgressBar is not null)
        {
            this.PlayProgressBar.IsVisible = bSupportPlayback;
        }
        //盘口面板
        if (this.slotQuoteDetailLayout is not null && !bSupportPlayback)
        {
            // The quote panel is only ever hidden here. When playback is supported, its visibility
            // stays with the RightGridVisibility binding.
            this.slotQuoteDetailLayout.IsVisible = false;
        }
        //SuperTradeLabel 标签
        if (this.SuperTradeLabel is not null)
        {
            // The super-trade jump button is hidden whatever the flags are.
            this.SuperTradeLabel.IsVisible = false;
        }
    }

    /// <summary>
    /// 版本状态控制
    /// </summary>
    /// <returns>是否支持</returns>
    private bool IsSupportLoad(HideStatus status)
    {
        //0 全支持  1 仅游客版支持   2 仅非游客版支持
        bool isSupport = true;
        // If both flags are set, the result is always false. A guest fails the HideGuest test and
        // the HideOnly test is then skipped. A non-guest passes the first test, but HideOnly then
        // sets the result to IsGuest, which is false.
        if (status != HideStatus.Support)
        {
            if ((status & HideStatus.HideGuest) == HideStatus.HideGuest && isSupport)
            {
                isSupport = !DataCenter.Current.UserToken.IsGuest;
            }
            if ((status & HideStatus.HideOnly) == HideStatus.HideOnly && isSupport)
            {
                isSupport = DataCenter.Current.UserToken.IsGuest;
            }
        }
        return isSupport;
    }

    /// <summary>
    /// 全部指标设定面板 Click
    /// </summary>
    private void IndexBtn_Click(object? sender, RoutedEventArgs e)
    {
        if (this.TrendBlurry is not null)
        {
            // The popup holds the indicator checkboxes, and light dismiss closes it when the user
            // clicks outside.
            this.TrendBlurry.IsOpen = true;
        }
    }

    /// <summary>
    /// 获取走势图纵向中心位置
    /// </summary>
    public double GetTrendBondCenterY()
    {
        if (this.trendChart is not null)
        {
            // Bounds is relative to the parent slot border, so this Y is in the parent's
            // coordinates. It returns 0 when the chart is missing.
            return this.trendChart.Bounds.Center.Y;
        }
        return 0;
    }
}
