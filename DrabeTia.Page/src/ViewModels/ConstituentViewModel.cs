/*
 * Builds a three-column grid of the current security's sector members (name, rise percentage and
 * latest price, sorted by rise percentage descending) and points it at a security either when a
 * bound property changes or when a market-change signal matches the current security's market. The
 * grid reports how many securities it received through AfterRequestSecurityNotify, and that number
 * is mirrored into ConstituentStockCount for binding. StartRefreshData and StopRefreshData forward
 * to the grid's own refresh commands, so the host controls when live updates run.
 */
using Avalonia;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.Strategy;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace DrabeTia.Page.ViewModels
{
    public class ConstituentViewModel : ViewModelBase
    {
        /// <summary>
        /// Written only by the grid's AfterRequestSecurityNotify handler; the setter raises a
        /// change notification so a bound count updates.
        /// </summary>
        private int constituentStockCount;

        private SecurityGridViewModel constituent;

        private Security security;

        /// <summary>
        /// 成分股数量
        /// </summary>
        public int ConstituentStockCount
        {
            get { return constituentStockCount; }
            set { this.RaiseAndSetIfChanged(ref constituentStockCount, value); ;}
        }
        /// <summary>
        /// 所属板块成分股行情模型
        /// </summary>
        public SecurityGridViewModel Constituent
        {
            get { return constituent; }
            set { this.RaiseAndSetIfChanged(ref constituent, value); ;}
        }

        /// <summary>
        /// 当前页面证券
        /// </summary>
        public Security Security
        {
            get { return security; }
            set { this.RaiseAndSetIfChanged(ref security, value); ;}
        }

        /// <summary>
        /// 刷新成分股数据指令
        /// </summary>
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshConstituentStockCommand => _refreshConstituentCommand.Value;

        /// <summary>
        /// 市场变化指令
        /// </summary>
        public ReactiveCommand<string, Unit> MarketChangedCommand => _marketChangeCommand.Value;

        private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refreshConstituentCommand;
        private readonly Lazy<ReactiveCommand<string, Unit>> _marketChangeCommand;
        public ConstituentViewModel()
        {
            // Star widths 90:70:70 split the available width in proportion, so the name column
            // gets 90 of every 230 units.
            var fields = new List<DataField>()
            {
                new DataField { Field = QuoteFields.security_name, TextAlignment = "Left",Width=90,WidthType=WidthUnitType.Star  },
                new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right" ,Width=70,WidthType=WidthUnitType.Star},
                new DataField { Field = QuoteFields.latest, TextAlignment = "Right",Width=70,WidthType=WidthUnitType.Star, DisplayName="现价" },
            };
            Constituent = new SecurityGridViewModel();
            Constituent.InitData(fields, Blocks.industry_type, QuoteFields.rise_percentage, GRID_TYPE.ConstituentBlock, SortOrder.Descending);
            // Subscribed once here; without it ConstituentStockCount would stay at its default of
            // 0.
            Constituent.AfterRequestSecurityNotify += Constituent_AfterRequestSecurityNotify;

            // Wrapped in Lazy so the ReactiveCommand is built on first access of
            // RefreshConstituentStockCommand rather than in the constructor.
            _refreshConstituentCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() => ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args =>
            {
                if (args == null) return;
                // NewValue is cast to Security, so the bound property must carry a Security or
                // null.
                Constituent.RequestLinkSecurity = (Security)args.NewValue;
            }));

            _marketChangeCommand = new Lazy<ReactiveCommand<string, Unit>>(() => ReactiveCommand.Create<string>(market =>
            {
                if (string.IsNullOrEmpty(market)) return;
                // Re-links only when Security.Market's string form contains the market text; no
                // match (-1) leaves the grid alone.
                if (Security != null && Security.Market.ToString().IndexOf(market) >= 0)
                {
                    Constituent.RequestLinkSecurity = Security;
                }
            }));
        }

        public void StartRefreshData()
        {
            // Execute returns an observable, and the command only runs once it is subscribed.
            Constituent.StartRefreshDataCommand.Execute(Unit.Default).Subscribe();
        }
        public void StopRefreshData()
        {
            Constituent.StopRefreshDataCommand.Execute(Unit.Default).Subscribe();
        }

        private void Constituent_AfterRequestSecurityNotify(int count)
        {
            ConstituentStockCount = count;
        }

    }
}
