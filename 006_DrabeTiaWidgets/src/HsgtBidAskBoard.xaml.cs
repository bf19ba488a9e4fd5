using System;
using Avalonia;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class HsgtBidAskBoard : PrivotecControl
    {
        public static readonly StyledProperty<bool> ShowBidAskBoardProperty =
            AvaloniaProperty.Register<HsgtBidAskBoard, bool>(nameof(ShowBidAskBoard));

        public bool ShowBidAskBoard
        {
            get => GetValue(ShowBidAskBoardProperty);
            set => SetValue(ShowBidAskBoardProperty, value);
        }

        public HsgtBidAskBoard()
        {
            this.InitializeComponent();
            ShowBidAskBoardProperty.Changed.Subscribe(ShowBidAskBoardPropertyChanged);
            this.Bind(DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.HsgtBidAskBoard", Avalonia.Data.BindingMode.OneWay));
            this.Bind(ShowBidAskBoardProperty, new Avalonia.Data.Binding(nameof(ShowBidAskBoard), Avalonia.Data.BindingMode.OneWay));
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            CreateBoard();
        }

        private void ShowBidAskBoardPropertyChanged(AvaloniaPropertyChangedEventArgs<bool> args)
        {
            if (args.Sender == this)
                CreateBoard();
        }

        private void CreateBoard()
        {
            if (ShowBidAskBoard)
            {
                var hsgtBidAskBoard = new BidAskBoard();
                hsgtBidAskBoard.Bind(DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.BidAsk", Avalonia.Data.BindingMode.OneWay){Source = this});
                Content = hsgtBidAskBoard;
            }
            else
            {
                var hsgtOneBidAskBoard = new OneBidAskBoard();
                hsgtOneBidAskBoard.Bind(DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.OneBidAsk", Avalonia.Data.BindingMode.OneWay) { Source = this });
                Content = hsgtOneBidAskBoard;
            }
        }
    }
}
