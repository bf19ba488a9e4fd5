/*
 * Shows a list of block tags as a row of inline tags and folds the ones that do not fit the
 * container width into a popup list of simple tags. Setting ThridBlockList copies the items into
 * ThridBlockMainList, keeps the selection or moves it to the first item, and posts a width pass.
 * Changes to the container's Bounds run the same pass. That pass works out how many tags fit and
 * calls DisplayHandle, which moves tags between the two lists and then reapplies the selection
 * through SetSelectedItem. A click in either list updates _selectedBlock and raises BlockChanged.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using DynamicData;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DrabeTia.Widgets
{
    public class ThridBlockWidget : PrivotecControl
    {
        /// <summary>
        /// The change handler registered in the static constructor rebuilds both lists whenever
        /// this property is assigned.
        /// </summary>
        public static readonly StyledProperty<IEnumerable<BlockTagModel>> ThridBlockListProperty = AvaloniaProperty.Register<ThridBlockWidget, IEnumerable<BlockTagModel>>(nameof(ThridBlockList));

        /// <summary>
        /// Holds the inline tags. DisplayHandle moves tags from the end of this list to the front
        /// of ThridBlockSimpleList and back again, so the two lists together keep the order of the
        /// source.
        /// </summary>
        public ObservableCollection<BlockTagModel> ThridBlockMainList { get; set; } = new ObservableCollection<BlockTagModel>();

        /// <summary>
        /// Holds the overflow tags, each wrapped as a PrivotecPopupTagMode whose Tag holds the
        /// block.
        /// </summary>
        public ObservableCollection<PrivotecPopupTagMode> ThridBlockSimpleList { get; set; } = new ObservableCollection<PrivotecPopupTagMode>();

        private readonly DockPanel _thridBlockContainer;
        private readonly ItemsControl _thridStockPagePanel;
        private readonly PrivotecPopupTag _thridStockPopupTag;

        private PrivotecPopupTagMode _simpleSelectedItem;                   // 简易选中的标签
        public PrivotecPopupTagMode SimpleSelectedItem
        {
            get => _simpleSelectedItem;
            set => this.RaiseAndSetIfChanged(ref _simpleSelectedItem, value);
        }

        private bool _isSimpleTagChecked;                               // 简易标签是否被选中
        /// <summary>
        /// This is true only while the selected block sits in the simple list. When it is false,
        /// SimpleSelectedItem may still point at the first simple item as an unchecked default.
        /// </summary>
        public bool IsSimpleTagChecked
        {
            get => _isSimpleTagChecked;
            set => this.RaiseAndSetIfChanged(ref _isSimpleTagChecked, value);
        }

        private bool _isShowSimple;                                     // 是否显示简易标签
        public bool IsShowSimple
        {
            get => _isShowSimple;
            set => this.RaiseAndSetIfChanged(ref _isShowSimple, value);
        }

        public IEnumerable<BlockTagModel> ThridBlockList
        {
            get => GetValue(ThridBlockListProperty);
            set => SetValue(ThridBlockListProperty, value);
        }

        private Privotec.Core.Block _selectedBlock;
        /// <summary>
        /// Setting a different block re-marks the checked tag in both lists. It does not raise
        /// BlockChanged, which only the click handlers raise.
        /// </summary>
        public Privotec.Core.Block SelectedBlock 
        {
            get => _selectedBlock;
            set
            {
                if (_selectedBlock != value)
                {
                    _selectedBlock = value;
                    SetSelectedItem(value);
                }
            }
        }

        public event EventHandler<Privotec.Core.Block> BlockChanged;

        static ThridBlockWidget()
        {
            ThridBlockListProperty.Changed.AddClassHandler<ThridBlockWidget>((o, e) => o.ThridBlockListPropertyChanged(e));
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public ThridBlockWidget()
        {
            InitializeComponent();

            // These names must match the controls declared in the XAML loaded just above.
            _thridBlockContainer = this.FindControl<DockPanel>("ThridBlockContainer");
            _thridStockPagePanel = this.FindControl<ItemsControl>("StockPagePanel");
            _thridStockPopupTag = this.FindControl<PrivotecPopupTag>("StockPopupTag");

            _thridStockPopupTag.SelectedChanged += StockPopupTag_SelectedChanged;
            _thridBlockContainer.PropertyChanged += ThridBlockContainer_PropertyChanged;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void ThridBlockListPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            var sender = (args.Sender as ThridBlockWidget);
            if (sender == null) return;

            // Both lists are cleared first, so the old simple tags and the old fold state are
            // dropped before the new items come in.
            sender.ThridBlockMainList.Clear();
            sender.ThridBlockSimpleList.Clear();

            IEnumerable<BlockTagModel> source = null;
            if (args.NewValue is IEnumerable<BlockTagModel> arrays)
            {
                source = arrays;
                sender.ThridBlockMainList.AddRange(arrays);
            }

            // If the new items no longer contain the current block, the first item's block becomes
            // the selection, or null for an empty list. It is written to the field, so
            // SelectedBlock's setter is skipped. If the new value is not a BlockTagModel sequence,
            // source stays null and the selection is kept.
            if (source != null && !source.Any(item => item.Block == sender._selectedBlock))
            {
                sender._selectedBlock = source.FirstOrDefault()?.Block;
            }

            //清掉旧的简易标签并标记选中；新标签布局后按容器宽度折叠
            sender.DisplayHandle(sender.ThridBlockMainList.Count);
            // Calling DisplayHandle with the full count moves nothing because the simple list is
            // empty; it only resets the simple flags and marks the selection. The fold is posted
            // at Loaded priority so it runs after the new tags have been laid out and have real
            // widths, and it reuses the resize handler with a made-up Bounds change.
            Avalonia.Threading.Dispatcher.UIThread.Post(() => sender.ThridBlockContainer_PropertyChanged(sender._thridBlockContainer,
                new AvaloniaPropertyChangedEventArgs<Rect>(sender._thridBlockContainer, BoundsProperty, default, sender._thridBlockContainer.Bounds, Avalonia.Data.BindingPriority.LocalValue)), Avalonia.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// mainlist标签点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void StockPagePanelButtonClickHandle(object sender, Avalonia.Interactivity.RoutedEventArgs args)
        {
            // Only a PrivotecTag whose Tag holds a Block counts. Checked states are not changed
            // here.
            if ((args.Source as PrivotecTag) is PrivotecTag privotecTag && 
                privotecTag.Tag is Privotec.Core.Block block)
            {
                _selectedBlock = block;
                BlockChanged?.Invoke(this, block);
            }
        }

        /// <summary>
        /// simplelist标签点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StockPopupTag_SelectedChanged(object sender, PrivotecPopupTagMode e)
        {
            if (e.Tag is Privotec.Core.Block block)
            {
                _selectedBlock = block;
                BlockChanged?.Invoke(this, block);
            }
        }

        /// <summary>
        /// 控件大小变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThridBlockContainer_PropertyChanged(object sender, Avalonia.AvaloniaPropertyChangedEventArgs e)
        {
            // Every other property change on the container is ignored.
            if (e.Property.Name.Equals("Bounds"))
            {
                if (e.NewValue is Rect rect)
                {
                    var containerWidth = rect.Width;
                    // All tags are taken to be as wide as the first generated container, or 69
                    // when none has been generated yet.
                    var tagWidth = (_thridStockPagePanel.ItemContainerGenerator.Containers?.FirstOrDefault()?.ContainerControl.Bounds.Width).GetValueOrDefault(69);
                    // The tag count spans both lists, so tags already folded into the popup count
                    // toward the width needed.
                    var containerCount = _thridStockPagePanel.ItemCount + _thridStockPopupTag.Count;
                    var sumContainerWidth = tagWidth * containerCount;
                    if (containerWidth > sumContainerWidth)
                    {
                        DisplayHandle(containerCount);
                    }
                    else
                    {
                        // The popup's width is reserved first. For example, a width of 400, a
                        // popup width of 60 and a tag width of 69 give floor(340 / 69) = 4 inline
                        // tags.
                        var mainListCount = (int)Math.Floor((containerWidth - _thridStockPopupTag.Width) / tagWidth);
                        DisplayHandle(mainListCount);
                    }
                }
            }
        }

        /// <summary>
        /// 显示处理，将simpleTag和TagItem进行控制转换
        /// </summary>
        /// <param name="mainListCount">主Tag展示的数量</param>
        private void DisplayHandle(int mainListCount)
        {
            // A count of zero or less, as when the container is narrower than the popup plus one
            // tag, leaves both lists unchanged.
            if (mainListCount < 1) return;

            if (ThridBlockMainList.Count > mainListCount)
            {
                var temp = new List<BlockTagModel>();
                // This walks down from the last index and inserts each item at index 0, so the
                // moved tags keep their order ahead of the ones already folded. With 6 inline tags
                // and a count of 4, index 5 is moved and then index 4, giving 4, 5, then the older
                // items.
                for (int i = ThridBlockMainList.Count - 1; i > mainListCount - 1; i--)
                {
                    //倒序开始，下标从高位到低位，插入的时候队列前面
                    var item = ThridBlockMainList[i];
                    var tagModel = new PrivotecPopupTagMode
                    {
                        Name = item.Name,
                        Tag = item.Block,
                    };
                    ThridBlockSimpleList.Insert(0, tagModel);
                    // A checked tag that moves into the popup becomes the checked simple
                    // selection.
                    if (item.IsChecked)
                    {
                        SimpleSelectedItem = tagModel;
                        IsSimpleTagChecked = true;
                    }
                    temp.Add(item);
                }
                // Removal waits until after the walk so the indexes stay valid while it runs.
                foreach (var item in temp)
                {
                    ThridBlockMainList.Remove(item);
                }
            }
            else if (ThridBlockMainList.Count < mainListCount)
            {
                var temp = new List<PrivotecPopupTagMode>();
                // The number of tags to pull back is taken from the head of the simple list, which
                // keeps the source order.
                for (int i = 0, count = (mainListCount - ThridBlockMainList.Count); i < count; i++)
                {
                    //从前往后开始取值
                    var item = ThridBlockSimpleList[i];
                    if (item.Equals(SimpleSelectedItem))
                    {
                        // The selected simple item takes its checked state back to its new inline
                        // tag, and the simple selection is cleared.
                        ThridBlockMainList.Add(new BlockTagModel(item.Name, item.Tag as Privotec.Core.Block, SimpleSelectedItem.Equals(item) && IsSimpleTagChecked));
                        SimpleSelectedItem = null;
                        IsSimpleTagChecked = false;
                    }
                    else
                    {
                        ThridBlockMainList.Add(new BlockTagModel(item.Name, item.Tag as Privotec.Core.Block));
                    }
                    temp.Add(item);
                }
                foreach (var item in temp)
                {
                    ThridBlockSimpleList.Remove(item);
                }
            }

            // The popup is shown only while at least one tag is folded.
            IsShowSimple = ThridBlockSimpleList.Count > 0;
            if (!IsShowSimple)
            {
                SimpleSelectedItem = null;
                IsSimpleTagChecked = false;
            }
            else if (SimpleSelectedItem == null || !IsSimpleTagChecked)
            {
                // When tags remain folded but none of them is checked, the first one is shown as
                // an unchecked default.
                SimpleSelectedItem = ThridBlockSimpleList.FirstOrDefault();
                IsSimpleTagChecked = false;
            }

            // Moving tags can leave the checked marks stale, so the current block is reapplied to
            // both lists.
            if (_selectedBlock != null)
                SetSelectedItem(_selectedBlock);
        }

        #region 选择处理

        /// <summary>
        /// 设置选择的block
        /// </summary>
        /// <param name="block"></param>
        private void SetSelectedItem(Privotec.Core.Block block)
        {
            foreach (var item in ThridBlockMainList)
            {
                // Each inline tag is checked only when its block equals the given one. Any match
                // clears the simple checked flag.
                item.IsChecked = item.Block.Equals(block);
                if (item.IsChecked)
                {
                    IsSimpleTagChecked = false;
                }
            }

            foreach (var item in ThridBlockSimpleList)
            {
                // A match in the popup becomes the checked simple selection. If the block is in
                // neither list, every inline tag ends up unchecked and the simple state is left as
                // it was.
                if ((item.Tag as Privotec.Core.Block).Equals(block))
                {
                    SimpleSelectedItem = item;
                    IsSimpleTagChecked = true;
                }
            }
        }
        #endregion
    }
}
