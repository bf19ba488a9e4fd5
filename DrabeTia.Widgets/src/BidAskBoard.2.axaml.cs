/*
 * Shows a security's ask and bid order levels in two lists under a titled container, with a
 * context menu. Setting AskBidDatas fills both lists, MenuConfig supplies the menu items, and
 * AmountSet together with the current Security's market decides the container title. A security
 * change can hide the board for Hong Kong quotes when IsShowInHongKong is off, and then refreshes
 * the title so its unit matches the new market.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.Resources;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class BidAskBoard : PrivotecControl
    {

        /// <summary>
        /// Defaults to true. When false, OnSecurityChanged hides the board for Hong Kong
        /// securities, except those in the listed market exceptions.
        /// </summary>
        public static readonly StyledProperty<bool> IsShowInHongKongProperty =
            AvaloniaProperty.Register<BidAskBoard, bool>("IsShowInHongKongProperty", true);

        private readonly ListBox _ask;

        private readonly ListBox _bid;

        private readonly PrivotecMenu _menu;

        private readonly TitleBlock _conatiner;

        private SecurityAskBidData _askBidDatas;

        private Menu _menuConfig;

        /// <summary>
        /// 买卖盘数据
        /// </summary>
        public static readonly DirectProperty<BidAskBoard, SecurityAskBidData> AskBidDatasProperty =
            AvaloniaProperty.RegisterDirect<BidAskBoard, SecurityAskBidData>(nameof(AskBidDatas),
                component => component.AskBidDatas, (component, data) => component.AskBidDatas = data,
                null, BindingMode.OneWay, true);

        public SecurityAskBidData AskBidDatas
        {
            get => _askBidDatas;
            // Binds each list straight to the new data's collections. A null value sets both list
            // sources to null, which empties the board.
            set
            {
                SetAndRaise(AskBidDatasProperty, ref _askBidDatas, value);
                _ask.Items = value?.AskDatas;
                _bid.Items = value?.BidDatas;
            }
        }
        /// <summary>
        /// 右键菜单
        /// </summary>
        public static readonly DirectProperty<BidAskBoard, Menu> MenuConfigProperty =
            AvaloniaProperty.RegisterDirect<BidAskBoard, Menu>(nameof(MenuConfig),
                component => component.MenuConfig, (component, data) => component.MenuConfig = data,
                null, BindingMode.OneWay, true);

        public Menu MenuConfig
        {
            get => _menuConfig;
            set
            {
                // A null menu leaves the items already on _menu in place rather than clearing
                // them.
                SetAndRaise(MenuConfigProperty, ref _menuConfig, value);
                if (value != null)
                {
                    _menu.Items = value.MenuItems;
                }
            }
        }

        private HandiCapAmountSet amountSet;

        public static readonly DirectProperty<BidAskBoard, HandiCapAmountSet> AmountSetProperty = AvaloniaProperty.RegisterDirect<BidAskBoard, HandiCapAmountSet>("AmountSet",
            (c) => c.AmountSet, (c, d) => c.AmountSet = d, null, BindingMode.OneWay, true);
        public HandiCapAmountSet AmountSet
        {
            get { return amountSet; }
            set
            {
                // A null set skips the title update, so the title keeps its last value.
                SetAndRaise(AmountSetProperty, ref amountSet, value);
                if (value == null) { return; }
                UpdateDisplayType(value);
            }
        }

        /// <summary>
        /// Returns the plain title unless the set supports switching and a security is present. In
        /// amount mode the title says amount; otherwise the market picks the unit, and the first
        /// matching check wins. Example: SupportChangeAmount true, IsDisplayAmount false and a Hong
        /// Kong market give the shares title.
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
                    if (Security.Market.IsOneOfHuShenAB() || Security.Market.IsOneOfFund())
                    {
                        _conatiner.Title = "买卖档位（手）";
                    }
                    else if (Security.Market.IsOneOfHongkong())
                    {
                        _conatiner.Title = "买卖档位（股）";
                    }
                    else if (Security.Market.IsOneofBonds())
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
            //额外控制港股行情的盘口不显示
            if (!this.GetValue(IsShowInHongKongProperty))
            {
                // Visibility is only changed while the Hong Kong flag is off; otherwise IsVisible
                // is left as it was.
                var market = (args.NewValue as Security).Market;
                if (market.IsOneOfHongkong() && market.IsNotOneOf(Markets.USKM, Markets.USKG, Markets.UZKM, Markets.USKT, Markets.UZKT))
                {
                    base.IsVisible = false;
                }
                else
                {
                    base.IsVisible = true;
                }
            }
            base.OnSecurityChanged(args);
            // Runs after the base handler because the title's unit depends on Security.Market and
            // must follow the new security.
            if (amountSet != null)
            {
                UpdateDisplayType(amountSet);
            }
        }
    }

}
