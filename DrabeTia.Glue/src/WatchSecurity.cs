/*
 * Models one watchlist row for binding: each setter stores a value and raises PropertyChanged with
 * the property's name so that bound views refresh. Prices are carried as Price pairs of a value
 * and its number of decimal digits. The price and percentage setters notify only when a value
 * really changes. The text, brush and row-height setters notify on every assignment.
 */
using Avalonia.Media;
using Privotec.Core;
using System.ComponentModel;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 价格结构体
    /// </summary>
    public struct Price
    {
        //带参构造
        public Price(double priceValue, uint decimalDigit)
        {
            // decimalDigit is unsigned, so a negative digit count cannot be passed in; it is
            // stored as int.
            PriceValue = priceValue;
            DecimalDigit = (int)decimalDigit;
        }
        /// <summary>
        /// 价格
        /// </summary>
        public double PriceValue { get; set; }
        /// <summary>
        /// 小数点
        /// </summary>
        public int DecimalDigit { get; set; }
    }
    /// <summary>
    /// 自选股
    /// </summary>
    public class WatchSecurity : SecurityBase, INotifyPropertyChanged
    {
        #region 字段
        /// <summary>
        /// 股票名称
        /// </summary>
        private string _name;
        /// <summary>
        /// 现价
        /// </summary>
        private Price _latest;
        /// <summary>
        /// 涨幅
        /// </summary>
        private double _risePercentage;
        /// <summary>
        /// 涨跌
        /// </summary>
        private Price _rise;
        /// <summary>
        /// 交易所展示名
        /// </summary>
        private string _marketDisplay;
        /// <summary>
        /// Glue 针对价格类型的金融数据重写了Foreground属性 去驱动贴近Qt的客户端显示效果
        /// </summary>
        private IBrush _foreground;
        /// <summary>
        /// 行高
        /// </summary>
        private double _rowHeight = 57.0;
        /// <summary>
        /// 涨跌停，熔断符号
        /// </summary>
        private string _stopBrand;
        #endregion

        #region 属性

        /// <summary>
        /// 股票名称
        /// </summary>
        public string Name
        {
            get => _name;

            set
            {
                _name = value;
                // The event name is a literal string, so renaming the property means changing this
                // text too, or bound views stop updating.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }

        /// <summary>
        /// 现价
        /// </summary>
        public Price Latest
        {
            get => _latest;

            set
            {
                // Both parts are compared because the same value shown with a different number of
                // digits must redraw. The comparison is exact, so 10.0 followed by 10.000000001
                // notifies, and a NaN price compares unequal to itself and notifies on every set.
                if (value.PriceValue != _latest.PriceValue ||
                    value.DecimalDigit != _latest.DecimalDigit)
                {
                    _latest = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Latest"));
                }
            }
        }
        /// <summary>
        /// 涨幅
        /// </summary>
        public double RisePercentage
        {
            get => _risePercentage;

            set
            {
                // The comparison is exact, so setting 1.25 twice raises the event only once.
                if (_risePercentage != value)
                {
                    _risePercentage = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RisePercentage"));
                }
            }
        }
        /// <summary>
        /// 涨跌
        /// </summary>
        public Price Rise
        {
            get => _rise;

            set
            {
                // This follows the same rule as Latest: a change in either the amount or its digit
                // count raises Rise.
                if (_rise.PriceValue != value.PriceValue ||
                    _rise.DecimalDigit != value.DecimalDigit)
                {
                    _rise = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Rise"));
                }
            }
        }
        /// <summary>
        /// 交易所展示名
        /// </summary>
        public string MarketDisplay
        {
            get => _marketDisplay;

            set
            {
                _marketDisplay = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MarketDisplay"));
            }
        }
        /// <summary>
        /// Glue 针对价格类型的金融数据重写了Foreground属性 去驱动贴近Qt的客户端显示效果
        /// </summary>
        public IBrush Foreground
        {
            get => _foreground;

            set
            {
                // Unlike the price setters there is no equality check, so assigning the same brush
                // again still notifies.
                _foreground = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Foreground"));
            }
        }

        /// <summary>
        /// 行高
        /// </summary>
        public double RowHeight
        {
            // Rows start 57.0 high from the field initializer, and every assignment notifies, even
            // one that repeats the current height.
            get => _rowHeight;

            set
            {
                _rowHeight = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RowHeight"));
            }
        }
        /// <summary>
        /// 涨跌停，熔断符号
        /// </summary>
        public string StopBrand
        {
            get => _stopBrand;

            set
            {
                _stopBrand = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StopBrand"));
            }
        }
        #endregion

        #region event
        /// <summary>
        /// 属性值变化通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
