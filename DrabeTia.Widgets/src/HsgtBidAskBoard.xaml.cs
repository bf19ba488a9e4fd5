/*
 * Swaps its content between a full BidAskBoard and a OneBidAskBoard according to ShowBidAskBoard.
 * Its DataContext comes from the parent's DataContext.HsgtBidAskBoard, and ShowBidAskBoard is
 * bound from that context. Each rebuild creates a new child bound to BidAsk or OneBidAsk. A
 * subscription to the property's change stream triggers rebuilds. It is disposed on detach and
 * recreated, with a rebuild, on reattach.
 */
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

        /// <summary>
        /// Subscribes to the class-wide Changed stream, which fires for every instance; hence the
        /// sender check in the handler.
        /// </summary>
        private IDisposable _showBidAskBoardSubscription;

        public HsgtBidAskBoard()
        {
            this.InitializeComponent();
            _showBidAskBoardSubscription = ShowBidAskBoardProperty.Changed.Subscribe(ShowBidAskBoardPropertyChanged);
            // Bound after the subscription, so the first bound value already triggers a rebuild.
            this.Bind(DataContextProperty, new Avalonia.Data.Binding("$parent.DataContext.HsgtBidAskBoard", Avalonia.Data.BindingMode.OneWay));
            this.Bind(ShowBidAskBoardProperty, new Avalonia.Data.Binding(nameof(ShowBidAskBoard), Avalonia.Data.BindingMode.OneWay));
        }

        /// <summary>
        /// CreateBoard runs before any binding is set, so the first board reflects the default
        /// false and is a OneBidAskBoard.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            CreateBoard();
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            // The subscription is null only after a detach, so the first attach after construction
            // does not rebuild, while a reattach resubscribes and rebuilds.
            if (_showBidAskBoardSubscription == null)
            {
                _showBidAskBoardSubscription = ShowBidAskBoardProperty.Changed.Subscribe(ShowBidAskBoardPropertyChanged);
                CreateBoard();
            }
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);
            _showBidAskBoardSubscription?.Dispose();
            _showBidAskBoardSubscription = null;
        }

        private void ShowBidAskBoardPropertyChanged(AvaloniaPropertyChangedEventArgs<bool> args)
        {
            // Ignores changes on other instances, since the subscribed stream is shared across all
            // HsgtBidAskBoard controls.
            if (args.Sender == this)
                CreateBoard();
        }

        private void CreateBoard()
        {
            // Each call replaces Content with a newly created child rather than reusing the
            // previous one.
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
