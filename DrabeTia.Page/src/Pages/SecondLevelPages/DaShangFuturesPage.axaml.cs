/*
 * Builds the tab row for futures categories and forwards tab choices to a view model. The
 * constructor gives the view model a handle to InitKindBar by writing it into a binding. The view
 * model calls that handle with category names, and InitKindBar rebuilds the tags behind the
 * panel's first child. On the first rebuild it auto-selects the first child. Clicks on any tag
 * bubble to one panel handler, which runs the KindSelectionChanged command with the tag's name and
 * sends an analytics event.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Widgets;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Interactivity;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Layout;
using Avalonia;
using DrabeTia.Page.ViewModels;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public partial class DaShangFuturesPage : PrivotecControl
    {
        /// <summary>
        /// Receives a category name string on each selection; its value flows one way from the view
        /// model's KindSelectionChangedCommand.
        /// </summary>
        public ICommand KindSelectionChanged
        { 
            get => GetValue(KindSelectionChangedProperty);
            set => SetValue(KindSelectionChangedProperty, value);
        }

        /// <summary>
        /// Holds a FuturesKindDataHandle that wraps InitKindBar, so the view model can trigger
        /// rebuilds of the tab row.
        /// </summary>
        public static readonly StyledProperty<FuturesKindDataHandle> InitKindBarProperty =
            AvaloniaProperty.Register<DaShangFuturesPage, FuturesKindDataHandle>("InitKindBar");

        public static readonly StyledProperty<ICommand> KindSelectionChangedProperty =
            AvaloniaProperty.Register<DaShangFuturesPage, ICommand>("KindSelectionChanged");


        /// <summary>
        /// Cleared only after an automatic first selection succeeds, so that selection happens at
        /// most once per page.
        /// </summary>
        private bool _isFirstInit = true;

        public DaShangFuturesPage()
        {
            InitializeComponent();
            BlockDataGrid?.SetTableFocus();
            // A single handler on the panel catches Click events bubbling up from every tag,
            // including tags added later, so new tags need no handler of their own.
            DaShangKindBar.AddHandler(Button.ClickEvent, TagClickHandler);
            // The value is set before the OneWayToSource binding below, so the binding has a
            // handle to push into the view model's InitKindBarHandle.
            SetValue(InitKindBarProperty, new FuturesKindDataHandle(InitKindBar));
            this.Bind(InitKindBarProperty, new Avalonia.Data.Binding("InitKindBarHandle") { Mode = Avalonia.Data.BindingMode.OneWayToSource });
            this.Bind(KindSelectionChangedProperty, new Avalonia.Data.Binding("KindSelectionChangedCommand") { Mode = Avalonia.Data.BindingMode.OneWay });
        }

        /// <summary>
        /// 初始化板块条
        /// </summary>
        /// <param name="nameList"></param>
        /// <param name="block"></param>
        public void InitKindBar(List<string> nameList, Block block)
        {
            // An empty list strips every child but the first; a non-empty list rebuilds only when
            // the tag count differs.
            bool any = nameList.Any();
            if (!any)
            {
                //如果为空,则表示需要清空分类板块，即除了第一个“资金流”板块外，其他的需要移除；且只移除一次有数据时所添加的控件
                DaShangKindBar.Children.RemoveRange(1, DaShangKindBar.Children.Count - 1);
            }
            else
            {
                //根据数据长度来判断，如果Panel中的Children数量与返回数据数量不同，才进行添加操作
                if (DaShangKindBar.Children.Count - 1 != nameList.Count)
                {
                    //如果不为空，则分类数据不是第一次，不用判断移除，因为可能添加的板块与原有板块相同
                    DaShangKindBar.Children.RemoveRange(1, DaShangKindBar.Children.Count - 1);
                    //数据不为空，则需要根据传入的Block（BankuaiDownload）和 nameList（按分类划分的板块名字的集合）进行初始化，如果为第一次初始化（_isFirstInit），则自动选择第一个按钮，模拟鼠标点击
                    foreach (var item in nameList)
                    {
                        //根据每一种类别来添加一个HevoTag控件
                        PrivotecTag tag = new PrivotecTag
                        {
                            Content = item,
                            Margin = new Avalonia.Thickness(5, 3, 5, 3),
                            Tag = item
                        };
                        // With 3 names and 2 children, 1 ≠ 3 triggers a rebuild to 4 children; a
                        // later call with 3 names sees 4 - 1 = 3 and leaves the bar untouched.
                        DaShangKindBar.Children.Add(tag);
                    }

                    //如果是第一次, 默认为第一项资金流
                    if (_isFirstInit && DaShangKindBar.Children.Count > 0)
                    {
                        PrivotecTag tagBox = DaShangKindBar.Children[0] as PrivotecTag;
                        string tagName = tagBox.Tag as string;
                        // If the first child's Tag is not a string, nothing is selected and
                        // _isFirstInit stays true, so the next rebuild tries again.
                        if (tagName != null)
                        {
                            KindSelectionChanged?.Execute(tagName);
                            //激活复选
                            tagBox.IsChecked = true;
                            _isFirstInit = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 板块条点击事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void TagClickHandler(object sender, RoutedEventArgs args)
        {
            // Clicks from other sources, or from tags whose Tag is not a string, are ignored.
            if (args.Source is PrivotecTag tag && tag.Tag is string nameKey)
            {
                KindSelectionChanged?.Execute(nameKey);

                // CBAS 数据埋点 左键 -> 国际商品页面 - 页签
                Privotec.Cbas.PrivotecCbas.Current.SendAction(Privotec.Cbas.CbasKeyInput.NoneKey,
                Privotec.Cbas.CbasMouseInput.LeftButtonDown, new string[] { $"期货_国际商品.{tag.Content}" });
            }
        }

        /// <summary>
        /// Refreshing only puts focus back on the grid's table, as the constructor also does.
        /// </summary>
        public override void StartRefreshData()
        {
            BlockDataGrid?.SetTableFocus();
        }
    }
}
