/*
 * Backs the finance panel for one security: FinanceDatas holds the current report data and drives
 * two visibility flags, and each command reads that data when it is invoked. Every command first
 * records the user action through SendAction with a path of labels, then either opens a URL or
 * shows a window. The chart and download commands both take the year from the first four
 * characters of ReportDate and the period from its sixth character, and both end in ShowWebDialog.
 * The indicator-explanation command fetches JSON from DataCenter and renders it as plain text in a
 * new window.
 */
namespace DrabeTia.UI.Avalonia.Controls
{
    using global::Avalonia;
    using Privotec.Core;
    using Privotec.Core.Protocols;
    using Privotec.Sdk.Help;
    using Privotec.Cbas;
    using DrabeTia.Glue;
    using ReactiveUI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Input;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using DrabeTia.UI.Avalonia.CommonControls;

    public class FinanceViewModel : NotifyPropertyBase
    {
        public FinanceData FinanceDatas
        {
            get => _financeDatas;
            set
            {
                this.RaiseAndSetIfChanged(ref _financeDatas, value);
                // The flags are recomputed after the value is stored, so a null value or an empty
                // list hides the matching section; assigning null sets both IsCoreVisible and
                // IsStandardVisible to false.
                IsCoreVisible = value?.CoreInterpretations != null && value?.CoreInterpretations.Count > 0;
                IsStandardVisible = value?.StandardList != null && value?.StandardList.Count > 0;
            }
        }
        private FinanceData _financeDatas;

        public bool IsStandardVisible
        {
            get => _isStandardVisible;
            set => this.RaiseAndSetIfChanged(ref _isStandardVisible, value);
        }
        private bool _isStandardVisible;

        public bool IsCoreVisible
        {
            get => _isCoreVisible;
            set => this.RaiseAndSetIfChanged(ref _isCoreVisible, value);
        }
        private bool _isCoreVisible;

        public ICommand ViewChartCommand => new Lazy<ReactiveCommand<Unit, Unit>>(() =>
        {
            return ReactiveCommand.Create(() =>
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.LeftClick }, "盘口", "财务", "财务报表", "财报图解");
                // A non-empty ReportDate must have at least six characters, because Substring(5,
                // 1) runs outside any try block; an empty date does nothing beyond the tracking
                // call.
                if (!string.IsNullOrEmpty(FinanceDatas.ReportDate))
                {
                    string url = "https://board.finance.example/gateway/visual/searchResult#code={0}&type={1}-{2}&source=tssy&jump=search_page&ok=1";
                    string year = FinanceDatas.ReportDate.Substring(0, 4);
                    string yueDu = FinanceDatas.ReportDate.Substring(5, 1);

                    var date = "";
                    // The sixth character selects the period: for 2023年中报 index 5 is 中, giving
                    // "half" and a {1}-{2} part of 2023-half; an unrecognised character leaves
                    // date empty, producing "2023-".
                    switch (yueDu)
                    {
                        case "一":
                            date = "first";
                            break;
                        case "中":
                            date = "half";
                            break;
                        case "三":
                            date = "third";
                            break;
                        case "年":
                            date = "year";
                            break;
                    }

                    string urlStr = string.Format(url, FinanceDatas.Security.Code, year, date);
                    ShowWebDialog(urlStr);
                }
            });
        }).Value;

        public ICommand ViewDownloadCommand => new Lazy<ReactiveCommand<Unit, Unit>>(()
            => ReactiveCommand.Create(ExecuteViewDownloadCommand)).Value;

        /// <summary>
        /// Because this is async void, the try block is the only place where failures from the HTTP
        /// fetch or the string handling are caught and logged; nothing reaches the command.
        /// </summary>
        private async void ExecuteViewDownloadCommand()
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.LeftClick }, "盘口", "财务", "财务报表", "财报下载");
            try
            {
                if (!string.IsNullOrEmpty(FinanceDatas.ReportDate))
                {
                    string yearString = FinanceDatas.ReportDate.Substring(0, 4) + "年";
                    string yueDu = FinanceDatas.ReportDate.Substring(5, 1);
                    string month = "";
                    // Unlike the chart command, any character other than 一, 中 or 三 falls to the
                    // default 年, so 2023年中报 builds content 2023年半年 and an annual report builds
                    // 2023年年.
                    switch (yueDu)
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
                    string content = yearString + month;
                    string abr = string.Format("http://basic.finance.example/{0}/finance.html", FinanceDatas.Security.Code);
                    string pdfUrl = "";

                    int flag = 0;
                    string req = await Globals.HttpGetGbkStringAsync(abr);

                    // The period text is appended to the pattern, so the first match runs lazily
                    // from a pdf-API link prefix to the first occurrence of that text.
                    Regex reg = new Regex(@"(http://notice.finance.example/api/pdf/).*?" + content);//定位财报搜索区
                    Regex reg2 = new Regex(@"(http://notice.finance.example/api/pdf/).*?(PDF|pdf)");//定位pdf财报链接
                    Match mat = reg.Match(req);

                    if (string.IsNullOrEmpty(content))
                    {
                        flag = 1;       //日期解析失败
                    }

                    if (mat == null || string.IsNullOrEmpty(mat.Value))
                    {
                        flag = 1;       //本年财报未找到
                    }
                    else
                    {
                        // Inside that span the last pdf link is taken, which is the one nearest
                        // the period text.
                        Match matTmp1 = reg2.Matches(mat.Value).LastOrDefault();

                        if (matTmp1 == null || string.IsNullOrEmpty(matTmp1.Value))
                        {
                            flag = 1;   //本年pdf财报未找到
                        }
                        else
                        {
                            pdfUrl = matTmp1.Value;
                        }
                    }

                    // This is the fallback when the period's report is not found: every pdf link
                    // on the page is collected, and the one with the greatest date segment wins.
                    if (flag == 1)
                    {
                        MatchCollection mats = reg2.Matches(req);
                        List<Tuple<string, string>> urlDates = new List<Tuple<string, string>>();
                        foreach (Match mat2 in mats)
                        {
                            // The date is the path segment between the last two slashes: for a
                            // link ending in /2023-08-25/abc.pdf, startDateIndex points at the
                            // final 5 and endDateIndex at the first 2, so dateStr is 2023-08-25.
                            int startDateIndex = mat2.Value.LastIndexOf("/") - 1;
                            int endDateIndex = mat2.Value.Substring(0, startDateIndex).LastIndexOf("/") + 1;
                            string dateStr = mat2.Value.Substring(endDateIndex, startDateIndex - endDateIndex + 1);
                            urlDates.Add(new Tuple<string, string>(dateStr, mat2.Value));
                        }
                        // Links are sorted by that segment as strings in descending order, so
                        // same-format dates put the latest first; with no links pdfUrl is null and
                        // flag stays 1.
                        var resultDates = urlDates.OrderByDescending(it => it.Item1);
                        pdfUrl = resultDates.FirstOrDefault()?.Item2;

                        flag = string.IsNullOrEmpty(pdfUrl) ? 1 : 0;
                    }
                    if (flag == 0)                   //成功
                    {
                        ShowWebDialog(pdfUrl);
                    }
                    else
                    {
                        Logger.Error("未获取到财报", true);
                    }
                }
            }
            catch (Exception err)
            {
                Logger.Error("未获取到财报：" + err.Message, true);
            }
        }

        /// <summary>
        /// This is the single exit for both URL-opening commands; the URL goes to
        /// BrowserCommand.OpenUrl unchanged.
        /// </summary>
        private void ShowWebDialog(string url)
        {
            BrowserCommand.OpenUrl(url);
        }


        public ICommand StandardInfoCommand => new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() =>
        {
            return ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(async args =>
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.LeftClick }, "盘口", "财务", "主要指标", "指标说明");
                bool isSuccess = false;
                StringBuilder result = new StringBuilder();
                var str = await DataCenter.Current.RequestFinanceNewestStandardInfo(FinanceDatas.Security.Code.ToString());
                if (!string.IsNullOrEmpty(str))
                {
                    try
                    {
                        var jb = JObject.Parse(str);
                        // Only status_code 0 counts as success; a missing key throws inside the
                        // try, is logged, and leaves isSuccess false, so the failure branch also
                        // logs the raw response.
                        if (jb["status_code"].ToString().Equals("0"))
                        {
                            string mergeStr = "<br><p style=\"padding-bottom:0.16rem;font-size:0.34rem;font-weight:600\">";
                            foreach (var item in jb["data"])
                            {
                                var indexName = item["index_name"].ToString();
                                // The six headline indicators are skipped, so only the
                                // explanations of the remaining indicators appear.
                                if (!indexName.Equals("营业总收入")
                                    && !indexName.Equals("总营收同比")
                                    && !indexName.Equals("归母净利润")
                                    && !indexName.Equals("归母净利同比")
                                    && !indexName.Equals("扣非净利润")
                                    && !indexName.Equals("扣非净利同比"))
                                {
                                    result.Append(indexName + "\n");
                                    // Paragraph tags become line breaks, and the trailing Replace
                                    // acts on the whole StringBuilder, stripping the styled
                                    // heading markup from everything appended so far.
                                    result.Append(item["index_explain"].ToString().Replace("<p>", "").Replace("</p>", "\n")).Replace(mergeStr, "");
                                    result.Append("\n");
                                }
                            }
                            isSuccess = true;
                        }
                    }
                    catch (Exception err)
                    {
                        Logger.Error("StandardInfoCommand" + err.Message, true);
                    }
                }
                if (isSuccess)
                {
                    // A new 750 by 650 window is created on each successful invocation, with the
                    // text wrapped in a TextBlock.
                    var win = new PrivotecInfoWindow() { Title = "主要指标说明", Height = 650, Width = 750 };
                    win.WindowContent = new global::Avalonia.Controls.TextBlock() { Text = result.ToString(), Margin = new Thickness(5), TextWrapping = global::Avalonia.Media.TextWrapping.Wrap };
                    win.Show();
                }
                else
                {
                    Logger.Error("获取主要指标解释失败" + str, true);
                }
            });
        }).Value;

        public ICommand MouseEnterCommand => new Lazy<ReactiveCommand<string, Unit>>(() =>
        {
            return ReactiveCommand.Create<string>(arg =>
            {
                // The bound string argument becomes the last label of the tracked path, so one
                // command serves every hover target.
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.MouseEnter }, "盘口", "财务", arg);
            });
        }).Value;
    }
}
