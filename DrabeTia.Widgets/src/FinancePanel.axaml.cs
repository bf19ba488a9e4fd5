/*
 * Shows a security's financial summary and runs the panel's three actions. A FinanceData assigned
 * through FinanceDatasProperty sets the visibility flags that the XAML binds to, so each section
 * shows only when its lists have items. The chart and download actions both read the period from
 * ReportDate. The chart action builds a visual-report address and opens it in the system browser.
 * The download action fetches a finance page, searches it with regular expressions for a PDF from
 * the same period, falls back to the highest-ordered PDF link, and opens the result in the
 * embedded browser. The 说明 button fetches indicator explanations and shows them as plain text in a
 * window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Media;
using DrabeTia.Resources;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using ReactiveUI;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using System.Collections.Concurrent;
using Privotec.Core;
using Privotec.Cbas;
using Privotec.Sdk;
using Newtonsoft.Json.Linq;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// Interaction logic for FinancePanel.axaml
    /// </summary>
    public class FinancePanel :PrivotecControl
    {

        private FinanceData _financeDatas;
        /// <summary>
        /// The setter ignores a null value, and also ignores any value while PageInfo is null, so
        /// the previous data stays on screen. When it accepts data, it hides the title button and
        /// the 主要指标 subtitle bound to it only on the page named "HK_PAGE".
        /// </summary>
        public static readonly DirectProperty<FinancePanel, FinanceData> FinanceDatasProperty
            = AvaloniaProperty.RegisterDirect<FinancePanel, FinanceData>(nameof(FinanceDatasProperty),
                o => o.FinanceDatas,
                (component, data) =>
                {
                    if(data != null && component.PageInfo != null)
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
                
                }, null, BindingMode.OneWay, true);

        public FinanceData FinanceDatas
        {
            get => _financeDatas;
            set
            {
                // Every assignment recomputes the section flags from the new value, so assigning
                // null here hides all three sections.
                RaiseAndSetIfChanged(ref _financeDatas, value);
                IsCoreVisible = value?.CoreInterpretations != null && value?.CoreInterpretations.Count > 0;
                IsStandardVisible = value?.StandardList != null && value?.StandardList.Count > 0;
                // The statements block shows only when CashList, DebtList and ProfitList all have
                // items; one empty list hides the whole block.
                IsFinanceTableVisible = value?.CashList != null && value?.CashList.Count > 0 && value?.DebtList != null && value?.DebtList.Count > 0 && value?.ProfitList != null && value?.ProfitList.Count > 0;

                // IsTuJieButtonVisible changes only for data with a valid market. Otherwise it
                // keeps its previous value, which starts as true.
                if(value != null && value.Security != null && !value.Security.Market.IsNullOrBad())
                {
                    IsTuJieButtonVisible = value.Security.Market.IsOneOfShanghaiShenzhenStockA();
                }
            }
        }

        private bool _isStandardVisible;
        public bool IsStandardVisible
        {
            get => _isStandardVisible;
            set => RaiseAndSetIfChanged(ref _isStandardVisible, value);
        }

        private bool _isCoreVisible;
        public bool IsCoreVisible
        {
            get => _isCoreVisible;
            set => RaiseAndSetIfChanged(ref _isCoreVisible, value);
        }

        private bool _isFinanceTableVisible;
        public bool IsFinanceTableVisible
        {
            get => _isFinanceTableVisible;
            set => RaiseAndSetIfChanged(ref _isFinanceTableVisible, value);
        }

        private bool _isTitleButtonVisible;
        public bool IsTitleButtonVisible
        {
            get => _isTitleButtonVisible;
            set => RaiseAndSetIfChanged(ref _isTitleButtonVisible, value);
        }

        private bool _isTuJieButtonVisible = true;
        public bool IsTuJieButtonVisible
        {
            get => _isTuJieButtonVisible;
            set => RaiseAndSetIfChanged(ref _isTuJieButtonVisible, value);
        }

        /// <summary>
        /// Each command is created on the first read of its ICommand property, not in the
        /// constructor body.
        /// </summary>
        public ICommand ViewChartCommand => _viewChartCommand.Value;
        readonly Lazy<ReactiveCommand<Unit, Unit>> _viewChartCommand;
        public ICommand ViewDownloadCommand => _viewDownloadCommand.Value;
        readonly Lazy<ReactiveCommand<Unit, Unit>> _viewDownloadCommand;
        public ICommand StandardInfoCommand => _standardInfoCommand.Value;
        readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>> _standardInfoCommand;
        public ICommand MouseEnterCommand => _mouseCommand.Value;
        readonly Lazy<ReactiveCommand<string, Unit>> _mouseCommand;

        public FinancePanel()
        {
            _viewChartCommand = new Lazy<ReactiveCommand<Unit, Unit>>(
                () => ReactiveCommand.Create(
                    ViewChart
                    ));
            _viewDownloadCommand = new Lazy<ReactiveCommand<Unit, Unit>>(
                () => ReactiveCommand.Create(
                    ExecuteViewDownloadCommand
                ));

            _standardInfoCommand = new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(
               () => ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(async (args) =>
               {
                   try
                   {
                       await ViewStandardInfo(args);
                   }
                   catch (Exception e)
                   {
                       Logger.Error("StandardInfoCommand" + e.Message, true);
                   }
               }));

            _mouseCommand = new Lazy<ReactiveCommand<string, Unit>>(
               () => ReactiveCommand.Create<string>((arg) =>
               {
                   // The string argument given to the command is appended as the third path
                   // element, after 盘口 and 财务.
                   PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Click}, new string[] { "盘口", "财务", arg});
               }));

            InitializeComponent();
        }      

        private void ViewChart()
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Page }, new string[] { "盘口", "财务", "财务报表", "财报图解" });
            // Nothing opens when ReportDate is empty. Otherwise ReportDate needs at least six
            // characters, because the year is its first four characters and the period marker is
            // its sixth.
            if (!string.IsNullOrEmpty(FinanceDatas.ReportDate))
            {
                string url = "https://board.10jqka.com.cn/gateway/visual/searchResult#code={0}&type={1}-{2}&source=tssy&jump=search_page&ok=1";
                string year = FinanceDatas.ReportDate.Substring(0, 4);
                string yearType = FinanceDatas.ReportDate.Substring(5, 1);
                string yearStr = "";
                // Example: a ReportDate that starts with "2023" and has "中" as its sixth character
                // gives year "2023" and period "half". A sixth character other than 一, 中, 三 or 年
                // leaves the period empty.
                switch (yearType)
                {
                    case "一":
                        yearStr = "first";
                        break;
                    case "中":
                        yearStr = "half";
                        break;
                    case "三":
                        yearStr = "third";
                        break;
                    case "年":
                        yearStr = "year";
                        break;
                }

                // The security code, year and period fill the three placeholders, and the result
                // opens in the system browser rather than the embedded one.
                string requestUrl = String.Format(url, FinanceDatas.Security.Code, year, yearStr);
                ShowWebDialog(requestUrl, WebBrowser.SystemBrowser);
            }       
        }
        /// <summary>
        /// This runs as async void, so failures from the fetch, the regular expressions or a
        /// too-short ReportDate are caught below and logged instead of being thrown.
        /// </summary>
        private async void ExecuteViewDownloadCommand()
        {
            try
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Page }, new string[] { "盘口", "财务", "财务报表", "财报下载" });

                if (!string.IsNullOrEmpty(FinanceDatas.ReportDate))
                {
                    string year = FinanceDatas.ReportDate.Substring(0, 4) + "年";
                    string month = "";
                    // Unlike ViewChart, any marker other than 一, 中 or 三 maps to "年". For "2023"
                    // with "中" the content is "2023年半年"; for any other marker it is "2023年年".
                    switch (FinanceDatas.ReportDate.Substring(5, 1))
                    {
                        case "一":
                            month = "第一";
                            break;
                        case "中":
                            month = "半年";
                            break;
                        case "三":
                            month = "第三";
                            break;
                        default:
                            month = "年";
                            break;
                    }
                    string content = year + month;
                    var url = "http://basic.10jqka.com.cn/" + FinanceDatas.Security.Code + "/finance.html";
                    string pdfUrl = "";
                    int flag = 0;

                    // The page is read as GBK text. A null result is logged and nothing opens.
                    var html = await Globals.HttpGetGbkStringAsync(url);
                    if (html == null)
                    {
                        Logger.Error("未获取到财报", true);
                        return;
                    }
                    // The lazy pattern matches from a PDF base address up to the first later
                    // occurrence of content, so the matched span ends at the period text.
                    var sp = new System.Text.RegularExpressions.Regex(@"(http:\/\/notice.10jqka.com.cn\/api\/pdf\/).*?" + content);
                    var reg = new System.Text.RegularExpressions.Regex(@"(http:\/\/notice.10jqka.com.cn\/api\/pdf\/).*?(PDF|pdf)");
                    Match spItem = sp.Match(html);

                    if (string.IsNullOrEmpty(content))
                    {
                        flag = 1;
                    }
                    // 暂无同年同期财报
                    if (spItem == null || string.IsNullOrEmpty(spItem.Value))
                    {
                        flag = 1;
                    }
                    // 获取财报
                    else
                    {
                        // Inside that span the last PDF link is used, which is the link closest
                        // before the period text.
                        MatchCollection matches = reg.Matches(spItem.Value);
                        Match pdf = matches.LastOrDefault();
                        if (pdf == null || string.IsNullOrEmpty(pdf.Value))
                        {
                            flag = 1;
                        }
                        pdfUrl = pdf?.Value ?? "";
                    }
                    // 无同年同期 取上一期财报
                    if (flag == 1)
                    {
                        MatchCollection collection = reg.Matches(html);
                        List<Tuple<string, string>> tupleList = new List<Tuple<string, string>>();
                        foreach (Match item in collection)
                        {
                            // This takes the path segment just before the file name. For
                            // "p/2023/f.pdf", the last slash is at index 6, so end is 5. The slash
                            // before it is at index 1, so start is 2, and subtime is "2023".
                            var end = item.Value.LastIndexOf("/") - 1;
                            var start = item.Value.Substring(0, end).LastIndexOf("/") + 1;
                            var subtime = item.Value.Substring(start, end - start + 1);
                            tupleList.Add(new Tuple<string, string>(subtime, item.Value));
                        }
                        // When there are no links, flag is set back to 0 while pdfUrl stays empty,
                        // and that case reaches the error log below.
                        if (tupleList.Count == 0)
                        {
                            flag = 0;
                        }
                        else
                        {
                            // Candidates are sorted in descending order by that segment, compared
                            // as strings, and the first one is used.
                            var ordered = tupleList.OrderByDescending(it => it.Item1);
                            pdfUrl = ordered.FirstOrDefault().Item2;

                            flag = string.IsNullOrEmpty(pdfUrl) ? 1 : 0;
                        }
                    }
                    // A PDF opens, in the embedded browser, only when flag is 0 and pdfUrl is
                    // non-empty. Every other outcome logs the same error.
                    if (flag == 0)
                    {
                        if(string.IsNullOrEmpty(pdfUrl))
                        {
                            Logger.Error("未获取到财报", true);
                        }
                        else
                        {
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
               Logger.Error("未获取到财报：" + ex.Message, true);
            }
        }

        /// <summary>
        /// The explanation window appears only when the response is non-empty, parses as JSON and
        /// has status_code "0". A parse exception or any other status logs the raw response
        /// instead.
        /// </summary>
        private async Task ViewStandardInfo(AvaloniaPropertyChangedEventArgs args)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Page }, new string[] { "盘口", "财务", "主要指标", "指标说明" });
            bool isSuccess = false;
            StringBuilder result = new StringBuilder();
            string jsonStr = await FinanceHelper.RequestFinanceNewestStandardInfo(FinanceDatas.Security.Code.ToString());
            if (!string.IsNullOrEmpty(jsonStr))
            {
                try
                {
                    var JObj = JObject.Parse(jsonStr);
                    if (JObj["status_code"].ToString().Equals("0"))
                    {
                        string tmpReplaceStr = "<br><p style=\"padding-bottom:0.16rem;font-size:0.34rem;font-weight:600\">";
                        foreach (JToken item in JObj["data"])
                        {
                            var name = item["index_name"].ToString();
                            // These six indicators are skipped, so they never appear in the
                            // explanation text.
                            if (name.Equals("营业总收入") || name.Equals("总营收同比") || name.Equals("归母净利润") || name.Equals("归母净利同比") || name.Equals("扣非净利润") || name.Equals("扣非净利同比"))
                            {
                                continue;
                            }

                            result.Append(name + "\n");
                            // Each HTML explanation becomes plain text: opening paragraph tags are
                            // removed and closing tags become line breaks.
                            result.Append(item["index_explain"].ToString().Replace("<p>", "").Replace("</p>", "\n")).Replace(tmpReplaceStr, "");
                            result.Append("\n");
                        }
                        isSuccess = true;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("StandardInfoCommand" + e.Message, true);
                }
            }

            if (isSuccess)
            {
                // The collected text is shown in a wrapping TextBlock inside a 750 by 650 window
                // titled 主要指标说明.
                PrivotecInfoWindow window = new PrivotecInfoWindow() { Title = "主要指标说明", Height = 650, Width = 750 };
                window.WindowContent = new TextBlock { Text = result.ToString(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(5) };
                window.Show();
            }
            else
            {
                Logger.Error("获取主要指标解释失败" + jsonStr,true);
            }
        }

        /// <summary>
        /// Every URL in this panel opens through BrowserCommand.OpenUrl. When no target is given,
        /// it opens in the embedded browser.
        /// </summary>
        private void ShowWebDialog(string url, WebBrowser targetBrowser = WebBrowser.CefBrowser)
        {
            BrowserCommand.OpenUrl(url, targetBrowser);
        }

        /// <summary>
        /// Passing false skips loading the markup, which leaves the panel with none of its bound
        /// content.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
