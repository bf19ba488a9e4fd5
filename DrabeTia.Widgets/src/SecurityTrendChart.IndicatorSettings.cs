/*
 * Handles the trend chart's indicator settings. A click on a settings icon finds the matching 分时
 * indicator and opens a modal config window over the main window. On commit, the edited parameters
 * and styles are copied into the shared Indicators collection. The indicator values are then
 * recalculated, panel visibility and line brushes are reapplied, and the affected plot is redrawn,
 * in that order. An invisible grid is added to the main window's tab row while the dialog is open
 * and removed when it closes. CalculateMACD turns the calculator's DIFF, DEA and MACD arrays into
 * drawing series with latest-value labels, trend arrows and a symmetric axis range.
 */
#nullable disable
using DrabeTia.Glue;
using DrabeTia.Resources;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using Privotec;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Media;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Sdk;
using OxyPlot;
using OxyPlot.Avalonia;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.Widgets
{
	public partial class SecurityTrendChart : PrivotecControl
	{
		private void SettingClick(object sender, RoutedEventArgs e)
		{
			// The icon's Tag carries the indicator name. A sender that isn't a PrivotecIcon, or a
			// null Tag, throws here.
			var name = ((sender as PrivotecIcon).Tag).ToString();

			// The click is reported to PrivotecCbas before the indicator lookup, so it is sent even
			// when no indicator matches the name.
			PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "K线指标栏", "指标说明", name });

			// Only the 分时 entry is edited in the dialog; without one the method returns and no
			// window opens.
			var indicator = Indicators.FirstOrDefault(i => i.Name == name && i.Period == "分时");

			if (indicator == null)
			{ return; }

			var window = new IndicatorConfigWindow();
			// Values are copied index by index from the edited ind into every indicator with this
			// name: all periods when applyToAllPeriod is true, otherwise only 分时. Each target must
			// have at least as many Parameters and Styles as ind. Only values that differ are
			// assigned.
			window.CommitIndicator = (ind, applyToAllPeriod) =>
			{
				foreach (var i in Indicators.Where(i => i.Name == name && (i.Period == "分时" || applyToAllPeriod)))
				{
					for (int j = 0; j < ind.Parameters.Count; j++)
					{
						if (i.Parameters[j].Value != ind.Parameters[j].Value)
							i.Parameters[j].Value = ind.Parameters[j].Value;
					}

					for (int j = 0; j < ind.Styles.Count; j++)
					{
						if (i.Styles[j].IsVisible != ind.Styles[j].IsVisible)
							i.Styles[j].IsVisible = ind.Styles[j].IsVisible;

						if (i.Styles[j].StrokeColor != ind.Styles[j].StrokeColor)
							i.Styles[j].StrokeColor = ind.Styles[j].StrokeColor;

						if (i.Styles[j].StrokeThickness != ind.Styles[j].StrokeThickness)
							i.Styles[j].StrokeThickness = ind.Styles[j].StrokeThickness;
					}
				}

				// The operation hook, when set, is told to refresh indicator status before the
				// local refresh runs.
				this.TrendChartOperation?.Execute(new Privotec.Glue.PersonalEventArgs { TypeOption = Privotec.Glue.EventTypeOption.RefreshIndicatorStatus });
				// The order matters: the data is recomputed first, because RefreshIndicatorStyle
				// styles the new context series, and the plot is redrawn last.
				RefreshIndicatorPara(indicator);
				RefreshIndicatorStyle(indicator);
				RefreshPlotByIndicator(indicator);
			};

			window.Indicator = indicator;
			// The window gets the status entry stored under the indicator's name in
			// TrendIndicatorStatus.
			window.IndicatorStatus = (this.Indicators.TrendIndicatorStatus)[indicator.Name];
			window.Period = "分时";
			window.HideButton();

			// The overlay is added before the dialog opens and removed only by the Closed handler,
			// so it lasts exactly as long as the dialog. ShowDialog isn't awaited, so this method
			// returns while the dialog is still open.
			this.AddBlockPanel();
			window.Closed += (s, v) => this.RemoveBlockPanel();
			window.ShowDialog(((IClassicDesktopStyleApplicationLifetime)Application.Current.ApplicationLifetime).MainWindow);
		}

		/// <summary>
		/// Nothing is added when mainWindowGrid or mainWindowTab can't be found. The overlay grid
		/// is created once and reused on later calls. A white brush at opacity 0 keeps it
		/// invisible, and it is placed in the tab control's row.
		/// </summary>
		private void AddBlockPanel()
		{
			Window mainWindow = ((IClassicDesktopStyleApplicationLifetime)Application.Current.ApplicationLifetime).MainWindow;
			Grid grid = mainWindow.FindControl<Grid>("mainWindowGrid");
			if (grid != null)
			{
				TabControl tabControl = grid.FindControl<TabControl>("mainWindowTab");
				if (tabControl != null)
				{
					this.gridBlock ??= new Grid();
					this.gridBlock.Background = new SolidColorBrush(Colors.White, 1.0);
					this.gridBlock.Opacity = 0;
					this.gridBlock.SetValue(Grid.RowProperty, Grid.GetRow(tabControl));
					this.gridBlock.Name = "blockGrid";
					grid.Children.Add(this.gridBlock);
				}
			}
		}

		/// <summary>
		/// The overlay is removed only when the grid currently contains it, so a second call or a
		/// missing grid does nothing.
		/// </summary>
		private void RemoveBlockPanel()
		{
			Window mainWindow = ((IClassicDesktopStyleApplicationLifetime)Application.Current.ApplicationLifetime).MainWindow;
			Grid grid = mainWindow.FindControl<Grid>("mainWindowGrid");
			if (grid != null && this.gridBlock != null && grid.Children.Contains(this.gridBlock))
			{
				grid.Children.Remove(this.gridBlock);
			}
		}

		/// <summary>
		/// Maps an indicator name to the plot part to redraw. Other names, such as Zhuan9Fs,
		/// trigger no redraw.
		/// </summary>
		private void RefreshPlotByIndicator(Indicator indicator)
		{
			switch (indicator.Name)
			{
				case "Volume":
					this.PlotAllChart(MainPlotPart.Volume);
					break;
				case "MACDFS":
					this.PlotAllChart(MainPlotPart.MACD);
					break;
				case "KDJFS":
					this.PlotAllChart(MainPlotPart.KDJ);
					break;
				case "BOLLFS":
					this.PlotAllChart(MainPlotPart.BOLL);
					break;
			}
		}

		/// <summary>
		/// Copies each indicator's IsShow flag from TrendIndicatorStatus into the context. Only
		/// MACD, KDJ and BOLL also restyle their plot: MACD passes 1 as the number argument, the
		/// other two pass 0.
		/// </summary>
		private void RefreshIndicatorStyle(Indicator indicator)
		{
			var context = this.Context as SecurityChartTrendDataContext;
			switch (indicator.Name)
			{
				case "Volume":
          context.IsShowVolume = Indicators.TrendIndicatorStatus[indicator.Name].IsShow;
					break;
        case "MACDFS":
          context.IsShowMACD = (this.Indicators.TrendIndicatorStatus)[indicator.Name].IsShow;
          var macdPlot = this.FindControl<Plot>("TrendMACD");
					RefreshIndicatorStyle(context.MACDDatas, macdPlot, 1, indicator);
					break;
				case "KDJFS":
          context.IsShowKDJ = (this.Indicators.TrendIndicatorStatus)[indicator.Name].IsShow;
          var kdjPlot = this.FindControl<Plot>("TrendKDJ");
					RefreshIndicatorStyle(context.KDJDatas, kdjPlot, 0, indicator);
					break;
				case "BOLLFS":
          context.IsShowBOLL = (this.Indicators.TrendIndicatorStatus)[indicator.Name].IsShow;
          var bollPlot = this.FindControl<Plot>("TrendBOLL");
					RefreshIndicatorStyle(context.BOLLDatas, bollPlot, 0, indicator);
					break;
				case "Zhuan9Fs":
          context.IsShow9Zhuan = (this.Indicators.TrendIndicatorStatus)[indicator.Name].IsShow;
          break;
			}
		}

		private void RefreshIndicatorStyle(List<ChartDrawingData> datas, Plot plot, int MADataOffset, Indicator indicator)
		{
		    var Series = plot.Series.Where(s => s is OxyPlot.Avalonia.TrendSeries).Select(s => s as OxyPlot.Avalonia.TrendSeries).ToList();
		    for (int i = MADataOffset; i < datas.Count; i++)
		    {
		        ChartDrawingData chartDrawingData = datas[i];
		        var style = indicator.Styles[i - MADataOffset];
		        if (style == null)
		        {
		            return;
		        }
		        chartDrawingData.IsVisible = style.IsVisible && Indicators.TrendIndicatorStatus[indicator.Name].IsShow;
		        if (Color.TryParse(style.StrokeColor, out Color result))
		        {
		            chartDrawingData.Brush = new SolidColorBrush(result);
		        }
		        var TrendSeries = Series[i - MADataOffset];
		        if (TrendSeries != null)
		        {
		            TrendSeries.StrokeThickness = style.StrokeThickness;
		        }
		    }
		    if (datas.Count == 0)
		    {
		        int index = 0;
		        foreach (var series in Series)
		        {
		            var style = indicator.Styles[index];
		            if (series != null)
		            {
		                series.StrokeThickness = style.StrokeThickness;
		            }
		            index++;
		        }
		    }
		}

		/// <summary>
		/// Recomputes from the Value of each TradingTrendDatas item with offset 0. That one series
		/// stands in for both close and open for MACD, and for all three inputs for KDJ. Volume and
		/// Zhuan9Fs fall to default and are not recomputed.
		/// </summary>
		private void RefreshIndicatorPara(Indicator indicator)
		{
			SecurityChartTrendDataContext context = (SecurityChartTrendDataContext)this.DataContext;
			switch (indicator.Name)
			{
				case "MACDFS":
					double[] closeValues = context.TradingTrendDatas.Select(d => d.Value).ToArray();
					context.MACDDatas = CalculateMACD(closeValues, closeValues, 0);
					break;
				case "KDJFS":
					closeValues = context.TradingTrendDatas.Select(d => d.Value).ToArray();
					context.KDJDatas = CalculateKDJ(closeValues, closeValues, closeValues, 0);
					break;
				case "BOLLFS":
					context.BOLLDatas = CalculateBoll(context.TradingTrendDatas.Select(d => d.Value).ToArray(), 0);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Returns the times at odd indices up to Length - 2, formatted HH:mm. For example, five
		/// entries give periods[1] and periods[3], and four entries give only periods[1]. A null
		/// array or fewer than three entries gives an empty array.
		/// </summary>
		private string[] ParseZeroTimes(DateTime[] periods)
		{
			List<string> res = new List<string>();
			if (periods == null)
			{
				return res.ToArray();
			}

			for (int i = 2; i < periods.Length; i += 2)
			{
				res.Add(periods[i - 1].ToString("HH:mm"));
			}

			return res.ToArray();
		}

		/// <summary>
		/// Stored in the IndicatorsProperty styled property. The click handler and every
		/// calculation read their parameters from here.
		/// </summary>
		public IndicatorConfig Indicators
		{
			get { return this.GetValue<IndicatorConfig>(IndicatorsProperty);}
			set { this.SetValue<IndicatorConfig>(IndicatorsProperty, value); }
		}
    #region MACD
    /// <summary>
    /// Reads the three 分时 MACD parameters by name and sets the title, for example "MACD(12,26,9)".
    /// Any exception, including a missing parameter, makes the method return whatever series it has
    /// built so far.
    /// </summary>
    private List<ChartDrawingData> CalculateMACD(double[] closeValues, double[] openValues, int offset)
    {
      List<ChartDrawingData> datas = new List<ChartDrawingData>();

      int decimalDigits = 6;
      try
      {
        Dictionary<int, KeyValuePair<int, bool>> ifList = new Dictionary<int, KeyValuePair<int, bool>>();
        var indicator = Indicators.FirstOrDefault(i => i.Name == "MACDFS" && i.Period == "分时");
        if (indicator == null)
        {
          return datas;
        }
        int shortLength = indicator.Parameters.FirstOrDefault(p => p.Name == "短周期").Value;
        int longLength = indicator.Parameters.FirstOrDefault(p => p.Name == "长周期").Value;
        int averageLength = indicator.Parameters.FirstOrDefault(p => p.Name == "移动平均周期").Value;
        (this.Context as SecurityChartTrendDataContext).MACDTitle = "MACD(" + shortLength + "," + longLength + "," + averageLength + ")";
        // The calculator fills these three arrays in place, one slot per close value.
        var diff = new double[closeValues.Length];
        var dea = new double[closeValues.Length];
        var macd = new double[closeValues.Length];
        ChartDataCalcuator.CaculateMACD(true, closeValues, openValues, shortLength, longLength, averageLength, diff, dea, macd, ifList, 3);
        var sizeMax = 0d;

        var macdData = new ChartDrawingData { Name = "MACD", Points = new List<ChartDataItem>() };
        double lastmacd = 0;
        int lastmacdIndex = 0;
        // NaN entries are skipped, and index i is plotted at X = i - offset. With offset 2,
        // indices 0 and 1 are dropped and index 5 plots at X 3. lastmacdIndex ends on the last
        // plotted index.
        for (int i = 0; i < macd.Length; i++)
        {
          if (double.IsNaN(macd[i]))
            continue;
          var colorIndex = i - offset;

          if (colorIndex >= 0)
          {
            macdData.Points.Add(new VolumeItem
            {
              X = colorIndex,
              BeginValue = 0,
              EndValue = macd[i],
              Close = macd[i],
              Open = 0,
              PreClose = 0
            });

            if (sizeMax < Math.Abs(macd[i]))
              sizeMax = Math.Abs(macd[i]);

            lastmacdIndex = i;
          }
        }

        var convert = true;
        // When _pointerIndex isn't -1 and the array is long enough, the label shows the value at
        // offset + _pointerIndex instead of the last point. For example, with offset 0 and pointer
        // 10, the label uses index 10 and the arrow compares it with index 9. At index 0 there is
        // no previous value, so no arrow is set.
        if (macd.Length >= (offset + this._pointerIndex))
          lastmacdIndex = _pointerIndex == -1 ? lastmacdIndex : offset + _pointerIndex;
        if (macd.Count() != 0 && lastmacdIndex >= 0 && lastmacdIndex < macd.Count())
          lastmacd = macd[lastmacdIndex];
        else
          convert = false;

        double macdPre = 0;
        if (lastmacdIndex >= 1 && lastmacdIndex < macd.Count() + 1)
          macdPre = macd[lastmacdIndex - 1];
        else
          convert = false;
        // A NaN label value is shown as 0.
        lastmacd = double.IsNaN(lastmacd) ? 0 : lastmacd;
        var amount = lastmacd;
        // Six decimals: 0.0123456 becomes "0.012346".
        macdData.Content = lastmacd.ToString($"F{decimalDigits}");
        if (convert)
          macdData.Arrow = lastmacd > macdPre ? ArrowUp : ArrowDown;
        macdData.IsVisible = true;
        datas.Add(macdData);

        var difData = new ChartDrawingData { Name = "DIFF", Points = new List<ChartDataItem>() };
        lastmacd = 0;
        lastmacdIndex = 0;
        for (int i = 0; i < diff.Length; i++)
        {
          if (double.IsNaN(diff[i]))
            continue;
          var colorIndex = i - offset;

          if (colorIndex >= 0)
          {
            difData.Points.Add(new TrendItem
            {
              X = colorIndex,
              Value = diff[i]
            });
            // sizeMax is shared by all three series, so the axis fits the largest absolute value
            // among MACD, DIFF and DEA.
            if (sizeMax < Math.Abs(diff[i]))
              sizeMax = Math.Abs(diff[i]);

            lastmacdIndex = i;
          }
        }

        convert = true;
        if (diff.Length >= (offset + this._pointerIndex))
          lastmacdIndex = _pointerIndex == -1 ? lastmacdIndex : offset + _pointerIndex;
        if (diff.Any() && lastmacdIndex >= 0 && lastmacdIndex < diff.Count())
          lastmacd = diff[lastmacdIndex];
        else
          convert = false;

        macdPre = 0;
        if (lastmacdIndex >= 1 && lastmacdIndex < diff.Count() + 1)
          macdPre = diff[lastmacdIndex - 1];
        else
        {
          macdPre = 0;
          convert = false;
        }

        lastmacd = double.IsNaN(lastmacd) ? 0 : lastmacd;
        difData.Content = lastmacd.ToString($"F{decimalDigits}");
        if (convert)
          difData.Arrow = lastmacd > macdPre ? ArrowUp : ArrowDown;
        datas.Add(difData);

        var deaData = new ChartDrawingData { Name = "DEA", Points = new List<ChartDataItem>() };
        lastmacd = 0;
        lastmacdIndex = 0;
        for (int i = 0; i < dea.Length; i++)
        {
          if (double.IsNaN(dea[i]))
            continue;
          var colorIndex = i - offset;

          if (colorIndex >= 0)
          {
            deaData.Points.Add(new TrendItem
            {
              X = colorIndex,
              Value = dea[i]
            });
            if (sizeMax < Math.Abs(dea[i]))
              sizeMax = Math.Abs(dea[i]);

            lastmacdIndex = i;
          }
        }

        convert = true;
        if (dea.Length >= (offset + this._pointerIndex))
          lastmacdIndex = _pointerIndex == -1 ? lastmacdIndex : offset + _pointerIndex;
        if (dea.Any() && lastmacdIndex >= 0 && lastmacdIndex < dea.Count())
          lastmacd = dea[lastmacdIndex];
        else
          convert = false;

        macdPre = 0;
        if (lastmacdIndex >= 1 && lastmacdIndex < dea.Count() + 1)
          macdPre = dea[lastmacdIndex - 1];
        else
        {
          macdPre = 0;
          convert = false;
        }

        lastmacd = double.IsNaN(lastmacd) ? 0 : lastmacd;
        deaData.Content = lastmacd.ToString($"F{decimalDigits}");
        if (convert)
          deaData.Arrow = lastmacd > macdPre ? ArrowUp : ArrowDown;
        datas.Add(deaData);

        // Rounds up to five decimals: 0.0123412 gives 0.01235. The range is then set to ±0.01235.
        double extension = Math.Ceiling(sizeMax * 100000) / 100000;
        (this.Context as SecurityChartTrendDataContext).MACDRangeMax = extension;
        (this.Context as SecurityChartTrendDataContext).MACDRangeMin = -extension;

        datas[0].IsVisible = true;
        // The histogram's brush follows the sign of its labelled value, kept in amount before
        // lastmacd was reused for DIFF and DEA.
        datas[0].Brush = amount >= 0 ? candleRiseBrushKey : candleFallBrushKey;

        // Style i maps to datas[i + 1], so the styles colour and show or hide DIFF and DEA, and
        // the histogram always stays visible. The list holds three series, so more than two styles
        // would throw and be caught below.
        for (int i = 0; i < indicator.Styles.Count; i++)
        {
          datas[i + 1].IsVisible = indicator.Styles[i].IsVisible;
          datas[i + 1].Brush = Brush.Parse(indicator.Styles[i].StrokeColor);
        }

        return datas;
      }
      catch (Exception)
      {
        // On failure the partly built list is returned, and the context may already hold the new
        // title.
        return datas;
      }
    }
    #endregion
  }
}
