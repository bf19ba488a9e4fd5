/*
 * Holds the futures page's tab strip: a fixed list of tab keys, one lazily created view model per
 * tab, and the selected tab index. Setting the index, or calling the public string overload with a
 * tab key, runs the private switch. The switch looks up the key at that index and builds that
 * tab's view model the first time only. Exchange-style tabs get the shared column list before
 * their InitData call. A third-level key that belongs to the foreign tab selects that tab and then
 * forwards the key to it. The constructor builds the first tab up front.
 */
using DynamicData;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.ViewModels.PageViewModels;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// 展示期货页面的视图
    /// </summary>
    public class FuturesPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Tab keys in display order. A tab's position here is the value FuturesPageSelectedIndex
        /// takes for it, so reordering entries changes which view model each index builds. The
        /// switch matches on the key, not the position, so a key added here without a matching case
        /// builds nothing when selected.
        /// </summary>
        public List<string> FuturesSecondPageNameKeys { get; set; } = new List<string>() { 
                SecondPageNamekeys.FullFuturesPage,
                SecondPageNamekeys.ZhuLiPage,
                SecondPageNamekeys.HangYeFuturesPage,
                SecondPageNamekeys.ZhongJingFuturesPage,
                SecondPageNamekeys.ShangQiFuturesPage,
                SecondPageNamekeys.DaShangFuturesPage,
                SecondPageNamekeys.ZhengShangFuturesPage,
                SecondPageNamekeys.ShangNengFuturesPage,
                SecondPageNamekeys.GuangZhouFuturesPage,
                SecondPageNamekeys.NightFuturesPage,
                SecondPageNamekeys.ForeignFuturesPage,
                SecondPageNamekeys.ShangHaiGoldPage
            };

        /// <summary>
        /// -1 means no tab is selected. The constructor builds the first tab's view model directly
        /// without setting this field, so it stays -1 until a view or the string overload assigns
        /// it.
        /// </summary>
        private int _futuresPageSelectedIndex = -1;

        // 全景视图
        private FuturePanoramaPageViewModel _futurePanoramaPageViewModel = null;

        // 主力视图
        private ZhuLiFuturesPageViewModel _zhuLiFuturesPageViewModel = null;

        // 行业视图
        private HangYeFuturesPageViewModel _hangYeFuturesPageViewModel = null;

        // 中金视图
        private ZhongJingFuturesPageViewModel _zhongJingFuturesPageViewModel = null;

        // 上期视图
        private ShangQiFuturesPageViewModel _shangQiFuturesPageViewModel = null;

        // 大商视图
        private DaShangFuturesPageViewModel _daShangFuturesPageViewModel = null;

        // 郑商视图
        private ZhengShangFuturesPageViewModel _zhengShangFuturesPageViewModel = null;

        // 上能视图
        private ShangNengFuturesPageViewModel _shangNengFuturesPageViewModel = null;

        // 广期视图
        private GuangZhouFuturesPageViewModel _guangQiFuturesPageViewModel = null;

        // 夜盘视图
        private NightFuturesPageViewModel _nightFuturesPageViewModel = null;

        // 外盘视图
        private ForeignFuturesPageViewModel _foreignFuturesPageViewModel = null;

        // 上金视图
        public PageViewModels.ShangHaiGoldPageViewModel _shangHaiGoldPageViewModel = null;

        /// <summary>
        /// Column layout for every exchange-style tab: the same list is assigned to each of their
        /// DisplayQuoteFields, while the panorama and gold tabs never receive it. The first column
        /// is QuoteFields.zero at width 60. Code and name are left-aligned, and every numeric
        /// column is right-aligned at width 100. Only the price and total-amount columns set
        /// DisplayName; the rest leave it unset.
        /// </summary>
        public readonly List<DataField> _displayQuoteFieldsForFutures = new List<DataField>()
        {
            new DataField { Field = QuoteFields.zero, TextAlignment = "Left", Width = 60},
            new DataField { Field = QuoteFields.full_code, TextAlignment = "Left", Width = 100 },
            new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 100},
            new DataField { Field = QuoteFields.latest, TextAlignment = "Right", Width = 100, DisplayName = "现价"},
            new DataField { Field = QuoteFields.futures_rise_percentage, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.futures_rise_amount, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.bid_price_1, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.ask_price_1, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.bid_count_1, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.ask_count_1, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.latest_transaction_volume, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.transaction_volume, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.position, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.position_increase_daily, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.amplitude, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.high, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.low, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.open, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.prev_close, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.pre_settlement, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.settlement_price, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.out_volume, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.new_in_volume, TextAlignment = "Right", Width = 100},
            new DataField { Field = QuoteFields.transaction_amount, TextAlignment = "Right", Width = 100, DisplayName = "总金额"},
        };


        /// <summary>
        /// 选中的二级页面下标
        /// </summary>
        public int FuturesPageSelectedIndex
        {
            get => _futuresPageSelectedIndex;
            set
            {
                // RaiseAndSetIfChanged notifies the view only when the value differs, but the
                // switch below runs on every set, including a repeat of the same index.
                this.RaiseAndSetIfChanged(ref _futuresPageSelectedIndex, value);
                // No sub key is passed, so on the foreign tab SwithSubTab receives null. Tabs that
                // are already built are left as they are, so reselecting a tab does not reload it.
                SwitchSencondFuturesPage(value);
            }
        }




        /// <summary>
        /// 全景视图
        /// </summary>
        public FuturePanoramaPageViewModel FuturePanoramaPageViewModel
        {
            // Each tab's view model sits behind a notifying property so the bound tab content
            // appears when the switch first assigns it. All of them start null until their tab is
            // opened.
            get => _futurePanoramaPageViewModel;
            set => this.RaiseAndSetIfChanged(ref _futurePanoramaPageViewModel, value);
        }

        /// <summary>
        /// 主力视图
        /// </summary>
        public ZhuLiFuturesPageViewModel ZhuLiFuturesPageViewModel
        {
            get => _zhuLiFuturesPageViewModel;
            set => this.RaiseAndSetIfChanged(ref _zhuLiFuturesPageViewModel, value);
        }
        /// <summary>
        /// 行业视图
        /// </summary>
        public HangYeFuturesPageViewModel HangYeFuturesPageViewModel
        {
            get => _hangYeFuturesPageViewModel;
            set => this.RaiseAndSetIfChanged(ref _hangYeFuturesPageViewModel, value);
        }
        /// <summary>
        /// 中金视图
        /// </summary>
        public ZhongJingFuturesPageViewModel ZhongJingFuturesPageViewModel
        {
            get => _zhongJingFuturesPageViewModel;
            set => this.RaiseAndSetIfChanged(ref _zhongJingFuturesPageViewModel, value);
        }
        /// <summary>
        /// 上期视图
        /// </summary>
        public ShangQiFuturesPageViewModel ShangQiFuturesPageViewModel
        {
            get => _shangQiFuturesPageViewModel;
            set => this.RaiseAndSetIfChanged(ref _shangQiFuturesPageViewModel, value);
        }
        /// <summary>
        /// 大商视图
        /// </summary>
        public DaShangFuturesPageViewModel DaShangFuturesPageViewModel
        {
            get => _daShangFuturesPageViewModel;
            set => this.RaiseAndSetIfChanged(ref _daShangFuturesPageViewModel, value);
        }

        /// <summary>
        /// 郑商视图
        /// </summary>
        public ZhengShangFuturesPageViewModel ZhengShangFuturesPageViewModel
        {
            get => _zhengShangFuturesPageViewModel;
            set => this.RaiseAndSetIfChanged(ref _zhengShangFuturesPageViewModel, value);
        }

        /// <summary>
        /// 上能视图
        /// </summary>
        public ShangNengFuturesPageViewModel ShangNengFuturesPageViewModel
        {
            get => _shangNengFuturesPageViewModel;
            set => this.RaiseAndSetIfChanged(ref _shangNengFuturesPageViewModel, value);
        }

        /// <summary>
        /// 广期视图
        /// </summary>
        public GuangZhouFuturesPageViewModel GuangZhouFuturesPageViewModel
        {
            get => _guangQiFuturesPageViewModel;
            set => this.RaiseAndSetIfChanged(ref _guangQiFuturesPageViewModel, value);
        }

        /// <summary>
        /// 夜盘视图
        /// </summary>
        public NightFuturesPageViewModel NightFuturesPageViewModel
        {
            get => _nightFuturesPageViewModel;
            set => this.RaiseAndSetIfChanged(ref _nightFuturesPageViewModel, value);
        }

        /// <summary>
        /// 外盘视图
        /// </summary>
        public ForeignFuturesPageViewModel ForeignFuturesPageViewModel
        {
            get => _foreignFuturesPageViewModel;
            set => this.RaiseAndSetIfChanged(ref _foreignFuturesPageViewModel, value);
        }

        /// <summary>
        /// 上金视图
        /// </summary>
        public PageViewModels.ShangHaiGoldPageViewModel ShangHaiGoldPageViewModel
        {
            get => _shangHaiGoldPageViewModel;
            set => this.RaiseAndSetIfChanged(ref _shangHaiGoldPageViewModel, value);
        }





        public FuturesPageViewModel()
        {
            // Index 0 maps to the first key, so only the panorama view model is built here; every
            // other tab waits until it is selected.
            SwitchSencondFuturesPage(0);
        }

        /// <summary>
        /// 展示内容
        /// </summary>
        /// <param name="nIndex">对应keys的下标</param>
        /// <param name="strSubKey">次级key</param>
        private void SwitchSencondFuturesPage(int nIndex, string strSubKey = null)
        {
            // Ignores -1 and any index past the end of the key list, so a cleared selection builds
            // nothing.
            if (nIndex > -1 && nIndex < FuturesSecondPageNameKeys.Count)
            {
                // Matches on the key at that index rather than on the number, so each case stays
                // tied to its tab even if the list order changes. A key with no case falls through
                // without effect.
                switch (FuturesSecondPageNameKeys[nIndex])
                {
                    case var k when k == SecondPageNamekeys.FullFuturesPage:
                        {
                            // The null test makes creation happen once; later visits reuse the
                            // same instance and the data it already loaded.
                            if (FuturePanoramaPageViewModel == null)
                            {
                                FuturePanoramaPageViewModel = new FuturePanoramaPageViewModel();
                            }
                        }
                        break;

                    case var k when k == SecondPageNamekeys.ZhuLiPage:
                        {
                            if (ZhuLiFuturesPageViewModel == null)
                            {
                                // The columns are set in the object initializer so they are
                                // already in place when InitData runs. The property assignment,
                                // and with it the change notification, comes before InitData. The
                                // same pattern repeats for the sector, exchange, night-session and
                                // foreign tabs.
                                ZhuLiFuturesPageViewModel = new ZhuLiFuturesPageViewModel() { DisplayQuoteFields = _displayQuoteFieldsForFutures };
                                ZhuLiFuturesPageViewModel.InitData();
                            }
                        }
                        break;
                    case var k when k == SecondPageNamekeys.HangYeFuturesPage:
                        {
                            if (HangYeFuturesPageViewModel == null)
                            {
                                HangYeFuturesPageViewModel = new HangYeFuturesPageViewModel() { DisplayQuoteFields = _displayQuoteFieldsForFutures };
                                HangYeFuturesPageViewModel.InitData();
                            }
                        }
                        break;
                    case var k when k == SecondPageNamekeys.ZhongJingFuturesPage:
                        {
                            if (ZhongJingFuturesPageViewModel == null)
                            {
                                ZhongJingFuturesPageViewModel = new ZhongJingFuturesPageViewModel() { DisplayQuoteFields = _displayQuoteFieldsForFutures };
                                ZhongJingFuturesPageViewModel.InitData();
                            }
                        }
                        break;
                    case var k when k == SecondPageNamekeys.ShangQiFuturesPage:
                        {
                            if (ShangQiFuturesPageViewModel == null)
                            {
                                ShangQiFuturesPageViewModel = new ShangQiFuturesPageViewModel() { DisplayQuoteFields = _displayQuoteFieldsForFutures };
                                ShangQiFuturesPageViewModel.InitData();
                            }
                        }
                        break;
                    case var k when k == SecondPageNamekeys.DaShangFuturesPage:
                        {
                            if (DaShangFuturesPageViewModel == null)
                            {
                                DaShangFuturesPageViewModel = new DaShangFuturesPageViewModel() { DisplayQuoteFields = _displayQuoteFieldsForFutures };
                                DaShangFuturesPageViewModel.InitData();
                            }
                        }
                        break;
                    case var k when k == SecondPageNamekeys.ZhengShangFuturesPage:
                        {
                            if (ZhengShangFuturesPageViewModel == null)
                            {
                                ZhengShangFuturesPageViewModel = new ZhengShangFuturesPageViewModel() { DisplayQuoteFields = _displayQuoteFieldsForFutures };
                                ZhengShangFuturesPageViewModel.InitData();
                            }
                        }
                        break;
                    case var k when k == SecondPageNamekeys.ShangNengFuturesPage:
                        {
                            if (ShangNengFuturesPageViewModel == null)
                            {
                                ShangNengFuturesPageViewModel = new ShangNengFuturesPageViewModel() { DisplayQuoteFields = _displayQuoteFieldsForFutures };
                                ShangNengFuturesPageViewModel.InitData();
                            }
                        }
                        break;
                    case var k when k == SecondPageNamekeys.GuangZhouFuturesPage:
                        {
                            if (GuangZhouFuturesPageViewModel == null)
                            {
                                GuangZhouFuturesPageViewModel = new GuangZhouFuturesPageViewModel() { DisplayQuoteFields = _displayQuoteFieldsForFutures };
                                GuangZhouFuturesPageViewModel.InitData();
                            }
                        }
                        break;
                    case var k when k == SecondPageNamekeys.NightFuturesPage:
                        {
                            if (NightFuturesPageViewModel == null)
                            {
                                NightFuturesPageViewModel = new NightFuturesPageViewModel() { DisplayQuoteFields = _displayQuoteFieldsForFutures };
                                NightFuturesPageViewModel.InitData();
                            }
                        }
                        break;
                    case var k when k == SecondPageNamekeys.ForeignFuturesPage:
                        {
                            if (ForeignFuturesPageViewModel == null)
                            {
                                // The foreign tab is built the same way as the exchange tabs
                                // before its sub tab is chosen below.
                                ForeignFuturesPageViewModel = new ForeignFuturesPageViewModel() { DisplayQuoteFields = _displayQuoteFieldsForFutures };
                                ForeignFuturesPageViewModel.InitData();
                            }
                            // Runs on every visit, not only on creation, so a sub key sent by the
                            // string overload also reaches a foreign tab that is already built.
                            ForeignFuturesPageViewModel?.SwithSubTab(strSubKey);
                        }
                        break;
                    case var k when k == SecondPageNamekeys.ShangHaiGoldPage:
                        {
                            if (ShangHaiGoldPageViewModel == null)
                            {
                                // Like the panorama tab, the gold tab gets no column list and no
                                // InitData call here.
                                ShangHaiGoldPageViewModel = new PageViewModels.ShangHaiGoldPageViewModel();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 切换tab
        /// </summary>
        /// <param name="strKey"></param>
        public void SwitchSencondFuturesPage(string strKey)
        {
            // Looks the key up among the tab keys first; IndexOf returns -1 when it is not one of
            // them.
            int c = FuturesSecondPageNameKeys.IndexOf(strKey);
            // Only a real tab position goes through the index setter; anything else falls through
            // to the third-level lookup.
            if (c > -1 && c < FuturesSecondPageNameKeys.Count)
            {
                FuturesPageSelectedIndex = c;
            }
            else 
            {
                // A key that is not a tab may be one of the foreign tab's third-level keys; any
                // other key is ignored.
                if (ForeignFuturesPageViewModel.ThridPageKeys.Contains(strKey))
                {
                    // Finds the foreign tab's position by its key, so this keeps working wherever
                    // that entry sits in the list.
                    c = FuturesSecondPageNameKeys.IndexOf(SecondPageNamekeys.ForeignFuturesPage);
                    if (c > -1 && c < FuturesSecondPageNameKeys.Count)
                    {
                        // Setting the index runs the switch once with no sub key, which builds the
                        // foreign view model if needed. The explicit call after it runs the switch
                        // again with the key, so SwithSubTab gets the real sub tab last. For
                        // example, a foreign third-level key makes SwithSubTab see null first and
                        // then that key.
                        FuturesPageSelectedIndex = c;
                        SwitchSencondFuturesPage(c, strKey);
                    }
                }

            }
        }
    }
}
