/*
 * Shows a regional exchange's contracts as a row of product tags above a securities grid. The
 * constructor hands the view model a delegate to InitKindBar through a one-way-to-source binding,
 * and takes the selection command through a one-way binding. This lets the view model drive tag
 * building while the page reports choices back. Clicks from any tag are caught once at the bar,
 * turned into a command call with the tag's name string, and logged as an analytics action.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DrabeTia.Page.ViewModels;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public partial class GuangZhouFuturesPage : PrivotecControl
    {
        public GuangZhouFuturesPage()
        {
            // Set before InitializeComponent so the first InitKindBar call that rebuilds the bar
            // can auto-select a tag.
            _isFirstInit = true;
            InitializeComponent();
            BlockDataGrid?.SetTableFocus();

            // One handler on the bar serves every tag, including tags added later, because Click
            // events bubble up from each tag.
            this.GuangZhouKindBar.AddHandler(Button.ClickEvent, TagClickHandler);

            // The value is set before binding so the OneWayToSource binding pushes this delegate
            // out to the view model's InitKindBarHandle.
            SetValue(InitKindBarProperty, new FuturesKindDataHandle(InitKindBar));
            this.Bind(InitKindBarProperty, new Binding("InitKindBarHandle", BindingMode.OneWayToSource));
            this.Bind(KindSelectionChangedProperty, new Binding("KindSelectionChangedCommand", BindingMode.OneWay));
        }

        private bool _isFirstInit;

        /// <summary>
        /// 初始化菜单条
        /// </summary>
        public void InitKindBar(List<string> nameList, Block block)
        {
            bool hasTags = nameList.Any();
            if (!hasTags)
            {
                this.GuangZhouKindBar.Children.RemoveRange(1, this.GuangZhouKindBar.Children.Count - 1);
            }
            else
            {
                // Child 0 is left out of the count, so the bar is rebuilt only when the tag count
                // changes: with 4 children and 3 names nothing is redrawn, even if the names are
                // new.
                bool isSame = (this.GuangZhouKindBar.Children.Count - 1) == nameList.Count;//保持一致不发生刷新
                if (!isSame)
                {
                    this.GuangZhouKindBar.Children.RemoveRange(1, this.GuangZhouKindBar.Children.Count - 1);
                    foreach (var kind in nameList)
                    {
                        PrivotecTag privotecTag = new PrivotecTag
                        {
                            Content = kind,
                            Margin = new Thickness(5, 3, 5, 3),
                            Tag = kind
                        };
                        this.GuangZhouKindBar.Children.Add(privotecTag);
                    }
                    //默认选中第一个
                    if (_isFirstInit && this.GuangZhouKindBar.Children.Count > 0)
                    {
                        var privotecTagFirst = this.GuangZhouKindBar.Children[0] as PrivotecTag;
                        if (privotecTagFirst.Tag is string kind)
                        {
                            KindSelectionChanged?.Execute(kind);
                            privotecTagFirst.IsChecked = true;
                            _isFirstInit = false;
                        }
                    }
                }
            }
        }

        private void TagClickHandler(object sender, RoutedEventArgs args)
        {
            if (args.Source is PrivotecTag kindTag && kindTag.Tag is string kind)
            {
                // The command receives the tag's name string; analytics gets the fixed exchange
                // prefix joined with the displayed content.
                KindSelectionChanged?.Execute(kind);
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "期货_广期所." + kindTag.Content.ToString() });
            }
        }

        public override void StartRefreshData()
        {
            // Each refresh returns keyboard focus to the grid.
            BlockDataGrid?.SetTableFocus();
        }

        #region 依赖属性

        public ICommand KindSelectionChanged
        {
            get => GetValue(KindSelectionChangedProperty);
            set => SetValue(KindSelectionChangedProperty, value);
        }

        public static readonly StyledProperty<FuturesKindDataHandle> InitKindBarProperty =
            AvaloniaProperty.Register<GuangZhouFuturesPage, FuturesKindDataHandle>(nameof(InitKindBar));//初始化菜单栏数据

        public static readonly StyledProperty<ICommand> KindSelectionChangedProperty =
            AvaloniaProperty.Register<GuangZhouFuturesPage, ICommand>(nameof(KindSelectionChanged));//菜单点击回调
        #endregion
    }

}
