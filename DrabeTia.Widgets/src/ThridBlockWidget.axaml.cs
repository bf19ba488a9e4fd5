/*
 * Splits a bound list of sector tags between a horizontal strip of buttons and a drop-down tag,
 * depending on how wide the dock panel is. A new list puts every tag in the strip, keeps the
 * current sector if it is still present, and folds as a resize would once it is laid out. Each
 * Bounds change of the container works out how many buttons fit and calls DisplayHandle.
 * DisplayHandle moves tags from the end of the strip to the front of the drop-down, or back again,
 * then re-marks the sector through SetSelectedItem. A click in either place stores the sector and
 * raises BlockChanged.
 */
namespace DrabeTia.Widgets;

using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using DynamicData;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Core;
using DrabeTia.Resources;
using DrabeTia.Util.Inherit;
using ReactiveUI;

/// <summary>
/// ThridBlockWidget.xaml 的交互逻辑
/// </summary>
public partial class ThridBlockWidget : PrivotecControl
{
    /// <summary>
    /// 板块切换事件，分时页热力图、板块强度趋势图或k线图
    /// </summary>
    public event EventHandler<Block>? BlockChanged;

    #region =============================================================== xaml viewmodel

    /// <summary>
    /// Source list for the widget; each new value refills ThridBlockMainList through
    /// ThridBlockListPropertyChanged.
    /// </summary>
    public static readonly StyledProperty<IEnumerable<BlockTagModel>?> ThridBlockListProperty = AvaloniaProperty.Register<ThridBlockWidget, IEnumerable<BlockTagModel>?>(
        nameof(ThridBlockList));

    /// <summary>
    /// Tags currently shown as buttons, in order; tags at the end move into ThridBlockSimpleList
    /// when space runs out.
    /// </summary>
    public PrivotecObservableCollection<BlockTagModel> ThridBlockMainList { get; set; } = new PrivotecObservableCollection<BlockTagModel>();

    /// <summary>
    /// Folded tags listed in the drop-down, kept in the same order they had in the strip.
    /// </summary>
    public PrivotecObservableCollection<PrivotecPopupTagMode> ThridBlockSimpleList { get; set; } = new PrivotecObservableCollection<PrivotecPopupTagMode>();

    /// <summary>
    /// Item the drop-down shows, two-way bound; it can be shown without being checked.
    /// </summary>
    public PrivotecPopupTagMode? SimpleSelectedItem
    {
        get => _simpleSelectedItem; set => this.RaiseAndSetIfChanged(ref _simpleSelectedItem, value);
    }

    /// <summary>
    /// True only while the drop-down itself holds the selected sector rather than a strip button.
    /// </summary>
    public bool IsSimpleTagChecked
    {
        get => _isSimpleTagChecked; set => this.RaiseAndSetIfChanged(ref _isSimpleTagChecked, value);
    }

    /// <summary>
    /// Drop-down visibility, recomputed by DisplayHandle as more than one folded tag.
    /// </summary>
    public bool IsShowSimple
    {
        get => _isShowSimple; set => this.RaiseAndSetIfChanged(ref _isShowSimple, value);
    }

    public IEnumerable<BlockTagModel>? ThridBlockList
    {
        get => GetValue(ThridBlockListProperty);
        set => SetValue(ThridBlockListProperty, value);
    }

    /// <summary>
    /// Setting this only re-marks buttons and the drop-down; it never raises BlockChanged, and
    /// assigning the same value does nothing.
    /// </summary>
    public Block? SelectedBlock
    {
        get => _selectedBlock;
        set
        {
            if (_selectedBlock == value)
                return;
            _selectedBlock = value;
            SetSelectedItem(value);
        }
    }

    private PrivotecPopupTagMode? _simpleSelectedItem = null;
    private bool _isSimpleTagChecked = false;
    private bool _isShowSimple = false;

    #endregion

    #region =============================================================== private fileds

    private readonly DockPanel _thridBlockContainer;
    private readonly ItemsControl _thridStockPagePanel;
    private readonly PrivotecPopupTag _thridStockPopupTag;
    private Block? _selectedBlock;

    #endregion

    #region =============================================================== constructor

    /// <summary>
    /// ThridBlockWidget构造函数
    /// </summary>
    public ThridBlockWidget()
    {
        this.InitializeComponent();
        _thridBlockContainer = this.FindControl<DockPanel>("ThridBlockContainer")!;
        _thridStockPagePanel = this.FindControl<ItemsControl>("StockPagePanel")!;
        _thridStockPopupTag = this.FindControl<PrivotecPopupTag>("StockPopupTag")!;
        // Only this instance's changes are observed; the handler still picks its target from
        // the event's Sender.
        this.GetPropertyChangedObservable(ThridBlockListProperty).Subscribe(ThridBlockListPropertyChanged);
        _thridStockPopupTag.SelectedChanged += StockPopupTag_SelectedChanged;
        // Container size changes are what trigger folding and unfolding.
        _thridBlockContainer.PropertyChanged += ThridBlockContainer_PropertyChanged;
    }

    #endregion

    #region =============================================================== bind handle

    private void ThridBlockListPropertyChanged(AvaloniaPropertyChangedEventArgs args)
    {
        if (args.Sender is not ThridBlockWidget widget)
            return;
        widget.ThridBlockMainList.Clear();
        widget.ThridBlockSimpleList.Clear();
        IEnumerable<BlockTagModel>? blockTagModels = null;
        if (args.NewValue is IEnumerable<BlockTagModel> blockTagModelList)
        {
            blockTagModels = blockTagModelList;
            widget.ThridBlockMainList.AddRange(blockTagModelList);
        }

        // Keeps the current sector if the new list contains it, otherwise takes the first, or null
        // for an empty list; a null list leaves it unchanged. Only the field is written; the
        // DisplayHandle below marks it.
        if (blockTagModels != null && !blockTagModels.Any(item => item.Block == widget._selectedBlock))
        {
            widget._selectedBlock = blockTagModels.FirstOrDefault()?.Block;
        }

        // The old drop-down state goes and the sector is marked at once; the new buttons fold to the
        // container's width once they are laid out, as a resize would fold them.
        widget.DisplayHandle(widget.ThridBlockMainList.Count);
        Dispatcher.UIThread.Post(() => widget.ThridBlockContainer_PropertyChanged(widget._thridBlockContainer,
            new AvaloniaPropertyChangedEventArgs<Rect>(widget._thridBlockContainer, BoundsProperty, default, widget._thridBlockContainer.Bounds, BindingPriority.LocalValue)), DispatcherPriority.Loaded);
    }

    /// <summary>
    /// Wired in XAML through the FatStackPanel ButtonClick; each PrivotecTag carries its Block in
    /// Tag.
    /// </summary>
    private void StockPagePanelButtonClickHandle(object? sender, RoutedEventArgs args)
    {
        if (args.Source is PrivotecTag tag && tag.Tag is Block block)
        {
            _selectedBlock = block;
            BlockChanged?.Invoke(this, block);
        }
    }

    private void StockPopupTag_SelectedChanged(object? sender, PrivotecPopupTagMode e)
    {
        if (e.Tag is Block block)
        {
            _selectedBlock = block;
            BlockChanged?.Invoke(this, block);
        }
    }

    #endregion

    #region =============================================================== private handle

    private void ThridBlockContainer_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.Property.Name.Equals("Bounds") && e.NewValue is Rect bounds)
        {
            var containerWidth = bounds.Width;
            //单个板块按钮宽度，此处为StockPagePanel的ItemsControl容器按钮HevoTag的宽度，根据最短板块名计算
            var blockButtonBounds = (_thridStockPagePanel.GetLogicalChildren().FirstOrDefault() as Control)?.Bounds.Width ?? 69;
            // Total tag count, strip item count plus drop-down Count; e.g. 10 tags at 69 need 690,
            // so a 700-wide container shows all.
            var allContainers = _thridStockPagePanel.ItemCount + _thridStockPopupTag.Count;
            var allContainersWidth = blockButtonBounds * allContainers;
            if (containerWidth > allContainersWidth)
            {
                DisplayHandle(allContainers);
                return;
            }

            // Reserves the drop-down's width; e.g. (500 - 80) / 69 = 6.08, floored to 6 buttons.
            var mainListCount = (int)Math.Floor((containerWidth - _thridStockPopupTag.Width) / blockButtonBounds);
            DisplayHandle(mainListCount);
        }
    }

    private void DisplayHandle(int mainListCount)
    {
        // A count below one, such as a container narrower than about 149, leaves both lists as
        // they are.
        if (mainListCount < 1)
            return;

        if (ThridBlockMainList.Count > mainListCount)
        {
            //向下折叠板块
            var removeItems = new List<BlockTagModel>();
            // Walks from the end, inserting each tag at index 0 so the drop-down keeps strip
            // order; e.g. 8 buttons and a count of 5 move indices 7, 6, 5. Removal happens after
            // the loop so indices stay valid.
            for (int index = ThridBlockMainList.Count - 1; index > mainListCount - 1; index--)
            {
                var item = ThridBlockMainList[index];
                var simple = new PrivotecPopupTagMode()
                {
                    Name = item.Name,
                    Tag = item.Block
                };
                ThridBlockSimpleList.Insert(0, simple);
                // A checked button that folds carries the selection into the drop-down.
                if (item.IsChecked)
                {
                    SimpleSelectedItem = simple;
                    IsSimpleTagChecked = true;
                }

                removeItems.Add(item);
            }

            foreach (var removeItem in removeItems)
            {
                ThridBlockMainList.Remove(removeItem);
            }
        }
        else if (ThridBlockMainList.Count < mainListCount)
        {
            //向下颠倒板块
            var removeItems = new List<PrivotecPopupTagMode>();
            // Takes tags from the front of the drop-down, the reverse of folding.
            var addCount = mainListCount - ThridBlockMainList.Count;
            for (int index = 0; index < addCount; index++)
            {
                var simple = ThridBlockSimpleList[index];
                // If the tag being restored is the drop-down's item, the new button stays checked
                // when the drop-down was checked, and the drop-down selection is cleared.
                if (simple.Equals(SimpleSelectedItem))
                {
                    ThridBlockMainList.Add(new BlockTagModel(simple.Name, simple.Tag as Block,
                        SimpleSelectedItem.Equals(simple) && IsSimpleTagChecked));
                    SimpleSelectedItem = null;
                    IsSimpleTagChecked = false;
                }
                else
                {
                    ThridBlockMainList.Add(new BlockTagModel(simple.Name, simple.Tag as Block, false));
                }

                removeItems.Add(simple);
            }

            foreach (var removeItem in removeItems)
            {
                ThridBlockSimpleList.Remove(removeItem);
            }
        }

        IsShowSimple = ThridBlockSimpleList.Count > 0;
        if (!IsShowSimple)
        {
            SimpleSelectedItem = null;
            IsSimpleTagChecked = false;
        }
        else
        {
            // With the drop-down visible but not holding the selection, it shows its first tag
            // unchecked.
            if (SimpleSelectedItem == null || !IsSimpleTagChecked)
            {
                SimpleSelectedItem = ThridBlockSimpleList.FirstOrDefault();
                IsSimpleTagChecked = false;
            }
        }

        // Runs last so the stored sector overrides the defaults set above.
        if (_selectedBlock != null)
        {
            SetSelectedItem(_selectedBlock);
        }
    }

    /// <summary>
    /// Checks the strip button whose Block equals the given one and unchecks the rest, clearing the
    /// drop-down check on a match; a drop-down match becomes its checked item instead.
    /// </summary>
    private void SetSelectedItem(Block? block)
    {
        foreach (var mainBlockItem in ThridBlockMainList)
        {
            mainBlockItem.IsChecked = mainBlockItem.Block.Equals(block);
            if (mainBlockItem.IsChecked)
            {
                IsSimpleTagChecked = false;
            }
        }

        foreach (var simpleItem in ThridBlockSimpleList)
        {
            if (simpleItem.Tag is not Block simpleBlock)
                continue;
            if (simpleBlock.Equals(block))
            {
                SimpleSelectedItem = simpleItem;
                IsSimpleTagChecked = true;
            }
        }
    }

    #endregion
}
