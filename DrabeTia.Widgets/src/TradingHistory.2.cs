/*
 * Shows trade records for the current security under a title whose unit label depends on the
 * amount settings and the security's market. ItemDatas, ReloadItems and IsDataFrozen are styled
 * properties. AmountSet is a direct property whose setter also relabels the title. The title is
 * recomputed both when a non-null AmountSet arrives and when Security changes, so whichever of the
 * two arrives last sets the text. The scroll button asks ReloadItems for the newest records and
 * passes the current row count.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using ReactiveUI;

namespace DrabeTia.Widgets
{
    public class TradingHistory : PrivotecControl
    {
        public static readonly StyledProperty<IList<QuoteTradingHistoryData>> ItemDatasProperty =
            AvaloniaProperty.Register<TradingHistory, IList<QuoteTradingHistoryData>>(nameof(ItemDatas));

        public static readonly StyledProperty<ICommand> ReloadItemsProperty =
            AvaloniaProperty.Register<TradingHistory, ICommand>(nameof(ReloadItems));
        
        public static readonly DirectProperty<TradingHistory, HandiCapAmountSet> AmountSetProperty = AvaloniaProperty.RegisterDirect<TradingHistory, HandiCapAmountSet>(
            "AmountSet",
            component => component.AmountSet, 
            (component, data) => component.AmountSet = data
        );
        public static readonly StyledProperty<bool> IsDataFrozenProperty = AvaloniaProperty.Register<TradingHistory, bool>(
            nameof(IsDataFrozen));

        /// <summary>
        /// UpdateDisplayType writes this TextBlock's text, so the markup must contain a TextBlock
        /// named "title".
        /// </summary>
        private readonly TextBlock _title;

        private readonly Button _buttonScroll;

        public TradingHistory()
        {
            InitializeComponent();
            // The lookup must come after InitializeComponent, because the named TextBlock exists
            // only once the markup is loaded.
            _title = this.FindControl<TextBlock>("title");
        }

        public IList<QuoteTradingHistoryData> ItemDatas
        {
            get => GetValue(ItemDatasProperty);
            set => SetValue(ItemDatasProperty, value);
        }

        public ICommand ReloadItems
        {
            get => GetValue(ReloadItemsProperty);
            set => SetValue(ReloadItemsProperty, value);
        }

        private HandiCapAmountSet amountSet;
        public HandiCapAmountSet AmountSet {
            get => amountSet;
            set {
                // The field is stored before the title is updated, so OnSecurityChanged later
                // works with this same set. A null value is stored, but the current title text is
                // left as it is.
                SetAndRaise(AmountSetProperty, ref amountSet, value);
                if (value != null)
                {
                    UpdateDisplayType(value);
                }           
            }
        }
        
        public bool IsDataFrozen
        {
            get => GetValue(IsDataFrozenProperty);
            set => SetValue(IsDataFrozenProperty, value);
        }


        /// <summary>
        /// The plain label is used when the set does not support changing the amount or no security
        /// is present. Otherwise the amount label comes first when IsDisplayAmount is on. Next come
        /// the markets matching IsOneOfHuShenAB or IsOneOfFund (lots), then Hong Kong (shares),
        /// then bonds (per thousand of face value); any other market gets the plain label. Example:
        /// SupportChangeAmount on, IsDisplayAmount off and a Hong Kong market give the shares
        /// label.
        /// </summary>
        private void UpdateDisplayType(HandiCapAmountSet set)
        {
            if (set.SupportChangeAmount && Security != null)
            {
                if (set.IsDisplayAmount)
                {
                    _title.Text = "成交明细（金额）";
                }
                else if (Security.Market.IsOneOfHuShenAB() || Security.Market.IsOneOfFund())
                {
                    _title.Text = "成交明细（手）";
                }
                else if (Security.Market.IsOneOfHongkong())
                {
                    _title.Text = "成交明细（股）";
                }
                else if (Security.Market.IsOneofBonds())
                {
                    _title.Text = "成交明细（千元面额）";
                }
                else
                {
                    _title.Text = "成交明细";
                }
            }
            else
            {
                _title.Text = "成交明细";
            }
        }

        /// <summary>
        /// Reruns the title choice with the last stored set, so switching security relabels the
        /// title under the settings already in effect. Before any set arrives, the title is left
        /// untouched.
        /// </summary>
        protected override void OnSecurityChanged(AvaloniaPropertyChangedEventArgs args)
        {
            base.OnSecurityChanged(args);
            if (amountSet != null)
            {
                UpdateDisplayType(amountSet);
            }
        }


        /// <summary>
        /// Count is the number of rows currently held, so with 50 rows the command receives Count =
        /// 50 together with RefreshNewest = true. ItemDatas must be non-null here, or reading Count
        /// throws.
        /// </summary>
        private void ButtonScrollClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            ReloadItems?.Execute(new ItemsReloadEventArgs<QuoteTradingHistoryData>
            {
                Security = Security, RefreshNewest = true, Count = ItemDatas.Count
            });
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
