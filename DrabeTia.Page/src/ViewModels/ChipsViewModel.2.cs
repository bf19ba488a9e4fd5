/*
 * Keeps the state of the chips panel in step with a K-line chart, which sends it values through
 * messenger tokens. Registered handlers write period, heights, cursor values and settings into
 * properties, and `up` takes each new K-line data set and decides which time is selected. Settings
 * are loaded from a JSON config when the view model is built and saved again whenever the chips
 * type, the setting or the distribution info changes. After `up` receives data with no bars,
 * several setters ignore writes until data with bars arrives.
 */
using Avalonia;
using Avalonia.Media;
using DynamicData;
using System;
using System.Linq;
using System.Reactive.Subjects;
using DrabeTia.Util;
using DrabeTia.Glue;
using Privotec.Core;
using Privotec.Core.DataModel;
using SkiaSharp;
using ReactiveUI;
using Privotec.Sdk;
using DrabeTia.Page.Helpers;
using DrabeTia.Resources;

namespace DrabeTia.Page.ViewModels
{
    public class ChipsViewModel : ViewModelBase
    {
        /// <summary>
        /// Loads and saves ChipsConfig.json, with a built-in default; every setting-changing setter
        /// below writes through this one instance.
        /// </summary>
        private readonly ConfigManager<ChipsSetting> _chipsSetting = new ConfigManager<ChipsSetting>("ChipsConfig.json", DrabeTia.Resources.DefaultConfigs.Chips);
        /// <summary>
        /// Set by Period and Security changes and cleared by `up`, so the next data update selects
        /// the latest period.
        /// </summary>
        private bool _needResetSelectTime = false;
        private TradingKLineData _displayKLineDatas = null;
        /// <summary>
        /// Cleared when `up` gets data with no bars; while false, the Security, SelectTime,
        /// DrawAreaHeight, CursorY and CrossLineRightValue setters drop their values.
        /// </summary>
        private bool _isValidStock = true;
        private Security _security;
        private Period _period = Periods.trend;
        private DateTime _selectTime;
        private double _drawAreaHeight;
        private double _cursorY;
        private bool _isVisibleCursor;
        private bool _isVisible;
        public double _crosslineRightValue;
        bool _deepVisible;
        private ChipsType _chipsType;
        private ChipsSetting _setting;
        /// <summary>
        /// Mirrors the three detail fields held in Setting, so both must be kept in step.
        /// </summary>
        private (bool IsShowDetail, double ShowDetailY, double ContainerHeight) _distributionInfo;

        public TradingKLineData DisplayKLineDatas
        {
            get => _displayKLineDatas;
            set => this.RaiseAndSetIfChanged(ref _displayKLineDatas, value);
        }
        public Period Period
        {
            get => _period;
            set
            {
                this.RaiseAndSetIfChanged(ref _period, value);
                // The IsVisible setter re-checks the period, security support and DeepVisible, so
                // passing true here still may give false.
                IsVisible = Period?.IsKLinePeriod() ?? false;
                IsVisibleCursor = false;
                // The reset is deferred until the next `up` call, when data for the new period
                // exists.
                _needResetSelectTime = true;
            }
        }
        public Security Security
        {
            get => _security;
            set
            {
                // While the data is invalid, a new security is dropped entirely, including the
                // cursor and reset side effects below.
                if (!_isValidStock) return;
                this.RaiseAndSetIfChanged(ref _security, value);
                IsVisibleCursor = false;
                _needResetSelectTime = true;
            }
        }
        public DateTime SelectTime
        {
            get => _selectTime;
            set
            {
                if (!_isValidStock) return;
                this.RaiseAndSetIfChanged(ref _selectTime, value);
            }
        }
        public double DrawAreaHeight
        {
            get => _drawAreaHeight;
            set
            {
                if (!_isValidStock) return;
                this.RaiseAndSetIfChanged(ref _drawAreaHeight, value);
            }
        }
        public double CursorY
        {
            get => _cursorY;
            set
            {
                if (!_isValidStock) return;
                this.RaiseAndSetIfChanged(ref _cursorY, value);
            }
        }
        public bool IsVisibleCursor
        {
            get => _isVisibleCursor;
            set
            {
                this.RaiseAndSetIfChanged(ref _isVisibleCursor, value);
                // Hiding the cursor while the panel is shown moves the selection back to the
                // newest period.
                if (!_isVisibleCursor && IsVisible && DisplayKLineDatas?.Periods != null)
                    SelectTime = DisplayKLineDatas.Periods.Max();
            }
        }
        public bool IsVisible
        {
            get => _isVisible;
            // The stored value is DeepVisible only when the value is true, the period is a K-line
            // period and the security is supported; for example true with a foreign-market
            // security stores false.
            set => this.RaiseAndSetIfChanged(ref _isVisible, value && Period?.IsKLinePeriod() == true && IsSupportChips(Security) ? DeepVisible : false);
        }
        public double CrossLineRightValue
        {
            get => _crosslineRightValue;
            set
            {
                if (!_isValidStock) return;
                this.RaiseAndSetIfChanged(ref _crosslineRightValue, value);
            }
        }
        internal bool DeepVisible
        {
            get => _deepVisible;
            set
            {
                // Stored without checks, then IsVisible is re-evaluated so the stored flag takes
                // effect at once.
                _deepVisible = value;
                IsVisible = value;
            }
        }
        public ChipsType ChipsType
        {
            get => _chipsType;
            set
            {
                // `none` is ignored, so the saved setting never holds it.
                if (value == ChipsType.none)
                    return;
                this.RaiseAndSetIfChanged(ref _chipsType, value);
                // Relies on Setting being loaded by the constructor.
                Setting.SelectChipsType = value;
                _chipsSetting.Save(Setting);
            }
        }
        public ChipsSetting Setting
        {
            get => _setting;
            set
            {
                this.RaiseAndSetIfChanged(ref _setting, value);
                // Each assignment is saved, including the load in the constructor, which writes
                // back the file just read.
                _chipsSetting.Save(value);
            }
        }
        public (bool IsShowDetail, double ShowDetailY, double ContainerHeight) DistributionInfo
        {
            get => _distributionInfo;
            set
            {
                this.RaiseAndSetIfChanged(ref _distributionInfo, value);
                Setting.IsShowDetail = value.IsShowDetail;
                Setting.ShowDetailY = value.ShowDetailY;
                Setting.ContainerHeight = value.ContainerHeight;
                _chipsSetting.Save(Setting);
            }
        }

        public ChipsViewModel()
        {
            RegisterMessenger();
            //加载配置
            Setting = _chipsSetting.Load();
            // Backing fields are written directly so the ChipsType and DistributionInfo setters do
            // not save the setting again.
            _chipsType = Setting.SelectChipsType;

            _distributionInfo.IsShowDetail = Setting.IsShowDetail;
            _distributionInfo.ContainerHeight = Setting.ContainerHeight;
            _distributionInfo.ShowDetailY = Setting.ShowDetailY;
        }

        public bool IsSupportChips(Security security)
        {
            // Unsupported cases are a null security, a foreign market and an OTC fund.
            if (security == null || security.Market.IsOneOfForeign()) return false;
            if (security.IsOtcFund()) return false;
            return true;
        }
        void RegisterMessenger()
        {
            Messenger.Default.Register<TradingKLineData>(this, "KLineDataChangedToken", up);

            Messenger.Default.Register<Period>(this, "PeriodChangedToken", arg =>
             {
                 Period = arg;
             });
            Messenger.Default.Register<DateTime>(this, "KLineSelectChanged", arg =>
             {
                 CheckAndResetDateIndex(arg);
             });
            Messenger.Default.Register<double>(this, "DrawAreaHeightChangedToken", arg =>
            {
                DrawAreaHeight = arg;
            });
            Messenger.Default.Register<double>(this, "CursorYChangedToken", arg =>
            {
                CursorY = arg;
            });
            Messenger.Default.Register<ChipsSetting>(this, "ChipsSettingChangedToken", arg =>
            {
                Setting = arg;
            });
            Messenger.Default.Register<bool>(this, "IsVisibleCursorChangedToken", arg =>
            {
                IsVisibleCursor = arg;
            });
            Messenger.Default.Register<double>(this, "CrossLineRightValueChangedToken", arg =>
            {
                CrossLineRightValue = arg;
            });
        }
        /// <summary>
        /// Selects `date` if it is one of the loaded periods, else the newest period with the
        /// cursor hidden. With periods d1,d2,d3: d2 selects d2 and shows the cursor, d3 selects d3
        /// and leaves the cursor as is, and a missing date selects d3.
        /// </summary>
        void CheckAndResetDateIndex(DateTime date)
        {
            if (DisplayKLineDatas == null || DisplayKLineDatas.Periods == null ||
                DisplayKLineDatas.Periods.Length == 0) return;

            if (DisplayKLineDatas.Periods.Contains(date) && date != DateTime.MinValue)
            {
                SelectTime = date;
                if (SelectTime != DisplayKLineDatas.Periods.Max())
                    IsVisibleCursor = true;
                return;
            }

            SelectTime = DisplayKLineDatas.Periods.Max();
            // Hiding the cursor runs the IsVisibleCursor setter, which may set SelectTime to the
            // newest period again.
            IsVisibleCursor = false;
        }
        void up(TradingKLineData arg)
        {
            // Data is ignored while the panel is hidden, so a shown panel only updates on the next
            // message.
            if (IsVisible && arg != null)
            {
                // The index is taken before the data is replaced, so the cursor keeps its bar
                // position: an old index of 5 selects Periods[5] of the new data.
                var preIndex = DisplayKLineDatas?.Periods?.IndexOf(SelectTime);
                DisplayKLineDatas = arg;
                if (arg.KLineDatas == null || arg.KLineDatas.Count == 0)
                {
                    // DisplayKLineDatas already holds the empty data at this point.
                    _isValidStock = false;
                    return;
                }
                _isValidStock = true;

                if (_needResetSelectTime)
                {
                    _needResetSelectTime = false;
                    SelectTime = DisplayKLineDatas.Periods.Max();
                }
                else
                {
                    if (IsVisibleCursor && preIndex.HasValue)
                    {
                        // An index outside the new periods leaves SelectTime as it is, and the
                        // check below then falls back to the newest period.
                        if (preIndex >= 0 && preIndex < DisplayKLineDatas.Periods.Count())
                        {
                            SelectTime = DisplayKLineDatas.Periods[preIndex.Value];
                        }
                    }
                }
                CheckAndResetDateIndex(SelectTime);
            }
        }
    }
}
