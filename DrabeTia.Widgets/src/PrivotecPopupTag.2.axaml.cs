/*
 * Shows a tag that holds one selected item, with a drop-down button that opens a popup list of
 * Items. Picking an entry sets SelectedItem, raises SelectedChanged, closes the popup and sets
 * IsChecked. While the popup is open, a tunnelling pointer handler on the top level and the
 * window's Deactivated event can both close it. Both are attached in TagPopup_Opened and removed
 * in TagPopup_Closed. Opening also moves the list highlight to SelectedItem. When Items changes
 * and nothing is selected yet, the first item becomes the default.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using DrabeTia.UI.Avalonia.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 弹出式多选项标签
    /// </summary>
    public class PrivotecPopupTag : UserControl
    {
        /// <summary>
        /// Holds the pointer-press handler registration from TagPopup_Opened, so TagPopup_Closed
        /// can dispose it and remove the handler.
        /// </summary>
        private IDisposable _subscritpionOnOpen;

        private readonly PrivotecTag _radioTag;
        private readonly TextBlock _tagText;
        private readonly PrivotecIcon _btnDown;
        private readonly Popup _tagPopup;
        private readonly ListBox _tagListBox;

        /// <summary>
        /// 标签的事件绑定名称。RadioButton的特性， GroupName 
        /// </summary>
        public static readonly StyledProperty<string> GroupNameProperty = AvaloniaProperty.Register<PrivotecPopupTag, string>(nameof(GroupName));

        /// <summary>
        /// 选择的选项
        /// </summary>
        public static readonly StyledProperty<Glue.PrivotecPopupTagMode> SelectedItemProperty =
            AvaloniaProperty.Register<PrivotecPopupTag, Glue.PrivotecPopupTagMode>(nameof(SelectedItem));

        /// <summary>
        /// 标签的选项
        /// </summary>
        public static readonly StyledProperty<IEnumerable<Glue.PrivotecPopupTagMode>> ItemsProperty =
            AvaloniaProperty.Register<PrivotecPopupTag, IEnumerable<Glue.PrivotecPopupTagMode>>(nameof(Items));

        /// <summary>
        /// 选项的选中状态
        /// </summary>
        public static readonly StyledProperty<bool> IsCheckedProperty =
            AvaloniaProperty.Register<PrivotecPopupTag, bool>(nameof(IsChecked));

        /// <summary>
        /// Runs once for the class, so the Items change handler applies to every instance.
        /// </summary>
        static PrivotecPopupTag()
        {
            ItemsProperty.Changed.Subscribe(ItemsPropertyChanged);
        }

        /// <summary>
        /// 绑定内容变化事件
        /// </summary>
        /// <param name="args"></param>
        private static void ItemsPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            // Acts only when the new value is a non-null sequence. Setting Items to null leaves
            // SelectedItem as it is, and an existing SelectedItem is kept even if the new list
            // lacks it. For example, Items [A, B] with no selection gives A, while an empty list
            // gives null.
            if (args.NewValue is IEnumerable<Glue.PrivotecPopupTagMode> list && args.Sender is PrivotecPopupTag tag)
            {
                //如果没有默认选项，那么给定第一个选项作为默认选项
                tag.SelectedItem = tag.SelectedItem == null ? list.FirstOrDefault() : tag.SelectedItem;
            }
        }

        /// <summary>
        /// RadioButton不可设值的特性之一
        /// </summary>
        public string GroupName
        {
            get => GetValue(GroupNameProperty);
            set => SetValue(GroupNameProperty, value);
        }

        /// <summary>
        /// 选择的选项
        /// </summary>
        public Glue.PrivotecPopupTagMode SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// 标签的选项
        /// </summary>
        public IEnumerable<Glue.PrivotecPopupTagMode> Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        /// <summary>
        /// 选项的选中状态
        /// </summary>
        public bool IsChecked
        {
            get => GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// 选项数量
        /// </summary>
        public int Count => _tagListBox != null ? _tagListBox.ItemCount : 0;

        /// <summary>
        /// 选择事件
        /// </summary>
        public event EventHandler<Glue.PrivotecPopupTagMode> SelectedChanged;

        /// <summary>
        /// ctor
        /// </summary>
        public PrivotecPopupTag()
        {
            // The XAML must be loaded before the FindControl lookups, or the named parts are not
            // found.
            InitializeComponent();
            _radioTag = this.FindControl<PrivotecTag>("RadioTag");
            _tagText = this.FindControl<TextBlock>("TagText");
            _btnDown = this.FindControl<PrivotecIcon>("BtnDown");
            _tagPopup = this.FindControl<Popup>("TagPopup");
            _tagListBox = this.FindControl<ListBox>("PrivotecPopupTagListBox");
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// 弹出式多选标签 -- 选择的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioTag_Checked(object sender, RoutedEventArgs e)
        {
            // Raises SelectedChanged only when an item is selected.
            if (SelectedItem != null)
                SelectedChanged?.Invoke(this, SelectedItem);
        }

        /// <summary>
        /// 弹出式多选标签 -- 向下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnDown_Click(object sender, RoutedEventArgs e)
        {
            // Only opens the popup; closing happens through a pointer press, window deactivation
            // or an item pick.
            _tagPopup.IsOpen = true;
        }

        private void TagPopup_Opened(object sender, EventArgs e)
        {
            //当窗体是窗口形式
            if (this.GetVisualRoot() is TopLevel topLevel)
            {
                //焦点不是此控件下的可见元素
                _subscritpionOnOpen = topLevel.AddDisposableHandler(InputElement.PointerPressedEvent, (s, c) =>
                {
                    // Tunnel routing lets the top level see the press before its target does. A
                    // press closes the popup when its source belongs to the same visual root as
                    // this control; sources under any other root are ignored.
                    if (_tagPopup.IsOpen && c.Source is IVisual source && source.GetVisualRoot() == topLevel)
                    {
                        this._tagPopup.IsOpen = false;
                    }
                }, RoutingStrategies.Tunnel);
            }

            // Losing window activation also closes the popup; TagPopup_Closed detaches this
            // handler again.
            if (this.GetVisualRoot() is Window window)
            {
                // 窗体失去活动状态
                window.Deactivated += Root_Deactivated;
            }

            // IndexOf uses Equals to find the position. For example, Items [A, B, C] with
            // SelectedItem B gives index 1. Null Items, or a SelectedItem not in the list, gives
            // -1 and no highlight.
            _tagListBox.SelectedIndex = Items?.ToList().IndexOf(SelectedItem) ?? -1;
        }

        private void TagPopup_Closed(object sender, EventArgs e)
        {
            // Looks up the root window again so the handler added on open is removed from the same
            // window.
            if (this.GetVisualRoot() is Window window)
            {
                window.Deactivated -= Root_Deactivated;
            }

            // Disposing removes the pointer handler; clearing the field makes a second close do
            // nothing.
            _subscritpionOnOpen?.Dispose();
            _subscritpionOnOpen = null;
        }

        private void Root_Deactivated(object sender, EventArgs e)
        {
            _tagPopup.IsOpen = false;
        }

        private void ListItem_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (sender is Grid grid)
            {
                // Compares each item with the object stored in the clicked Grid's Tag. If several
                // items are equal, the last one wins. If none match, SelectedItem stays unchanged,
                // yet SelectedChanged still fires with it.
                foreach (Glue.PrivotecPopupTagMode item in Items)
                {
                    if (item.Equals(grid.Tag))
                    {
                        SelectedItem = item;
                    }
                }

                SelectedChanged?.Invoke(this, SelectedItem);
            }

            // Runs even when the sender is not a Grid.
            _tagPopup.IsOpen = false;
            // Marks the tag checked after any pick from the list.
            this.IsChecked = true;
        }
    }
}
