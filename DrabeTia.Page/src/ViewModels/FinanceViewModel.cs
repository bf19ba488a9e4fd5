/*
 * Drives a security's finance panel. When the bound security changes, three independent async
 * loads run: one fills the core-interpretation list, one fills the profit, balance-sheet and
 * cash-flow lists and the report title, and one fills the main-indicator list. Data comes from
 * FetchHelper, from DataCenter JSON replies parsed with Newtonsoft, and from a daily candle whose
 * last date names the latest report. RefreshFinanceCommand sets the shared _security field, which
 * the chart, download and indicator-info commands read later. A ten-second DispatcherTimer keeps
 * the first two indicator rows current, and RefreshData can pause or resume it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using DrabeTia.UI.Avalonia.CommonControls;
using DrabeTia.UI.Avalonia.Controls;

using Newtonsoft.Json.Linq;

using ReactiveUI;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace DrabeTia.Page.ViewModels
{
    public class FinanceViewModel : ViewModelBase
    {
        /// <summary>
        /// Maps the month-day tail of a report date to the period word used in FinanceTitle; for
        /// example "0630" yields the half-year word, so "20230630" becomes "2023年中报". A date with
        /// any other tail has no entry here.
        /// </summary>
        readonly Dictionary<string, string> dicReason = new Dictionary<string, string>
        {
            { "0331", "一季" },
            { "0630", "中" },
            { "0930", "三季" },
            { "1231", "年" },
        };

        /// <summary>
        /// Set on every refresh. A null new value stores null and skips loading, so the commands
        /// that read this field depend on an earlier refresh having supplied a security.
        /// </summary>
        private Security? _security;

        /// <summary>
        /// Ticks every 10 seconds. Its handler is attached by UpdateNewStandard, and it is started
        /// or stopped there and by RefreshData.
        /// </summary>
        private readonly DispatcherTimer standardTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 10, 0) };

        /// <summary>
        /// Holds the handler currently attached to standardTimer, so the next UpdateNewStandard can
        /// detach it before attaching a new one instead of stacking handlers.
        /// </summary>
        private EventHandler? timerHandler;

        private ObservableCollection<CoreInterpretationData> _coreInterpretations = new();

        private ObservableCollection<SecurityWatchData> _profitList;

        private ObservableCollection<SecurityWatchData> _debtList;

        private ObservableCollection<SecurityWatchData> _cashList;

        /// <summary>
        /// Starts non-null because UpdateNewStandard calls Clear on it before anything has been
        /// assigned.
        /// </summary>
        private ObservableCollection<SecurityWatchData> _satndardList = new();

        /// <summary>
        /// A report label such as "2023年一季报". The chart and download commands read its first four
        /// characters as the year and the character at index 5 as the period.
        /// </summary>
        private string _financeTitle;

        private string _standardTitle;

        private bool _isStandardVisible;

        private bool _isCoreVisible;

        public ObservableCollection<CoreInterpretationData> CoreInterpretations
        {
            get => _coreInterpretations;
            set => this.RaiseAndSetIfChanged(ref _coreInterpretations, value);
        }

        public ObservableCollection<SecurityWatchData>? ProfitList
        {
            get => _profitList;
            set => this.RaiseAndSetIfChanged(ref _profitList, value);
        }

        public ObservableCollection<SecurityWatchData>? DebtList
        {
            get => _debtList;
            set => this.RaiseAndSetIfChanged(ref _debtList, value);
        }

        public ObservableCollection<SecurityWatchData>? CashList
        {
            get => _cashList;
            set => this.RaiseAndSetIfChanged(ref _cashList, value);
        }

        public ObservableCollection<SecurityWatchData>? StandardList
        {
            get => _satndardList;
            set => this.RaiseAndSetIfChanged(ref _satndardList, value);
        }

        public string FinanceTitle
        {
            get => _financeTitle;
            set => this.RaiseAndSetIfChanged(ref _financeTitle, value);
        }

        public string StandardTitle
        {
            get => _standardTitle;
            set => this.RaiseAndSetIfChanged(ref _standardTitle, value);
        }

        public bool IsStandardVisible
        {
            get => _isStandardVisible;
            set => this.RaiseAndSetIfChanged(ref _isStandardVisible, value);
        }

        public bool IsCoreVisible
        {
            get => _isCoreVisible;
            set => this.RaiseAndSetIfChanged(ref _isCoreVisible, value);
        }

        public ICommand RefreshFinanceCommand => new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() =>
            ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args =>
            {
                // The cast requires NewValue to be a SecurityBase or null; any other type throws
                // here.
                _security = ((SecurityBase)args.NewValue)?.Security;
                if (_security == null)
                    return;

                // The three loads are async void and none is awaited, so they start in this order
                // but run concurrently and may finish in any order.
                UpdataCoreInterpretation(_security.Code.ToString());
                UpdateFinancialStatements(_security);
                UpdateNewStandard(_security.Code.ToString());
            })).Value;

        public ICommand ViewChartCommand => new Lazy<ReactiveCommand<Unit, Unit>>(() => ReactiveCommand.Create(() =>
        {
            // Sends a click action tagged with the menu path before opening the chart page.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Click }, new[] { "盘口", "财务", "财务报表", "财报图解" });
            if (!string.IsNullOrEmpty(FinanceTitle))
            {
                string url = "https://board.10jqka.com.cn/gateway/visual/searchResult#code={0}&type={1}-{2}&source=tssy&jump=search_page&ok=1";
                // For "2023年中报", year is "2023" and index 5 is "中", which the switch turns into
                // "half". An unrecognised character leaves reasonValue empty.
                string year = FinanceTitle.Substring(0, 4);
                string reason = FinanceTitle.Substring(5, 1);
                string reasonValue = "";

                switch (reason)
                {
                    case "一":
                        reasonValue = "first";
                        break;

                    case "中":
                        reasonValue = "half";
                        break;

                    case "三":
                        reasonValue = "third";
                        break;

                    case "年":
                        reasonValue = "year";
                        break;

                    default:
                        break;
                }

                // Fills the placeholders with the code, the year and the period, giving for
                // example type=2023-half.
                string newUrl = string.Format(url, _security.Code, year, reasonValue);
                ShowWebDialog(newUrl);
            }
        })).Value;

        public ICommand ViewDownloadCommand => new Lazy<ReactiveCommand<Unit, Unit>>(() =>
            ReactiveCommand.Create(ExecuteViewDownloadCommand)).Value;

        /// <summary>
        /// Finds the PDF of the current report on the security's finance page, which is fetched as
        /// GBK text. It first looks for a PDF link followed by the report label, and otherwise
        /// falls back to the newest-looking PDF link on the page. A found link opens through
        /// ShowWebDialog; otherwise an error is logged.
        /// </summary>
        private async void ExecuteViewDownloadCommand()
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Click }, new[] { "盘口", "财务", "财务报表", "财报下载" });

            if (!string.IsNullOrEmpty(FinanceTitle))
            {
                // content is the label searched for in the page: "2023年中报" gives "2023年半年", and a
                // year report gives "2023年年" through the default branch.
                string year = FinanceTitle.Substring(0, 4) + "年";
                string reason = "";
                switch (FinanceTitle.Substring(5, 1))
                {
                    case "一":
                        reason = "第一";
                        break;

                    case "中":
                        reason = "半年";
                        break;

                    case "三":
                        reason = "第三";
                        break;

                    default:
                        reason = "年";
                        break;
                }
                var content = year + reason;
                string url = string.Format("http://basic.10jqka.com.cn/{0}/finance.html", _security.Code);
                string pdfUrl = "";
                // Stays 0 when the labelled search finds a link; 1 sends control to the fallback
                // search.
                int pdfNotFound = 0;
                string result = await Globals.HttpGetGbkStringAsync(url);
                // The first pattern matches lazily from a PDF API prefix up to the first
                // occurrence of content, so one match can span several links when the label comes
                // after them.
                Regex firstReg = new Regex("(http://notice.10jqka.com.cn/api/pdf/).*?" + content);
                Regex secondReg = new Regex("(http://notice.10jqka.com.cn/api/pdf/).*?(PDF|pdf)");
                var firstMatch = firstReg.Match(result);
                if (string.IsNullOrEmpty(content))
                {
                    pdfNotFound = 1;
                }
                if (firstMatch is not null && !string.IsNullOrEmpty(firstMatch.Value))
                {
                    // Taking the last PDF link inside that span picks the link nearest the label
                    // rather than the one the span began with.
                    var secondMath = secondReg.Matches(firstMatch.Value).LastOrDefault();
                    if (secondMath is not null && !string.IsNullOrEmpty(secondMath.Value))
                    {
                        pdfUrl = secondMath.Value;
                    }
                    else
                    {
                        pdfNotFound = 1;
                    }
                }
                else
                {
                    pdfNotFound = 1;
                }

                if (pdfNotFound == 1)
                {
                    // Fallback: every PDF link in the page is keyed by the path segment just
                    // before its file name, and the largest key compared as a string wins; for
                    // example ".../pdf/20240105/a.pdf" is keyed "20240105". No matches leave
                    // pdfUrl null and the flag at 1.
                    var list = secondReg.Matches(result);
                    var newList = new List<Tuple<string, string>>();
                    foreach (Match match in list)
                    {
                        // lastIndex is the character before the last slash and firstIndex the
                        // character after the slash before it, so the Substring spans exactly that
                        // segment.
                        var lastIndex = match.Value.LastIndexOf(@"/") - 1;
                        var firstIndex = match.Value.Substring(0, lastIndex).LastIndexOf(@"/") + 1;
                        var newInfo = match.Value.Substring(firstIndex, lastIndex - firstIndex + 1);
                        newList.Add(new Tuple<string, string>(newInfo, match.Value));
                    }
                    var newList2 = newList.OrderByDescending(it => it.Item1);
                    pdfUrl = newList2.FirstOrDefault()?.Item2;
                    pdfNotFound = string.IsNullOrEmpty(pdfUrl) ? 1 : 0;
                }
                if (pdfNotFound == 0)
                {
                    ShowWebDialog(pdfUrl);
                }
                else
                {
                    Logger.Error("未获取到财报", true);
                }
            }
        }

        private async void UpdateFinancialStatements(Security security)
        {
            // Loads the profit list first, then the six balance-sheet and cash-flow fields, then a
            // daily candle whose last date names the report.
            ProfitList = await FetchHelper.FetchFinanceSecurityData(security);
            var datas = new List<QuoteField>
            {
                QuoteFields.ZCZJ,
                QuoteFields.FZHJ,
                QuoteFields.total_shareholders_equity,
                QuoteFields.JYJE,
                QuoteFields.TZXJLJE,
                QuoteFields.CZXJLJE,
            };
            var items = await FetchHelper.FetchWatchSecurityData(security, datas);

            // The positional split assumes six items in request order: ZCZJ, FZHJ and
            // total_shareholders_equity go to DebtList, and JYJE, TZXJLJE and CZXJLJE go to
            // CashList.
            DebtList = new ObservableCollection<SecurityWatchData>(items.Take(3));
            CashList = new ObservableCollection<SecurityWatchData>(items.TakeLast(3));

            var resp = await DataCenter.Current.RequestCandleV2(this._security, period: Periods.day, fields: new List<QuoteField>() {QuoteFields.JYJE});
            CandleReplyDataV2 replyDataV2 = new CandleReplyDataV2(resp, Periods.day);

            // Only the last bar's date_time is used, taken as the latest report date; an empty
            // reply leaves FinanceTitle unchanged.
            if (replyDataV2.data.Count > 0)
            {
                var data = replyDataV2.data.Last();
                var date = data?[QuoteFields.date_time].ValueAsString();
                // For example, "20231231" gives "2023" + "年" + "年" + "报" = "2023年年报". The text
                // must have an eight-character date form whose tail is a dicReason key.
                this.FinanceTitle = date!.Substring(0, 4) + "年" + dicReason[date!.Substring(4)] + "报";
            }
        }

        private async void UpdateNewStandard(string code)
        {
            // Clears the list at once, so the old security's indicators disappear while the
            // request is pending.
            StandardList.Clear();
            bool isSuccess = false;
            string result = await DataCenter.Current.RequestFinanceNewestStandard(code);
            ObservableCollection<SecurityWatchData> items = new();
            if (result is not null)
            {
                try
                {
                    var obj = JObject.Parse(result);
                    // isSuccess is set after this check, so a reply that parses with a non-zero
                    // status_code still counts as success and yields only the two valuation rows.
                    if (obj["status_code"].ToString().Equals("0"))
                    {
                        // The title is the report content text with "以下" removed.
                        StandardTitle = obj["data"]["report_data"]["content"].ToString()?.Replace("以下", "");
                        foreach (var item in obj["data"]["index_list"])
                        {
                            var name = item["index_name"].ToString();
                            var value = item["value"].ToString();
                            var tmp = new SecurityWatchData
                            {
                                FieldValue = value,
                                Security = _security,
                            };
                            // Names not listed reach continue, which moves to the next index_list
                            // entry and leaves that row out; the value text is kept as sent.
                            switch (name)
                            {
                                case "每股收益":
                                    tmp.FieldInfo = QuoteFields.MGSY; break;

                                case "每股净资产":
                                    tmp.FieldInfo = QuoteFields.JZCMG; break;

                                case "毛利率":
                                    tmp.FieldInfo = QuoteFields.MLL; break;

                                case "净利率":
                                    tmp.FieldInfo = QuoteFields.JLL; break;

                                case "净资产收益率":
                                    tmp.FieldInfo = QuoteFields.ROE; break;

                                case "资产负债率":
                                    tmp.FieldInfo = QuoteFields.ZCFZL; break;

                                case "净负债率":
                                    tmp.FieldInfo = QuoteFields.JFZL; break;

                                case "商誉净资产比":
                                    tmp.FieldInfo = QuoteFields.SYJZCB; break;

                                case "质押总股本比":
                                    tmp.FieldInfo = QuoteFields.ZYZGBB; break;

                                case "存贷款比例":
                                    tmp.FieldInfo = QuoteFields.CDKBL; break;

                                case "手续费及佣金":
                                    tmp.FieldInfo = QuoteFields.SXFJYJ; break;

                                case "利息净收入":
                                    tmp.FieldInfo = QuoteFields.LXJSR; break;

                                case "已赚保费":
                                    tmp.FieldInfo = QuoteFields.YZBF; break;

                                case "退保率":
                                    tmp.FieldInfo = QuoteFields.TBL; break;

                                case "研发费用率":
                                    tmp.FieldInfo = QuoteFields.YFFYL; break;

                                case "现金短债比":
                                    tmp.FieldInfo = QuoteFields.XJDZB; break;

                                case "剔除预收款后净资产负债率":
                                    tmp.FieldInfo = QuoteFields.TCYSKHZCFZL; break;

                                case "不良贷款率":
                                    tmp.FieldInfo = QuoteFields.BLDKL; break;

                                case "投资收益":
                                    tmp.FieldInfo = QuoteFields.TZSY; break;

                                case "融出资金":
                                    tmp.FieldInfo = QuoteFields.RCZJ; break;

                                case "偿付充足率":
                                    tmp.FieldInfo = QuoteFields.CFCZL; break;

                                case "销售费用率":
                                    tmp.FieldInfo = QuoteFields.XSFYL; break;

                                default:
                                    continue;
                            }
                            items.Add(tmp);
                        }
                    }
                    isSuccess = true;
                }
                catch (Exception ex)
                {
                    // Any parse or missing-key error lands here and leaves isSuccess false.
                    Logger.Error("解析主要指标数据失败：" + ex.Message, true);
                }
            }
            // On failure the list is emptied, which also makes a still-running timer stop at its
            // next tick.
            if (!isSuccess)
            {
                StandardList.Clear();
            }
            else
            {
                List<QuoteField> datas = new List<QuoteField>
                {
                    QuoteFields.price_earnings_ttm,
                    QuoteFields.price_to_book_ratio,
                };
                var items2 = await FetchHelper.FetchWatchSecurityData(_security, datas);
                // Inserting index 1 and then index 0 at the front puts price_earnings_ttm at slot
                // 0 and price_to_book_ratio at slot 1, assuming items2 follows request order;
                // these are the two slots the timer rewrites.
                items.Insert(0, items2[1]);
                items.Insert(0, items2[0]);
                StandardList = items;
                // Detaching the previous handler first leaves one handler from this method on the
                // timer; detaching a null handler on the first call does nothing.
                standardTimer.Tick -= timerHandler;
                timerHandler = new EventHandler(async (_, _) =>
                {
                    if (StandardList.Count == 0)
                    {
                        standardTimer.Stop();
                        return;
                    }
                    List<QuoteField> datas = new List<QuoteField>
                    {
                        QuoteFields.price_earnings_ttm,
                        QuoteFields.price_to_book_ratio,
                    };
                    // Each tick refetches only the two valuation fields for the current _security
                    // and replaces slots 0 and 1 in place, leaving the other indicator rows
                    // untouched.
                    var items = await FetchHelper.FetchWatchSecurityData(_security, datas);
                    StandardList[0] = items[0];
                    StandardList[1] = items[1];
                });
                standardTimer.Tick += timerHandler;
                standardTimer.Start();
            }
            // The panel is shown only after a successful parse.
            IsStandardVisible = isSuccess;
        }

        public ICommand StandardInfoCommand => new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit>>(() =>
            ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(async (args) =>
            {
                // Sends the click action, then fetches indicator explanations for _security and
                // shows them as plain text in a 750 by 650 window.
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Click }, new[] { "盘口", "财务", "主要指标", "指标说明" });
                bool isSuccess = false;
                var result = new StringBuilder();
                string indicatorInfo = await DataCenter.Current.RequestFinanceNewestStandardInfo(_security.Code.ToString());
                if (!string.IsNullOrEmpty(indicatorInfo))
                {
                    try
                    {
                        var obj = JObject.Parse(indicatorInfo);
                        if (obj["status_code"].ToString().Equals("0"))
                        {
                            foreach (var item in obj["data"])
                            {
                                string name = item["index_name"].ToString();
                                // Skips the six revenue and profit indicators named here; every
                                // other entry adds its name, explanation and a blank line.
                                if (!name.Equals("营业总收入") && !name.Equals("总营收同比") && !name.Equals("归母净利润") && !name.Equals("归母净利同比") && !name.Equals("扣非净利润") && !name.Equals("扣非净利同比"))
                                {
                                    result.Append(name + "\n");
                                    // Paragraph tags become plain text: each <p> is removed and
                                    // each </p> becomes a line break.
                                    result.Append(item["index_explain"].ToString().Replace("<p>", "").Replace("</p>", "\n"));
                                    result.Append("\n");
                                }
                            }
                            // Unlike UpdateNewStandard, success here requires status_code "0"; an
                            // empty reply, a non-zero status or a parse error only logs.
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
                    PrivotecInfoWindow window = new PrivotecInfoWindow()
                    {
                        Title = "主要指标说明",
                        Height = 650,
                        Width = 750,
                        WindowContent = new TextBlock()
                        {
                            Text = result.ToString(),
                            TextWrapping = TextWrapping.Wrap,
                            Margin = new Thickness(5),
                        },
                    };
                    window.Show();
                }
                else
                {
                    Logger.Error("获取主要指标解释失败", true);
                }
            })).Value;

        public ICommand MouseEnterCommand => new Lazy<ReactiveCommand<string, Unit>>(() =>
            ReactiveCommand.Create<string>((arg) =>
            {
                // Sends a mouse-over action whose last path element is the string passed in by the
                // view.
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.MouseOn }, new[] { "盘口", "财务", arg });
            })).Value;

        /// <summary>
        /// Pauses or resumes the valuation refresh. Resuming runs the handler attached by the last
        /// successful UpdateNewStandard, which stops the timer again if the list is empty.
        /// </summary>
        public void RefreshData(bool isStart)
        {
            if (isStart)
                standardTimer.Start();
            else
                standardTimer.Stop();
        }

        /// <summary>
        /// Builds a fresh collection from the core-interpretation reply, whose success key is
        /// "code" rather than "status_code". On success the collection replaces
        /// CoreInterpretations; on failure the existing collection is cleared in place.
        /// IsCoreVisible follows the result.
        /// </summary>
        private async void UpdataCoreInterpretation(string code)
        {
            ObservableCollection<CoreInterpretationData> result = new();
            bool isSuccess = false;
            string financeInfo = await DataCenter.Current.RequestFinanceCoreInterpretation(code);
            if (financeInfo is not null)
            {
                try
                {
                    var obj = JObject.Parse(financeInfo);
                    if (obj["code"].ToString().Equals("0"))
                    {
                        foreach (var item in obj["data"])
                        {
                            // Each entry becomes its module, a flag that is true only when
                            // properties equals "财务亮点", and its value text.
                            result.Add(
                                new CoreInterpretationData(
                                item["module"].ToString(),
                                item["properties"].ToString().Equals("财务亮点"),
                                item["value"].ToString()));
                        }
                        isSuccess = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("解析核心解读数据失败：" + ex.Message, true);
                }
            }
            if (isSuccess)
            {
                CoreInterpretations = result;
            }
            else
            {
                CoreInterpretations.Clear();
            }
            IsCoreVisible = isSuccess;
        }

        private void ShowWebDialog(string url)
        {
            // Both report commands open their link through this call.
            BrowserCommand.OpenUrl(url);
        }
    }
}
