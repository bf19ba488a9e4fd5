/*
 * Loads and holds limit-up statistics for one security, and lets a K-line pick move the quote
 * chart to a date. The start command requests data for the current Security and sets _isShowing.
 * After that, the refresh command re-requests on each security change until the stop command
 * clears the flag. RequestGeneData combines a one-year date range from GetDateLimits with a JSON
 * reply parsed into GeneQueryData, then publishes the result as a new StockGeneData. The K-line
 * command switches the shared QuoteViewModel to an over-day period before positioning its chart.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Threading;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using DrabeTia.Page.Controller;
using DrabeTia.Util;
using DrabeTia.Page.ViewModels;
using System.Collections.Generic;

namespace DrabeTia.Page.ViewModels
{
    public class StockGeneViewModel: ViewModelBase
    {
        /// <summary>
        /// Set by the start command and cleared by the stop command; it gates only the refresh
        /// command, not requests already running.
        /// </summary>
        bool _isShowing;
        /// <summary>
        /// Shared quote panel whose period and chart the K-line command changes.
        /// </summary>
        readonly QuoteViewModel _quote;
        Security security;
        StockGeneData stockGeneData;

        public Security Security
        {
            get => security;
            set => this.RaiseAndSetIfChanged(ref security, value);
        }
        public StockGeneData StockGeneData
        {
            get => stockGeneData;
            set => this.RaiseAndSetIfChanged(ref stockGeneData, value);
        }

        /// <summary>
        /// Each command is built lazily on first access through its property.
        /// </summary>
        readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refreshStockGeneDataCommand;
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshStockGeneDataCommand => _refreshStockGeneDataCommand.Value;
        readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshDataCommand;
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand => _startRefreshDataCommand.Value;
        readonly Lazy<ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshDataCommand.Value;
        readonly Lazy<ReactiveCommand<KLineSelectEventArgs, Unit>> _selectKLineCommand;
        public ReactiveCommand<KLineSelectEventArgs, Unit> SelectKLineCommand => _selectKLineCommand.Value;

        public StockGeneViewModel(QuoteViewModel quote)
        {
            _quote = quote;
            _refreshStockGeneDataCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() => ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(arg =>
            {
                // NewValue is cast to Security, so the bound property must carry a Security value
                // or null.
                if (_isShowing)
                {
                    RequestGeneData((Security)arg.NewValue);
                }
            }));
            _startRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(() =>
            {
                // The request is started without being awaited. The flag is therefore set as soon
                // as the request begins, and StockGeneData is replaced later when the reply
                // arrives.
                RequestGeneData(Security);
                _isShowing = true;
            }));
            _stopRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(() =>
            {
                // This blocks only later refreshes; a request already in flight still publishes
                // its result.
                _isShowing = false;
            }));
            _selectKLineCommand = new Lazy<ReactiveCommand<KLineSelectEventArgs, Unit>>(() => ReactiveCommand.Create<KLineSelectEventArgs>(arg =>
            {
                DateTime selectDate = arg.SelectDate;
                // A trend period first invokes the period navigation action, if one is set. A
                // period that is not over a day is then swapped for the first over-day entry in
                // QuotePeriods, or null when none exists, before the chart is placed at the
                // selected date.
                if (_quote.Period.IsTrendPeriod())
                    MainController.Instance.MainViewModel.ElfKeyBoardViewModel.QuotePanelPeroidNavigateAction?.Invoke(true);

                if (!_quote.Period.IsOverDay)
                {
                    _quote.Period = _quote.QuotePeriods.FirstOrDefault(t => t.Period.IsOverDay)?.Period;
                }
                _quote.ChartAndCrossLineMaskViewModel.SetKLineSiteByDate(selectDate);
                // Reports the click through SendAction with a left-click mouse input and three
                // fixed labels.
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.ClickCode }, "股性", "涨停分析", "单击跳转");
            }));
        }

        async Task RequestGeneData(Security security)
        {
            // A fresh object is filled and assigned at the end, so a failed parse still publishes
            // one that has only DateLimitsStr set.
            var gene = new StockGeneData();
            gene.DateLimitsStr = await GetDateLimits();
            var url = $"http://gene.quotes.example/transfer/index/index/?app=21&code={security.Code}";
            string data = await Globals.HttpGetGbkStringAsync(url);
            try
            {
                var totalQuery = JObject.Parse(data);
                var temp = totalQuery["data"];
                // Data is used only when it is present, non-empty, not an empty array, and
                // err_code is 0. A missing or non-numeric err_code throws, and the catch below
                // logs it.
                if (temp != null && !string.IsNullOrEmpty(temp.ToString()) && !temp.ToString().Equals("[]") && int.Parse(totalQuery["err_code"].ToString()) == 0)
                {
                    var geneQueryData = JsonConvert.DeserializeObject<GeneQueryData>(temp.ToString());
                    gene.Name = "(" + geneQueryData.stock_name + ")";
                    if (!string.IsNullOrEmpty(geneQueryData.limitup_data))
                    {
                        // limitup_data holds a JSON array whose yyyyMMdd dates become yyyy/MM/dd.
                        // The insert at 4 gives yyyy/MMdd, and the insert at 7 lands after the
                        // month because the first slash shifted it. Fixed-width, zero-padded dates
                        // make the descending string sort put the newest first.
                        gene.LimitAnalyzes = JsonConvert.DeserializeObject<List<LimitAnalyzeItem>>(geneQueryData.limitup_data).Select(t =>
                        {
                            string d = t.Date.Insert(4, "/").Insert(7, "/");
                            t.Date = d;
                            return t;

                        }).OrderByDescending(t => t.Date).ToList();
                    }
                    gene.LimitUpTimes = geneQueryData.limitup_times;
                    gene.HitTimes = geneQueryData.hit_times;
                    gene.NaturalLimitUpTimes = geneQueryData.natural_limitup_times;
                    // With no natural limit-ups, all four rates show "--"; otherwise the server's
                    // value gets a percent sign.
                    gene.HighPropbability = geneQueryData.natural_limitup_times == 0 ? "--" : geneQueryData.high_probability + "%";
                    gene.AverageHigh = geneQueryData.natural_limitup_times == 0 ? "--" : geneQueryData.average_openincome + "%";
                    gene.RiseProbability = geneQueryData.natural_limitup_times == 0 ? "--" : geneQueryData.nextday_rise_rate + "%";
                    gene.AverageIncrease = geneQueryData.natural_limitup_times == 0 ? "--" : geneQueryData.avg_rise_rate + "%";
                }
            }
            catch (Exception e)
            {
                Logger.Warning("获取股性数据失败：" + e.Message, true);
            }
            StockGeneData = gene;
        }

        /// <summary>
        /// Returns a one-year range ending the day before the first date in the reply's result
        /// array, wrapped in parentheses. It returns an empty string when the marker is not found.
        /// </summary>
        async Task<string> GetDateLimits()
        {
            string str = "";
            try
            {
                var url = $"http://tradeday.quotes.example/api/tradeday/get/";

                string data = await Globals.HttpGetStringAsync(url, false);
                // The marker is 11 characters long, so dateIndex + 11 is the first character of
                // the first result entry, which is read as eight yyyyMMdd digits. If too few
                // characters remain, Substring throws and control drops to the fallback.
                var dateIndex = data.IndexOf("\"result\":[\"");
                if (dateIndex > 0)
                {
                    var currentDateStr = (data.Substring(dateIndex + 11, 8));
                    if (currentDateStr.Length == 8)
                    {
                        DateTime currentDate = DateTime.ParseExact(currentDateStr, "yyyyMMdd", CultureInfo.CurrentCulture);
                        DateTime lastDate = currentDate.AddDays(-1);
                        // For a parsed day D, the range runs from one year before D minus one day
                        // up to D minus one day. The slash in the format is replaced by the
                        // current culture's date separator.
                        str = lastDate.AddYears(-1).ToString("yyyy/MM/dd") + "-" + lastDate.ToString("yyyy/MM/dd");
                    }
                }
            }
            catch (Exception)
            {
                Logger.Warning("请求交易日期失败", true);
                // Any failure, including a malformed date, uses server time instead.
                str = GetFallbackDateLimits();
            }
            return string.IsNullOrEmpty(str) ? str : $"({str})";
        }


        /// <summary>
        /// Gives the same range as GetDateLimits but anchored on server time and without
        /// parentheses, which GetDateLimits adds.
        /// </summary>
        internal static string GetFallbackDateLimits()
        {
            DateTime lastDate = DataCenter.Current.ServerTimeV2.AddDays(-1);
            return lastDate.AddYears(-1).ToString("yyyy/MM/dd") + "-" + lastDate.ToString("yyyy/MM/dd");
        }

        /// <summary>
        /// Property names match the reply's JSON keys, so Newtonsoft binds them without attributes.
        /// limitup_data defaults to empty, so a missing field skips the item parsing.
        /// </summary>
        public record GeneQueryData
        {
            public int id { get; set; }
            public string stock_code { get; set; }
            public string stock_name { get; set; }
            public int limitup_times { get; set; }
            public int natural_limitup_times { get; set; }
            public string high_probability { get; set; }
            public string average_openincome { get; set; }
            public int hit_times { get; set; }
            public string nextday_rise_rate { get; set; }
            public string avg_rise_rate { get; set; }
            public string limitup_data { get; set; } = string.Empty;
            public DateTime created_at { get; set; }
            public DateTime updated_at { get; set; }
        }
    }
}
