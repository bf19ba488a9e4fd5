/*
 * Loads limit-up statistics for one security and lets the user jump the quote chart to a chosen
 * date. The four commands are built lazily. StartRefreshDataCommand loads data for the current
 * Security and sets a showing flag, after which RefreshStockGeneDataCommand reloads whenever a
 * property change supplies a new Security, and StopRefreshDataCommand clears the flag.
 * RequestGeneData first builds a one-year date range from the trade-day service, then fetches the
 * statistics, fills a fresh StockGeneData and publishes it. SelectKLineCommand moves the shared
 * QuoteViewModel to an over-day period if needed and positions its chart at the chosen date.
 */
using System.Globalization;
using Newtonsoft.Json.Linq;
using Avalonia;
using DrabeTia.Glue;
using Privotec.Core;
using ReactiveUI;
using System.Reactive;
using DrabeTia.Page.Controller;
using DrabeTia.Util;
using Privotec.Cbas;
using Privotec.Core.Protocols;

namespace DrabeTia.Page.ViewModels;

public class StockGeneViewModel : ViewModelBase
{
    /// <summary>
    /// Property names match the JSON keys, so Newtonsoft maps the data object directly; the rate
    /// fields arrive as strings and only get "%" appended later.
    /// </summary>
    public record GeneQueryData
    {
        // 主键ID
        public int id { get; set; }
        // 股票代码
        public string stock_code { get; set; }  
        // 股票名称
        public string stock_name { get; set; }  
        // 涨停次数
        public int limitup_times { get; set; }
        // 自然涨停次数
        public int natural_limitup_times { get; set; }
        // 高走概率（原始值，需转换为百分比）
        public string high_probability { get; set; }  
        // 平均冲高（原始值，需转换为百分比）
        public string average_openincome { get; set; }  
        // 命中次数
        public int hit_times { get; set; }  
        // 次日上涨概率（原始值，需转换为百分比）
        public string nextday_rise_rate { get; set; }  
        // 平均上涨幅度（原始值，需转换为百分比）
        public string avg_rise_rate { get; set; }  
        // 涨停分析数据（JSON数组格式）
        public string limitup_data { get; set; } = string.Empty;
        // 创建时间
        public DateTime created_at { get; set; }
        // 更新时间
        public DateTime updated_at { get; set; }
    }
    
    /// <summary>
    /// Set by the start command and cleared by the stop command; while false, property-change
    /// refreshes are ignored.
    /// </summary>
    private bool _isShowing;
    
    private readonly QuoteViewModel _quote;
    
    public StockGeneViewModel(QuoteViewModel quote)
    {
        _quote = quote;
        
        _refreshStockGeneDataCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() =>
        {
            var result = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(arg =>
            {
                // NewValue is cast to Security, so the bound property must carry one; the request
                // is started without being awaited.
                if (_isShowing && arg is not null)
                {
                    RequestGeneData((Security)arg.NewValue);
                }
            });

            return result;
        });

        _startRefreshDataCommand = new Lazy<ReactiveUI.ReactiveCommand<Unit, Unit>>(() =>
        {
            var result = ReactiveCommand.Create(() =>
                {
                    // The request is started before the flag is set and is not awaited, so the
                    // command returns at once.
                    RequestGeneData(Security);
                    _isShowing = true;
                });

            return result;
        });

        _stopRefreshDataCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() =>
        {
            var result = ReactiveUI.ReactiveCommand.Create(() =>
                {
                    // Only the flag changes; a request already under way still completes and
                    // replaces StockGeneData.
                    _isShowing = false;
                });

            return result;
        });

        _selectKLineCommand = new Lazy<ReactiveCommand<KLineSelectEventArgs, Unit>>(() =>
        {
            var result = ReactiveCommand.Create<KLineSelectEventArgs>(arg =>
                {
                    if (arg is not null)
                    {
                        var date = arg.SelectDate;
                        
                        // An intraday trend period is first navigated away from through the
                        // keyboard view model's action, if one is set.
                        if (_quote.Period.IsTrendPeriod())
                        {
                            MainController.Instance.MainViewModel.ElfKeyBoardViewModel.QuotePanelPeroidNavigateAction?.Invoke(true);
                        }

                        if (!_quote.Period.IsOverDay)
                        {
                            // Picks the first over-day period in QuotePeriods; if none exists, the
                            // period becomes null.
                            _quote.Period = _quote.QuotePeriods.FirstOrDefault(t => t.Period.IsOverDay)?.Period;
                        }
                        
                        _quote.ChartAndCrossLineMaskViewModel.SetKLineSiteByDate(date);
                        // Records the click with its category labels after the chart has moved.
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput
                            { Left_value = CbasUserInput.Pressed }, "股性", "涨停分析", "单击跳转");
                    }
                });

            return result;
        });
    }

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

    public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshStockGeneDataCommand =>
        _refreshStockGeneDataCommand.Value;

    public ReactiveCommand<Unit, Unit> StartRefreshDataCommand => _startRefreshDataCommand.Value;

    public ReactiveCommand<Unit, Unit> StopRefreshDataCommand => _stopRefreshDataCommand.Value;

    public ReactiveCommand<KLineSelectEventArgs, Unit> SelectKLineCommand => _selectKLineCommand.Value;

    private async Task RequestGeneData(Security security)
    {
        var version = ++_requestVersion;
        var gene = new StockGeneData();
        // The date range is fetched before the statistics, so it is still published when the
        // statistics request fails.
        gene.DateLimitsStr = await GetDateLimits();
        var url = "http://ai.stockdata.example/transfer/index/index/?app=21&code=" + security.Code;
        var result = await Globals.HttpGetGbkStringAsync(url);
        try
        {
            var resJObj = JObject.Parse(result);
            var data = resJObj["data"];
            // Data is used only when present, not an empty array, and err_code parses to 0;
            // otherwise the object holds only its date range.
            if (data is not null && !string.IsNullOrEmpty(data.ToString()) &&
                !data.ToString().Equals("[]") && int.Parse(resJObj["err_code"].ToString()) == 0)
            {
                var geneQuery = Newtonsoft.Json.JsonConvert.DeserializeObject<GeneQueryData>(data.ToString());
                gene.Name = "(" + geneQuery.stock_name + ")";
                if (!string.IsNullOrEmpty(geneQuery.limitup_data))
                {
                    // limitup_data is itself a JSON array held in a string, so it is parsed a
                    // second time.
                    gene.LimitAnalyzes = Newtonsoft.Json.JsonConvert
                        .DeserializeObject<List<LimitAnalyzeItem>>(geneQuery.limitup_data).Select(t =>
                        {
                            // The second insert goes at 7 because the first one shifted the text:
                            // YYYYMMDD becomes YYYY/MMDD, then YYYY/MM/DD. This fixed-width form
                            // lets the string sort below put items newest first.
                            var newDateStr = t.Date.Insert(4, "/").Insert(7, "/");
                            t.Date = newDateStr;
                            return t;
                        }).OrderByDescending(t => t.Date).ToList();
                }

                gene.LimitUpTimes = geneQuery.limitup_times;
                gene.HitTimes = geneQuery.hit_times;
                gene.NaturalLimitUpTimes = geneQuery.natural_limitup_times;
                // With no natural limit-ups the four rates show "--"; otherwise each raw string
                // gets "%" appended, so 12.5 becomes 12.5%.
                gene.HighPropbability = geneQuery.natural_limitup_times == 0 ? "--" : geneQuery.high_probability + "%";
                gene.AverageHigh = geneQuery.natural_limitup_times == 0 ? "--" : geneQuery.average_openincome + "%";
                gene.RiseProbability = geneQuery.natural_limitup_times == 0 ? "--" : geneQuery.nextday_rise_rate + "%";
                gene.AverageIncrease = geneQuery.natural_limitup_times == 0 ? "--" : geneQuery.avg_rise_rate + "%";
            }
        }
        catch (Exception e)
        {
            // Any parse failure is logged, and the partly filled object is still published below.
            Logger.Warning("获取股性数据失败：" + e.Message, true);
        }

        if (version == _requestVersion)
        {
            StockGeneData = gene;
        }
    }

    private async Task<string> GetDateLimits()
    {
        var result = "";
        try
        {
            var request = await Globals.HttpGetStringAsync("http://sp.stockdata.example/api/tradeday/get/", false);
            var index = request.IndexOf("\"result\":[\"");
            if (index > 0)
            {
                // 11 is the length of the search marker, so this takes the eight characters of the
                // first date after it; a shorter reply throws and goes to the fallback.
                var data = request.Substring(index + 11, 8);
                if (data.Length == 8)
                {
                    var tradeday = DateTime.ParseExact(data, "yyyyMMdd", CultureInfo.CurrentCulture);

                    // The range ends the day before the trade day and starts one calendar year
                    // earlier.
                    var current = tradeday.AddDays(-1);
                    var lastYear = current.AddYears(-1);

                    result = lastYear.ToString("yyyy/MM/dd") + "-" + current.ToString("yyyy/MM/dd");
                }
            }
        }
        catch (Exception)
        {
            Logger.Warning("请求交易日期失败", true);
            result = GetDate();
        }
        
        // An empty result, left when the marker is not found, is returned without parentheses;
        // otherwise the range is wrapped, as in (yyyy/MM/dd-yyyy/MM/dd).
        return string.IsNullOrEmpty(result) ? result : "(" + result + ")";
    }

    internal static string GetDate()
    {
        // The fallback range is built the same way from the server time, ending one day before it.
        var current = DataCenter.Current.ServerTimeV2.AddDays(-1);
        var lastYear = current.AddYears(-1);
        return lastYear.ToString("yyyy/MM/dd") + "-" + current.ToString("yyyy/MM/dd");
    }
    
    private Security security = default;
    private StockGeneData stockGeneData = default;
    private int _requestVersion;
    private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _refreshStockGeneDataCommand;
    private readonly Lazy<ReactiveCommand<Unit, Unit>> _startRefreshDataCommand;
    private readonly Lazy<ReactiveUI.ReactiveCommand<Unit, Unit>> _stopRefreshDataCommand;
    private readonly Lazy<ReactiveUI.ReactiveCommand<KLineSelectEventArgs, Unit>> _selectKLineCommand;
}
