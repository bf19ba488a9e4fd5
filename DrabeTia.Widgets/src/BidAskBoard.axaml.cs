/*
 * Shows a security's sell and buy levels in two list boxes, and takes all of its inputs through
 * one-way bindings to the DataContext that the constructor sets up. A new AskBidDatas value
 * becomes the items of both lists, and MenuConfig supplies the title-bar menu items. AmountSet and
 * Security both feed UpdateDisplayType, which sets the title to the amount form or to the unit
 * form for the market, so the title is right whichever of the two arrives first. A change of
 * security also decides whether the board is visible at all.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using System.Reactive.Disposables;
using Avalonia.Input;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 盘口买、卖档看板。该Widget通过data-binding来安装模板，回调由CSharp实现。
    /// </summary>
    public class BidAskBoard: PrivotecControl
    {
        /// <summary>
        /// Set once in the constructor from the loaded XAML, so they must not be read before
        /// InitializeComponent has run.
        /// </summary>
        private readonly ListBox _ask;
        private readonly ListBox _bid;
        private readonly PrivotecMenu _menu;
        private readonly TitleBlock _conatiner;
        private SecurityAskBidData? _askBidDatas;
        private DrabeTia.Glue.Menu? _menuConfig;
        private HandiCapAmountSet amountSet;

        /// <summary>
        /// Filled by InitializeComponent through the name scope and point to the same named
        /// controls as the readonly fields above.
        /// </summary>
        internal TitleBlock? container;
        internal PrivotecMenu? menu;
        internal ListBox? ask_board;
        internal ListBox? bid_board;

        /// <summary>
        /// Whether the board is shown for Hong Kong securities.
        /// </summary>
        public static readonly StyledProperty<bool> IsShowInHongKongProperty =
            AvaloniaProperty.Register<BidAskBoard, bool>(nameof(IsShowInHongKongProperty), true);

        /// <summary>
        /// Define the <see cref='AskBidDatasProperty'/> property.
        /// </summary>
        public static readonly DirectProperty<BidAskBoard, SecurityAskBidData?> AskBidDatasProperty =
            AvaloniaProperty.RegisterDirect<BidAskBoard, SecurityAskBidData?>(
                nameof(AskBidDatas),
                component => component.AskBidDatas,
                (component, data) => component.AskBidDatas = data,
                enableDataValidation: true);


        /// <summary>
        /// Define the <see cref='MenuConfigProperty'/> property.
        /// </summary>
        public static readonly DirectProperty<BidAskBoard, DrabeTia.Glue.Menu?> MenuConfigProperty =
            AvaloniaProperty.RegisterDirect<BidAskBoard, DrabeTia.Glue.Menu?>(
                nameof(MenuConfig),
                component => component.MenuConfig,
                (component, data) => component.MenuConfig = data,
                enableDataValidation: true
            );

        /// <summary>
        /// Define the <see cref='AmountSetProperty'/> property.
        /// </summary>
        public static readonly DirectProperty<BidAskBoard, HandiCapAmountSet> AmountSetProperty =
            AvaloniaProperty.RegisterDirect<BidAskBoard, HandiCapAmountSet>(
            nameof(AmountSet), 
            component => component.AmountSet, 
            (component, data) => component.AmountSet = data,
            enableDataValidation: true
            );

        /// <summary>
        /// Gets or sets the <see cref="AskBidDatas" /> value.
        /// </summary>
        public SecurityAskBidData? AskBidDatas
        {
            get => _askBidDatas;
            set
            {
                // SetAndRaise runs first so listeners see the new value, then both lists are
                // pointed at its collections; a null value empties both lists.
                SetAndRaise(AskBidDatasProperty, ref _askBidDatas, value);
                _ask.ItemsSource = value?.AskDatas;
                _bid.ItemsSource = value?.BidDatas;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="MenuConfigProperty"/> value.
        /// </summary>
        public DrabeTia.Glue.Menu? MenuConfig
        {
            get => _menuConfig;
            set
            {
                SetAndRaise(MenuConfigProperty, ref _menuConfig, value);
                // A null config leaves the menu's previous items in place.
                if (value is not null)
                {
                    _menu.Items = value.MenuItems;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="AmountSetProperty"/> value.
        /// </summary>
        public HandiCapAmountSet AmountSet
        {
            get => amountSet;
            set
            {
                SetAndRaise(AmountSetProperty, ref amountSet, value);
                // UpdateDisplayType is skipped for null, so the title keeps its last text.
                if (value != null)
                {
                    UpdateDisplayType(value);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BidAskBoard" /> class;
        /// </summary>
        public BidAskBoard()
        {
            // Must run first, because FindControl below only finds controls that the XAML load has
            // created.
            InitializeComponent();
            _ask = this.FindControl<ListBox>("ask_board");
            _bid = this.FindControl<ListBox>("bid_board");
            _menu = this.FindControl<PrivotecMenu>("menu");
            _conatiner= this.FindControl<TitleBlock>("container");

            // Any tap on the menu, whatever item it hits, sends the same fixed left-button-down
            // action with a two-part key to PrivotecCbas.
            _menu.Tapped += (_, _) => PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "盘口", "买卖盘金额显示" });

            // All bindings are one-way from DataContext paths, so the view model drives every
            // property and values set on the control are never written back; the security-change
            // property binds to the RefreshAskBidDataCommand path.
            this.Bind(AskBidDatasProperty, new Avalonia.Data.Binding() { Path = "AskBidData", Mode = Avalonia.Data.BindingMode.OneWay });
            this.Bind(StartRefreshDataCommandProperty, new Avalonia.Data.Binding() { Path = "StartRefreshDataCommand", Mode = Avalonia.Data.BindingMode.OneWay });
            this.Bind(StopRefreshDataCommandProperty, new Avalonia.Data.Binding() { Path = "StopRefreshDataCommand", Mode = Avalonia.Data.BindingMode.OneWay });
            this.Bind(MarketChangedCommandProperty, new Avalonia.Data.Binding() { Path = "MarketChangedCommand", Mode = Avalonia.Data.BindingMode.OneWay });
            this.Bind(IsShowInHongKongProperty, new Avalonia.Data.Binding() { Path = "AskBidBoardShowInHongKong", Mode = Avalonia.Data.BindingMode.OneWay });
            this.Bind(SecurityChangeProperty, new Avalonia.Data.Binding() { Path = "RefreshAskBidDataCommand", Mode = Avalonia.Data.BindingMode.OneWay });
            this.Bind(SecurityProperty, new Avalonia.Data.Binding() { Path = "Security", Mode = Avalonia.Data.BindingMode.OneWay });
            this.Bind(MenuConfigProperty, new Avalonia.Data.Binding() { Path = "Menu", Mode = Avalonia.Data.BindingMode.OneWay });
            this.Bind(AmountSetProperty, new Avalonia.Data.Binding() { Path = "AmountSet", Mode = Avalonia.Data.BindingMode.OneWay });
        }

        /// <summary>
        /// 初始化组件
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
            container = this.FindNameScope()?.Find<TitleBlock>("container");
            menu = this.FindNameScope()?.Find<PrivotecMenu>("menu");
            ask_board = this.FindNameScope()?.Find<ListBox>("ask_board");
            bid_board = this.FindNameScope()?.Find<ListBox>("bid_board");
        }

        /// <summary>
        /// Example: with SupportChangeAmount true, IsDisplayAmount false and a market where
        /// IsOneOfHongkong is true, the Hong Kong unit title is chosen. When amounts cannot be
        /// switched, or Security is still null, the plain title is used, and OnSecurityChanged runs
        /// this method again once a security arrives.
        /// </summary>
        private void UpdateDisplayType(HandiCapAmountSet set)
        {
            if (set.SupportChangeAmount && Security != null)
            {
                if (set.IsDisplayAmount)
                {
                    _conatiner.Title = "买卖档位（金额）";
                }
                else
                {
                    // The market checks run in order, so a market that passes more than one check
                    // gets the title of the first check it passes.
                    if (Security.Market.IsOneOfHuShenAB() || Security.Market.IsOneOfFund())
                    {
                        _conatiner.Title = "买卖档位（手）";
                    }
                    else if (Security.Market.IsOneOfHongkong())
                    {
                        _conatiner.Title = "买卖档位（股）";
                    }
                    else if(Security.Market.IsOneofBonds())
                    {
                        _conatiner.Title = "买卖档位（千元面额）";
                    }
                    else
                    {
                        _conatiner.Title = "买卖档位";
                    }
                }
            }
            else
            {
                _conatiner.Title = "买卖档位";
            }

        }

        protected override void OnSecurityChanged(AvaloniaPropertyChangedEventArgs args)
        {
            // The cast gives null if the new value is not a Security.
            var security = args.NewValue as Privotec.Core.Security;
            if(security != null && !this.GetValue<bool>(IsShowInHongKongProperty))
            {
                var market = security.Market;
                // afterMarket is true when the market is none of the five listed US and UZ
                // markets.
                var afterMarket = market.IsNotOneOf(Privotec.Core.Markets.USKM, Privotec.Core.Markets.USKG, Privotec.Core.Markets.UZKM, Privotec.Core.Markets.USKT, Privotec.Core.Markets.UZKT);

                // Example: a Hong Kong market outside that list sets IsVisible to false, and any
                // other market sets it to true.
                if (market.IsOneOfHongkong() && afterMarket) IsVisible = false;
                else IsVisible = true;
            }
            // ShouldHiddenFiveQuotation true hides the board; otherwise the Hong Kong decision
            // above stands, and the board is shown when it is shown in Hong Kong.
            if (security != null && security.Market.ShouldHiddenFiveQuotation())
            {
                IsVisible = false;
            }
            else if (this.GetValue<bool>(IsShowInHongKongProperty))
            {
                IsVisible = true;
            }

            // The base handler runs before the title update, and the title is redone because its
            // unit depends on the new security's market.
            base.OnSecurityChanged(args);
            if (amountSet != null)
            {
                UpdateDisplayType(amountSet);
            }
        }
    }
}
