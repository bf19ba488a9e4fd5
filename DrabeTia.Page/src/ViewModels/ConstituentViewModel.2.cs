/*
 * Keeps a grid of constituent securities and the count it last reported. The constructor builds
 * three columns and starts the grid sorted descending by rise percentage. After each request the
 * grid raises an event whose count is copied into ConstituentStockCount. Two commands point the
 * grid at a new linked security, and the refresh methods hand off to the grid's own start and stop
 * commands.
 */
#region

using System;
using System.Collections.Generic;
using System.Reactive;
using Avalonia;
using Avalonia.Controls;
using Privotec;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Sdk;
using DrabeTia.Glue;
using ReactiveUI;
using DataItemType = DrabeTia.Glue.DataItemType;
using Privotec.Cbas;

#endregion

namespace DrabeTia.Page.ViewModels
{
    public class ConstituentViewModel : ViewModelBase
    {
        private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>
            _refreshConstituentCommand;

        private readonly Lazy<ReactiveCommand<string, Unit>> _marketChangeCommand;

        private int constituentStockCount;
        private SecurityGridViewModel constituent;
        private Security security;

        public int ConstituentStockCount
        {
            get => constituentStockCount;
            set => this.RaiseAndSetIfChanged(ref constituentStockCount, value);
        }

        public SecurityGridViewModel Constituent
        {
            get => constituent;
            set => this.RaiseAndSetIfChanged(ref constituent, value);
        }

        public Security Security
        {
            get => security;
            set => this.RaiseAndSetIfChanged(ref security, value);
        }

        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>
            RefreshConstituentStockCommand => _refreshConstituentCommand.Value;

        public ReactiveCommand<string, Unit> MarketChangedCommand => _marketChangeCommand.Value;

        public ConstituentViewModel()
        {
            // Column order here is the grid's display order: name, rise percentage, then latest
            // price with its own display name.
            var dataFieldList = new List<DataField>
            {
                new()
                {
                    Field = QuoteFields.security_name,
                    TextAlignment = "Left",
                    Width = 90,
                    WidthType = DataField.WidthUnitType.FillToContent
                },
                new()
                {
                    Field = QuoteFields.rise_percentage,
                    TextAlignment = "Right",
                    Width = 70,
                    WidthType = DataField.WidthUnitType.FillToContent,
                },
                new()
                {
                    Field = QuoteFields.latest,
                    TextAlignment = "Right",
                    Width = 70,
                    WidthType = DataField.WidthUnitType.FillToContent,
                    DisplayName = "现价"
                }
            };
            Constituent = new SecurityGridViewModel();
            Constituent.InitData(dataFieldList, Blocks.industry_type, QuoteFields.rise_percentage,
                GRID_TYPE.ZHISHU_REFRESH_BLOCK, SortOrder.Descending);
            // The handler is attached once here and never detached, so the count tracks every
            // request the grid makes while this view model lives.
            Constituent.AfterRequestSecurityNotify += Constituent_AfterRequestSecurityNotify;
            // The Lazy wrappers create each command on the first read of its public property, not
            // during construction.
            _refreshConstituentCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() =>
            {
                return ReactiveUI.ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(
                    args =>
                    {
                        // The property's new value is cast straight to Security, so a null passes
                        // through as null and any other type throws InvalidCastException.
                        Constituent.RequestLinkSecurity = (Security)args.NewValue;
                    });
            });
            _marketChangeCommand = new Lazy<ReactiveCommand<string, Unit>>(() =>
            {
                return ReactiveCommand.Create<string>((market) =>
                {
                    // Only a match starting at index 1 counts: with a market text of "XABC" and a
                    // market of "ABC", IndexOf returns 1 and the grid relinks; a match at index 0
                    // or none leaves it unchanged.
                    if (Security is not null && Security.Market.ToString().IndexOf(market) == 1 )
                        Constituent.RequestLinkSecurity = Security;
                });
            });
        }

        public void StartRefreshData()
        {
            // ReactiveCommand.Execute returns a cold observable, so without Subscribe the grid's
            // command would not run.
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
