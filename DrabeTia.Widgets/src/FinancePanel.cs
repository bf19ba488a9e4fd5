/*
 * Displays a security's finance data and handles the panel's clicks. Setting FinanceDatas
 * recomputes the visibility flags for the core interpretation, main indicator and finance table
 * sections, and for the chart toggle button. Lazily created ReactiveUI commands handle user
 * actions. Each one first sends a CBAS user-action event, then does one of three things: opens a
 * report chart page in the system browser, scrapes a finance page for a report PDF link and opens
 * it in the CEF browser, or fetches indicator explanations and shows them in an info window. The
 * commands read FinanceDatas.ReportDate and FinanceDatas.Security.Code, so data must be set before
 * they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using CefNet.Avalonia;
using CefNet.Avalonia.PrivotecCef;
using DrabeTia.Glue;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Resources;
using DrabeTia.UI.Avalonia.Controls;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using DrabeTia.Util;

namespace DrabeTia.Widgets
{
    public partial class FinancePanel : PrivotecControl
    {

        /// <summary>
        /// The setter applies a value only when it is non-null and PageInfo is already set;
        /// otherwise the value is dropped. When applied, it hides the title button on the page
        /// named "HK_PAGE" and shows it on any other page.
        /// </summary>
        public static readonly DirectProperty<FinancePanel, FinanceData?> FinanceDatasProperty =
            AvaloniaProperty.RegisterDirect<FinancePanel, FinanceData?>(nameof(FinanceDatas),
                component => component.FinanceDatas,
                (component, data) =>
                {
                    if (data != null&& component.PageInfo!=null )
                    {
                        component.FinanceDatas = data;
                        if (component.PageInfo.Name.Equals("HK_PAGE"))
                        {
                            component.IsTitleButtonVisible = false;
                        }
                        else
                        {
                            component.IsTitleButtonVisible = true;
                        }
                    }
                }, enableDataValidation: true);
        private FinanceData? _financeDatas;

        public FinanceData? FinanceDatas
        {
            get => _financeDatas;
            set
            {
                RaiseAndSetIfChanged(ref _financeDatas, value);
                // Each flag is true only when its list is non-null and non-empty, so a null value
                // turns all three off.
                IsCoreVisible = value?.CoreInterpretations != null && value?.CoreInterpretations.Count > 0;
                IsStandardVisible = value?.StandardList != null && value?.StandardList.Count > 0;
                // The finance table needs all three of the cash, debt and profit lists to be
                // non-empty.
                IsFinanceTableVisible = value?.CashList != null && value?.CashList.Count > 0 &&
                                        value?.DebtList != null && value?.DebtList.Count > 0 &&
                                        value?.ProfitList != null && value.ProfitList.Count > 0;
                // The chart toggle is updated only when the security and its market are valid;
                // otherwise it keeps its previous value, which starts as true.
                if (value is { Security: not null } && !Market.IsNullOrBad(value.Security.Market))
                {
                    IsTuJieButtonVisible = value.Security.Market.IsOneOfShanghaiShenzhenStockA();
                }
            }
        }

        private bool _isStandardVisible;

        /// <summary>
        /// 主要指标可见性
        /// </summary>
        public bool IsStandardVisible
        {
            get => _isStandardVisible;
            set => RaiseAndSetIfChanged(ref _isStandardVisible, value);
        }

        private bool _isCoreVisible;

        /// <summary>
        /// 核心解读可见性
        /// </summary>
        public bool IsCoreVisible
        {
            get => _isCoreVisible;
            set => RaiseAndSetIfChanged(ref _isCoreVisible, value);
        }

        private bool _isFinanceTableVisible;

        /// <summary>
        /// 财务列表可见性
        /// </summary>
        public bool IsFinanceTableVisible
        {
            get => _isFinanceTableVisible;
            set => RaiseAndSetIfChanged(ref _isFinanceTableVisible, value);
        }

        private bool _isTitleButtonVisible;

        /// <summary>
        /// 标题栏按钮可见性
        /// </summary>
        public bool IsTitleButtonVisible
        {
            get => _isTitleButtonVisible;
            set => RaiseAndSetIfChanged(ref _isTitleButtonVisible, value);
        }
        
        /// <summary>
        /// Starts true, so the toggle stays shown until data with a valid market says otherwise.
        /// </summary>
        private bool _isTuJieButtonVisible = true;
        /// <summary>
        /// 核心解读切换按钮的显隐性
        /// </summary>
        public bool IsTuJieButtonVisible
        {
            get => _isTuJieButtonVisible;
            set => RaiseAndSetIfChanged(ref _isTuJieButtonVisible, value);
        }

        /// <summary>
        /// Each command is built on the first read of its public property.
        /// </summary>
        private readonly Lazy<ReactiveCommand<Unit, Unit>> _viewChartCommand;
        private readonly Lazy<ReactiveCommand<Unit, Unit>> _viewDownloadCommand;
        private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _standardInfoCommand;
        private readonly Lazy<ReactiveCommand<string, Unit>> _mouseCommand;

        /// <summary>
        /// 财报图解绑定命令
        /// </summary>
        public ICommand ViewChartCommand => _viewChartCommand.Value;

        /// <summary>
        /// 财报下载绑定命令
        /// </summary>
        public ICommand ViewDownloadCommand => _viewDownloadCommand.Value;

        /// <summary>
        /// 主要指标说明绑定命令
        /// </summary>
        public ICommand StandardInfoCommand => _standardInfoCommand.Value;

        public ICommand MouseEnterCommand => _mouseCommand.Value;
        public FinancePanel()
        {
            _viewChartCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(ViewChart));
            _viewDownloadCommand = new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(ExecuteViewDownloadCommand));
            // ReactiveCommand.Create takes an Action here, so the Task from ViewStandardInfo is
            // discarded and the command completes before the request finishes.
            _standardInfoCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() => ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args => ViewStandardInfo(args)));
            // The command's string argument becomes the last segment of the action path under
            // 盘口/财务.
            _mouseCommand = new Lazy<ReactiveCommand<string, Unit>>(() => ReactiveCommand.Create<string>(arg =>
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput
                {
                    Left_value = CbasUserInput.MouseEnter,
                }, new string[] { "盘口", "财务", arg })));
            // The Lazy fields are assigned before loading, so any binding that reads a command
            // property during InitializeComponent finds them set.
            this.InitializeComponent();
        }

        /// <summary>
        /// 财报图解点击事件
        /// </summary>
        private void ViewChart()
        {
            // The action is sent before the date check, so it is recorded even when no page opens.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput
            {
                Left_value = CbasUserInput.ViewReport,
            }, new string[] { "盘口", "财务", "财务报表", "财报图解" });
            if (!string.IsNullOrEmpty(FinanceDatas.ReportDate))
            {
                string commItemUrlFormat =
                    "https://board.10jqka.com.cn/gateway/visual/searchResult#code={0}&type={1}-{2}&source=tssy&jump=search_page&ok=1";
                // ReportDate needs at least six characters: the first four are the year and the
                // sixth is the period marker. For "2023年中报", year is "2023", the marker is "中",
                // and timeType becomes "half".
                string year = FinanceDatas.ReportDate.Substring(0, 4);
                string quat = FinanceDatas.ReportDate.Substring(5, 1);
                // An unrecognised marker leaves timeType empty, and the URL is still opened with
                // an empty period part.
                string timeType = "";
                switch (quat)
                {
                    case "一":
                        timeType = "first";
                        break;
                    case "中":
                        timeType = "half";
                        break;
                    case "三":
                        timeType = "third";
                        break;
                    case "年":
                        timeType = "year";
                        break;
                }

                // The placeholders take the security code, the year and the period type, in that
                // order.
                string url = string.Format(commItemUrlFormat, FinanceDatas.Security.Code, year, timeType);
                ShowWebDialog(url, WebBrowser.SystemBrowser);
            }
        }

        /// <summary>
        /// 财报下载点击事件
        /// </summary>
        private async void ExecuteViewDownloadCommand()
        {
            try
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput
                {
                    Left_value = CbasUserInput.ViewReport,
                }, new string[] { "盘口", "财务", "财务报表", "财报下载" });
                if (!string.IsNullOrEmpty(FinanceDatas.ReportDate))
                {
                    // Builds the label searched for on the page. For "2023年三季报" it gives "2023年" +
                    // "第三" = "2023年第三". Any marker other than 一, 中 or 三 falls to "年", giving
                    // "2023年年".
                    string year = FinanceDatas.ReportDate.Substring(0, 4) + "年";
                    string quat = FinanceDatas.ReportDate.Substring(5, 1);
                    switch (quat)
                    {
                        case "一":
                            quat = "第一";
                            break;
                        case "中":
                            quat = "半年";
                            break;
                        case "三":
                            quat = "第三";
                            break;
                        default:
                            quat = "年";
                            break;
                    }

                    string content = year + quat;
                    string htmlurl = string.Format("http://basic.10jqka.com.cn/{0}/finance.html", FinanceDatas.Security.Code);
                    string pdfUrl = "";
                    var code = 0;
                    // The page is read as GBK text; a null result logs the error and stops.
                    var ret = await Globals.HttpGetGbkStringAsync(htmlurl);

                    if (ret == null)
                    {
                        Logger.Error("未获取到财报", true);
                        return;
                    }

                    // htmlReg matches lazily from the PDF API prefix up to the first occurrence of
                    // the label. The label is inserted into the pattern unescaped.
                    var htmlReg = new Regex(@"(http://notice.10jqka.com.cn/api/pdf/).*?" + content);
                    var pdfReg = new Regex(@"(http://notice.10jqka.com.cn/api/pdf/).*?(PDF|pdf)");
                    var htmlMatch = htmlReg.Match(ret);
                    if (string.IsNullOrEmpty(content))
                    {
                        code = 1;
                    }

                    if (htmlMatch == null || string.IsNullOrEmpty(htmlMatch.Value))
                    {
                        code = 1;
                    }
                    else
                    {
                        // Takes the last PDF link inside that span, which is the one closest to
                        // the label.
                        var pdfMatch = pdfReg.Matches(htmlMatch.Value).LastOrDefault();
                        if (pdfMatch == null || string.IsNullOrEmpty(pdfMatch.Value))
                        {
                            code = 1;
                        }

                        // pdfUrl is set even when code is 1; the fallback below overwrites it.
                        pdfUrl = pdfMatch?.Value;
                    }

                    // Fallback: collect every PDF link on the page and key each by the path
                    // segment between its last two slashes. For ".../pdf/X/Y.pdf" the key is "X".
                    // The keys are sorted descending as strings and the link with the greatest key
                    // is taken.
                    if (code == 1)
                    {
                        var matches = pdfReg.Matches(ret);
                        var idMap = new List<Tuple<string, string>>();
                        foreach (Match RegMatch in matches)
                        {
                            var endIndex = RegMatch.Value.LastIndexOf("/") - 1;
                            var startIndex = RegMatch.Value.Substring(0, endIndex).LastIndexOf("/") + 1;
                            var key = RegMatch.Value.Substring(startIndex, endIndex - startIndex + 1);
                            idMap.Add(new Tuple<string, string>(key, RegMatch.Value));
                        }

                        if (idMap.Count == 0)
                        {
                            // With no links, code returns to 0 and the empty pdfUrl check below
                            // logs the error.
                            code = 0;
                        }
                        else
                        {
                            var reversedMap = idMap.OrderByDescending(it => it.Item1);
                            pdfUrl = reversedMap.FirstOrDefault()?.Item2;
                            code = string.IsNullOrEmpty(pdfUrl) ? 1 : 0;
                        }
                    }

                    if (code == 0)
                    {
                        if (string.IsNullOrEmpty(pdfUrl))
                        {
                            Logger.Error("未获取到财报", true);
                        }
                        else
                        {
                            // The PDF opens in the embedded CEF browser, unlike the chart, which
                            // opens in the system browser.
                            ShowWebDialog(pdfUrl, WebBrowser.CefBrowser);
                        }
                    }
                    else
                    {
                        Logger.Error("未获取到财报", true);
                    }
                }
            }
            catch (Exception ex)
            {
                // The method is async void, so exceptions must be caught here; they cannot reach
                // the command.
                Logger.Error("未获取到财报：" + ex.Message, true);
            }
        }

        /// <summary>
        /// 主要指标说明处理
        /// </summary>
        private async Task ViewStandardInfo(AvaloniaPropertyChangedEventArgs args)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput
            {
                Left_value = CbasUserInput.ViewReport,
            }, new string[] { "盘口", "财务", "主要指标", "指标说明" });
            // isSuccess becomes true only after the JSON parses with status_code "0". A failed
            // request leaves json null and leads to the error log.
            var isSuccess = false;
            var result = new StringBuilder();
            string? json = null;
            try
            {
                json = await FinanceHelper.RequestFinanceNewestStandardInfo($"{FinanceDatas.Security.Code}");
            }
            catch (Exception ex)
            {
                Logger.Error("StandardInfoCommand" + ex.Message, true);
            }
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    var data = JObject.Parse(json);
                    if (data["status_code"].ToString().Equals("0"))
                    {
                        var replacestr = "<br><p style=\"padding-bottom:0.16rem;font-size:0.34rem;font-weight:600\">";
                        foreach (var item in data["data"])
                        {
                            var name = item["index_name"].ToString();
                            // These six headline indicators are skipped, so they get no
                            // explanation entry.
                            if(name.Equals("营业总收入")||
                               name.Equals("总营收同比")||
                               name.Equals("归母净利润")||
                               name.Equals("归母净利同比")||
                               name.Equals("扣非净利润")||
                               name.Equals("扣非净利同比")){
                                continue;
                            }
                            result.Append(name + "\n");
                            // The trailing Replace acts on the StringBuilder returned by Append.
                            // It therefore strips the heading markup from everything appended so
                            // far, not only this item.
                            result.Append(item["index_explain"].ToString().Replace("<p>","").Replace("</p>","\n")).Replace(replacestr, "");
                            result.Append("\n");
                        }
                        isSuccess = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("StandardInfoCommand" + ex.Message, true);
                }
            }
            if (isSuccess)
            {
                // The explanations are shown as wrapped plain text in a 750 by 650 info window.
                var info = new PrivotecInfoWindow
                {
                    Title = "主要指标说明",
                    Height = 650,
                    Width = 750,
                    WindowContent = new TextBlock
                    {
                        Text = result.ToString(),
                        TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(5),
                    }
                };
                info.Show();
            }
            else
            {
                // json is appended as-is; when the request failed it is null and only the prefix
                // is logged.
                Logger.Error("获取主要指标解释失败" +json, true);
            }
        }

        /// <summary>
        /// Defaults to the embedded CEF browser unless a caller passes another target.
        /// </summary>
        private void ShowWebDialog(string url, WebBrowser targetBrowser = WebBrowser.CefBrowser)
        {
            BrowserCommand.OpenUrl(url, targetBrowser);
        }
    }
}
