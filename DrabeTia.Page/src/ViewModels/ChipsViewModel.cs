/*
 * Keeps the chip distribution panel in step with the chart. Messenger callbacks bring in chart
 * data, period, selected candle, cursor and layout values, and the properties decide whether the
 * panel shows and which candle it describes. OnKLineDataChanged and CheckAndResetDateIndex choose
 * SelectTime, and fall back to the newest period whenever the chart's selection is unknown or the
 * cursor is hidden. A data push with no candles clears _isValidStock, and the position and
 * selection setters then ignore writes until a push with candles arrives. Display settings live in
 * one ChipsSetting object, which is written to disk on every settings-related change.
 */
using System;
using System.Linq;
using DynamicData;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using DrabeTia.Resources;
using DrabeTia.Util;
using ReactiveUI;

namespace DrabeTia.Page.ViewModels
{
    public class ChipsViewModel : ViewModelBase
    {
        private readonly ConfigManager<ChipsSetting> _chipsSetting = new ConfigManager<ChipsSetting>("ChipsConfig.json", DefaultConfigs.Chips);
        /// <summary>
        /// False after a data push with no candles. While it is false, the SelectTime,
        /// DrawAreaHeight, CursorY and CrossLineRightValue setters drop their values, and the
        /// Security setter drops only a repeat of the current security.
        /// </summary>
        private bool _isValidStock = true;
        /// <summary>
        /// Set by Period and Security changes so that the next data push selects the newest period
        /// instead of keeping the old cursor slot.
        /// </summary>
        private bool _needResetSelectTime;
        private TradingKLineData _displayKLineDatas;
        private Security _security;
        private DateTime _selectTime;
        private double _drawAreaHeight;
        private double _cursorY;
        private bool _isVisibleCursor;
        private bool _isVisible;
        private Period _period = Periods.trend;
        public double _crosslineRightValue;
        private bool _deepVisible = false;
        private ChipsType _chipsType;
        
        private ChipsSetting _setting;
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
                // IsVisible's setter repeats the period and security checks, so this hides the
                // panel for non-candle periods such as the default trend.
                IsVisible = Period?.IsKLinePeriod() == true;
                IsVisibleCursor = false;
                _needResetSelectTime = true;
            }
        }

        public Security Security
        {
            get => _security;
            set
            {
                if(!_isValidStock && Equals(value, _security))
                    return;
                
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
                if(!_isValidStock)
                    return;
                
                this.RaiseAndSetIfChanged(ref _selectTime, value);
            }
        }

        public double DrawAreaHeight
        {
            get => _drawAreaHeight;
            set
            {
                if(!_isValidStock)
                    return;
                
                this.RaiseAndSetIfChanged(ref _drawAreaHeight, value);
            }
        }

        public double CursorY
        {
            get => _cursorY;
            set
            {
                if(!_isValidStock)
                    return;
                
                this.RaiseAndSetIfChanged(ref _cursorY, value);
            }
        }

        public bool IsVisibleCursor
        {
            get => _isVisibleCursor;
            set
            {
                this.RaiseAndSetIfChanged(ref _isVisibleCursor, value);

                // Hiding the cursor snaps the selection to the newest candle, so the panel shows
                // the current chips.
                if (!_isVisibleCursor && IsVisible && DisplayKLineDatas?.Periods != null)
                    SelectTime = DisplayKLineDatas.Periods.Max();
            }

        }

        public bool IsVisible
        {
            get => _isVisible;
            // The stored value is DeepVisible only when the requested value is true, the period is
            // a candle period and the security supports chips. For example, with DeepVisible
            // false, assigning true still stores false.
            set => this.RaiseAndSetIfChanged(ref _isVisible, (value && Period?.IsKLinePeriod() == true && IsSupportChips(Security)) ? DeepVisible : false);
        }

        public double CrossLineRightValue
        {
            get => _crosslineRightValue;
            set
            {
                if(!_isValidStock)
                    return;
                
                this.RaiseAndSetIfChanged(ref _crosslineRightValue, value);
            }
        }

        internal bool DeepVisible
        {
            get => _deepVisible;
            set
            {
                // DeepVisible is the panel's own on/off switch. IsVisible then applies the period
                // and security checks on top of it.
                _deepVisible = value;
                IsVisible = value;
            }
        }

        public ChipsType ChipsType
        {
            get => _chipsType;
            set
            {
                // None is ignored, so it never overwrites the saved selection.
                if (value == ChipsType.None)
                    return;
                
                 this.RaiseAndSetIfChanged(ref _chipsType, value);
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
                // Every assignment is saved, including the one the constructor makes with freshly
                // loaded settings and any settings received from the messenger.
                _chipsSetting.Save(value);
            }
        }

        public (bool IsShowDetail, double ShowDetailY, double ContainerHeight) DistributionInfo
        {
            get => _distributionInfo;
            set
            {
                this.RaiseAndSetIfChanged(ref _distributionInfo, value);

                // The tuple is copied into Setting field by field, because Setting, not the tuple,
                // is what gets saved.
                Setting.IsShowDetail = value.IsShowDetail;
                Setting.ShowDetailY = value.ShowDetailY;
                Setting.ContainerHeight = value.ContainerHeight;
                _chipsSetting.Save(Setting);
            }
        }

        public ChipsViewModel()
        {
            RegisterMessenger();
            Setting = _chipsSetting.Load();
            // These fields are set directly rather than through ChipsType and DistributionInfo,
            // whose setters would write back into Setting and save it again.
            _chipsType = Setting.SelectChipsType;
            _distributionInfo = (Setting.IsShowDetail, Setting.ShowDetailY, Setting.ContainerHeight);
        }

        public bool IsSupportChips(Security security)
        {
            // Foreign-market securities and OTC funds get no chips panel.
            return security != null && !security.Market.IsOneOfForeign() && !security.IsOtcFund();
        }

        private void RegisterMessenger()
        {
            Messenger.Default.Register<TradingKLineData>(this, "KLineDataChangedToken", OnKLineDataChanged);
            Messenger.Default.Register<Period>(this, "PeriodChangedToken", arg => Period = arg);
            Messenger.Default.Register<DateTime>(this, "KLineSelectChanged", arg =>
            {
                CheckAndResetDateIndex(arg);
            });
            Messenger.Default.Register<double>(this, "DrawAreaHeightChangedToken", arg => DrawAreaHeight = arg);
            Messenger.Default.Register<double>(this, "CursorYChangedToken", arg => CursorY = arg);
            Messenger.Default.Register<ChipsSetting>(this, "ChipsSettingChangedToken", arg => Setting = arg);
            Messenger.Default.Register<bool>(this, "IsVisibleCursorChangedToken", arg =>
            {
                IsVisibleCursor = arg;
            });
            Messenger.Default.Register<double>(this,"CrossLineRightValueChangedToken", arg => CrossLineRightValue = arg);
        }

        private void CheckAndResetDateIndex(DateTime date)
        {
            // With no periods there is nothing to select, so SelectTime keeps its old value.
            if (DisplayKLineDatas?.Periods == null || DisplayKLineDatas.Periods.Length == 0)
                return;

            // Example with periods d1, d2, d3: d2 selects d2 and shows the cursor; d3 selects d3
            // and leaves the cursor as it was; MinValue or a date not in the list selects d3 and
            // hides the cursor.
            if (DisplayKLineDatas.Periods.Contains(date) && date != DateTime.MinValue)
            {
                SelectTime = date;
                if (SelectTime != DisplayKLineDatas.Periods.Max())
                    IsVisibleCursor = true;
            }
            else
            {
                SelectTime = DisplayKLineDatas.Periods.Max();
                IsVisibleCursor = false;
            }
        }

        private void OnKLineDataChanged(TradingKLineData arg)
        {
            // While the panel is hidden, incoming data is not even stored, so the first push after
            // it shows decides the selection.
            if(!IsVisible || arg == null)
                return;

            // Read before DisplayKLineDatas is replaced, so it is the cursor's position in the old
            // periods. It is null when there was no old data and -1 when SelectTime was not among
            // them.
            var oldIndex = DisplayKLineDatas?.Periods?.IndexOf(SelectTime);
            DisplayKLineDatas = arg;

            if (arg.KLineDatas == null || arg.KLineDatas.Count == 0)
            {
                // Later setters ignore input until a push with candles arrives. SelectTime keeps
                // its previous value.
                _isValidStock = false;
            }
            else
            {
                _isValidStock = true;
                if (_needResetSelectTime)
                {
                    _needResetSelectTime = false;
                    SelectTime = DisplayKLineDatas.Periods.Max();
                }
                else if (IsVisibleCursor && oldIndex is >= 0 && oldIndex < DisplayKLineDatas.Periods.Count())
                {
                    // With the cursor shown, the selection keeps its slot rather than its date. If
                    // it sat at index 5, it moves to the new data's Periods[5], as long as that
                    // index exists.
                    SelectTime = DisplayKLineDatas.Periods[oldIndex.Value];
                }

                // Checks the chosen time against the new periods and sets cursor visibility to
                // match.
                CheckAndResetDateIndex(SelectTime);
            }
        }
    }
}
