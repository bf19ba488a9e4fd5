/*
 * Builds a row of industry tags from the list of names the view model supplies and forwards the
 * chosen tag to a bound command. As on the exchange page, the constructor pushes the InitHangYeBar
 * delegate to the view model's InitHangYeBarHandle and pulls in the selection command. Clicks
 * bubbling through the bar reach one handler, which also logs an analytics action. Unlike the
 * exchange page, the command receives the tag control itself, whose Tag holds an integer position.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public partial class HangYeFuturesPage : PrivotecControl
    {
        public HangYeFuturesPage()
        {
            InitializeComponent();
            BlockDataGrid?.SetTableFocus();

            this.HangYeBar.AddHandler(Button.ClickEvent, TagClickHandler);

            SetValue(InitHangYeBarProperty, (Action<List<string>>)InitHangYeBar);
            this.Bind(InitHangYeBarProperty, new Binding("InitHangYeBarHandle", BindingMode.OneWayToSource));
            this.Bind(HangYeSelectionChangedProperty, new Binding("HangYeSelectionChangedCommand", BindingMode.OneWay));
        }
        #region 依赖属性

        public ICommand HangYeSelectionChanged
        {
            get => GetValue(HangYeSelectionChangedProperty);
            set => SetValue(HangYeSelectionChangedProperty, value);
        }

        public static readonly StyledProperty<Action<List<string>>> InitHangYeBarProperty =
            AvaloniaProperty.Register<HangYeFuturesPage, Action<List<string>>>(nameof(InitHangYeBar));//初始化菜单栏数据

        public static readonly StyledProperty<ICommand> HangYeSelectionChangedProperty =
            AvaloniaProperty.Register<HangYeFuturesPage, ICommand>(nameof(HangYeSelectionChanged));//菜单点击回调
        #endregion

        /// <summary>
        /// 初始化菜单条
        /// </summary>
        public void InitHangYeBar(List<string> mainkindInfo)
        {
            // Each tag's Tag is its position in the list, starting at 0: names A, B, C get 0, 1, 2.
            // Labels are the names.
            int index = 0;
            // Existing tags are not removed first, so a second call appends another full set after
            // the first.
            foreach (var item in mainkindInfo)
            {
                PrivotecTag privotecTag = new PrivotecTag
                {
                    Content = item,
                    Margin = new Thickness(5, 3, 5, 3),
                    Tag = index
                };
                this.HangYeBar.Children.Add(privotecTag);
                index++;
            }
            // Every call selects child 0 and sends it to the command, with no first-time flag;
            // after repeated calls that is still the first tag ever added.
            if(this.HangYeBar.Children.Count>0)
            {
                PrivotecTag privotecTagFirst = this.HangYeBar.Children[0] as PrivotecTag;
                HangYeSelectionChanged?.Execute(privotecTagFirst);
                privotecTagFirst.IsChecked = true;
            }
          

        }

        private void TagClickHandler(object sender, RoutedEventArgs args)
        {
            if (args.Source is PrivotecTag kindTag)
            {
                // The whole tag is passed rather than a string, so the command can use both its
                // label and its index Tag.
                HangYeSelectionChanged?.Execute(kindTag);
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "期货_行业分类." + kindTag.Content.ToString() });
            }
        }
        public override void StartRefreshData()
        {
            BlockDataGrid?.SetTableFocus();
        }
    }

}
