/*
 * Shows the latest trades of a security under a title whose unit follows both the AmountSet and
 * the security's market, plus a reload button. The title is recomputed from two triggers, a
 * non-null AmountSet being set and a Security change, so it ends up right whichever of the two
 * arrives first. Clicking the button hands the ReloadItems command the current security, a request
 * for the newest trades and the current item count.
 */
using System.Collections.Generic;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace DrabeTia.Widgets;
public partial class TradingHistory : PrivotecControl
{
	public static readonly StyledProperty<IList<QuoteTradingHistoryData>> ItemDatasProperty =
	  AvaloniaProperty.Register<TradingHistory, IList<QuoteTradingHistoryData>>(
		  nameof(ItemDatas), defaultBindingMode: BindingMode.OneWay);
	public IList<QuoteTradingHistoryData> ItemDatas
	{
		get => GetValue(ItemDatasProperty);
		set => SetValue(ItemDatasProperty, value);
	}

	public static readonly StyledProperty<System.Windows.Input.ICommand> ReloadItemsProperty =
	  AvaloniaProperty.Register<TradingHistory, System.Windows.Input.ICommand>(nameof(ReloadItems), defaultBindingMode: BindingMode.OneWay);
	public System.Windows.Input.ICommand ReloadItems
	{
		get => GetValue(ReloadItemsProperty);
		set => SetValue(ReloadItemsProperty, value);
	}

	private readonly TextBlock _title;
	private readonly Button _buttonScroll;

	private HandiCapAmountSet amountSet;
	public static readonly DirectProperty<TradingHistory, HandiCapAmountSet> AmountSetProperty =
		AvaloniaProperty.RegisterDirect<TradingHistory, HandiCapAmountSet>(nameof(AmountSet),
			component => component.AmountSet,
			(component, data) => component.AmountSet = data,
			defaultBindingMode: BindingMode.OneWay,
			enableDataValidation: true);
	public HandiCapAmountSet AmountSet
	{
		get => amountSet;
		set
		{
			// The change is raised first and the title refreshed after it; a null value leaves the
			// previous title text in place.
			SetAndRaise(AmountSetProperty, ref amountSet, value);
			if (value != null)
			{
				UpdateDisplayType(value);
			}
		}
	}

	public static readonly StyledProperty<bool> IsDataFrozenProperty =
		AvaloniaProperty.Register<TradingHistory, bool>(nameof(IsDataFrozen), false, false, BindingMode.OneWay);
	public bool IsDataFrozen
	{
		get => GetValue(IsDataFrozenProperty);
		set => SetValue(IsDataFrozenProperty, value);
	}
	public TradingHistory()
	{
		InitializeComponent();
		_title = this.FindControl<TextBlock>("title");
		_buttonScroll = this.FindControl<Button>("buttonScroll");
		// The button is only visible while IsDataFrozen is true, through its binding in the
		// markup.
		_buttonScroll.Click += ButtonScrollClick;
	}

	/// <summary>
	/// Amount mode wins over any market, and a unit is only added when SupportChangeAmount is true
	/// and a Security is known. Example: SupportChangeAmount true, IsDisplayAmount false and a Hong
	/// Kong market give the shares suffix.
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

	protected override void OnSecurityChanged(AvaloniaPropertyChangedEventArgs args)
	{
		base.OnSecurityChanged(args);
		// Until an AmountSet arrives, the title waits for the AmountSet setter to set it.
		if (amountSet != null)
		{
			UpdateDisplayType(amountSet);
		}
	}
	private void ButtonScrollClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
	{
	  // Count passes the length of the list now shown.
	  ReloadItems?.Execute(new ItemsReloadEventArgs<QuoteTradingHistoryData>
	  {
		  Security = this.Security,
		  RefreshNewest = true,
		  Count = this.ItemDatas.Count
	  });
	}

}
