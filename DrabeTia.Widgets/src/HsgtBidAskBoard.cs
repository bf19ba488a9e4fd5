/*
 * Shows a single child board as its content and swaps it whenever ShowBidAskBoard changes on this
 * instance. The constructor builds the first board, subscribes to changes of the flag, and then
 * binds the DataContext and the flag.
 */
namespace DrabeTia.Widgets;

using System;
using Avalonia.Data;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;

public partial class HsgtBidAskBoard : PrivotecControl
{
    public static readonly StyledProperty<bool> ShowBidAskBoardProperty =
        AvaloniaProperty.Register<HsgtBidAskBoard, bool>(nameof(ShowBidAskBoard));

    /// <summary>
    /// 是否显示盘口同级窗口
    /// </summary>
    public bool ShowBidAskBoard
    {
        get => GetValue(ShowBidAskBoardProperty);
        set => SetValue(ShowBidAskBoardProperty, value);
    }

    public HsgtBidAskBoard()
    {
        Initialize();

        // This observable belongs to this instance, so the control is not kept alive by the property.
        this.GetPropertyChangedObservable(ShowBidAskBoardProperty).Subscribe(ShowBidAskBoardPropertyChanged);

        this.Bind(DataContextProperty, new Binding("$parent.DataContext.HsgtBidAskBoard", BindingMode.OneWay));
        this.Bind(ShowBidAskBoardProperty, new Binding(nameof(ShowBidAskBoard), BindingMode.OneWay));
    }

    private void Initialize()
    {
        InitializeComponent();

        // The flag is still at its default false here, so the single-level board is built first.
        CreateBoard();
    }

    private void ShowBidAskBoardPropertyChanged(AvaloniaPropertyChangedEventArgs args)
    {
        // Ignores changes raised by other instances.
        if (args.Sender == this)
        {
            CreateBoard();
        }
    }

    private void CreateBoard()
    {
        // Each call creates a new child and replaces Content, dropping the previous board.
        if (ShowBidAskBoard)
        {
            BidAskBoard board = new BidAskBoard();
            board.Bind(DataContextProperty, new Binding("Parent.DataContext.BidAsk", BindingMode.OneWay) { Source = this });
            Content = board;
        }
        else
        {
            OneBidAskBoard oneBoard = new OneBidAskBoard();

            oneBoard.Bind(DataContextProperty, new Binding("Parent.DataContext.OneBidAsk", BindingMode.OneWay) { Source = this });
            Content = oneBoard;
        }
    }
}
