/*
 * Defines two forms of a market-movement alert. WatchAssistItemData carries the raw values of one
 * alert and defines its identity as timestamp plus security, so the same alert arriving twice
 * compares equal. WatchAssistDisplayItemData holds the preformatted strings and brushes shown in
 * the list. It raises PropertyChanged from every setter so bound views update.
 */
using Avalonia.Media;
using Privotec.Core;
using DrabeTia.Util;
using System.ComponentModel;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 短线精灵数据
    /// </summary>
    public class WatchAssistItemData
    {
        /// <summary>
        /// 时间戳
        /// </summary>
        public long TimeStamp { get; set; }

        /// <summary>
        /// 量绝对值, 实际数据，由数据库获取
        /// </summary>
        public double Number { get; set; }

        /// <summary>
        /// 涨跌价格, 实际数据，由数据库获取
        /// </summary>
        public double Price { get; set; }

        /// <summary>
        /// 收益率, 实际数据，由数据库获取
        /// </summary>
        public double Gains { get; set; }

        /// <summary>
        /// 名称, 实际数据，由数据库获取
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 异动类型名称，如大笔买入，加速上涨
        /// </summary>
        public string UnusualName { get; set; }

        /// <summary>
        /// 合约代码全称，如SH600570.SH表示沪市600570
        /// </summary>
        public string FullCode { get; set; }

        /// <summary>
        /// 异动类型ID
        /// </summary>
        public int ID { get; set; }

        public Security Security { get; set; }

        /// <summary>
        /// Equality uses only TimeStamp and Security. Two alerts at the same timestamp for the same
        /// security are equal even if their UnusualName, Price or ID differ.
        /// </summary>
        public override bool Equals(object other)
        {
            WatchAssistItemData o = other as WatchAssistItemData;
            // Any object that is not a WatchAssistItemData, including null, is unequal.
            if (o is null) return false;

            return (this.TimeStamp == o.TimeStamp
                && Security.Equals(this.Security, o.Security));
        }

        public override int GetHashCode()
        {
            return TimeStamp.GetHashCode() ^ (Security is null ? 0 : Security.GetHashCode());
        }

        public static bool operator ==(WatchAssistItemData one, WatchAssistItemData two)
        {
            // Two null operands are equal and a single null operand is unequal, so Equals is reached only with two instances.
            if (one is null || two is null) return one is null && two is null;

            return one.Equals(two);
        }

        public static bool operator !=(WatchAssistItemData one, WatchAssistItemData two)
        {
            // Mirrors ==: exactly one null operand gives true.
            if (one is null || two is null) return !(one is null && two is null);

            return !one.Equals(two);
        }
    }

    /// <summary>
    /// 短线精灵数据，显示用
    /// </summary>
    public class WatchAssistDisplayItemData : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the display values. Each setter below assigns its value and then
        /// notifies under the property's own name.
        /// </summary>
        private string _timeStamp;
        private string _securityName;
        private string _unusualName;
        private string _volumeVol;
        private Brush _valueForeground;
        private Brush _securityNameForeground;

        public string TimeStamp
        {
            get { return _timeStamp; }
            set
            {
                _timeStamp = value;
                // Raised on every assignment, even when the value is unchanged, so setting the
                // same text again still notifies listeners.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TimeStamp)));
            }
        }

        public string SecurityName
        {
            get { return _securityName; }
            set
            {
                _securityName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SecurityName)));
            }
        }

        public string UnusualName
        {
            get { return _unusualName; }
            set
            {
                _unusualName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UnusualName)));
            }
        }

        public string VolumeVol
        {
            get { return _volumeVol; }
            set
            {
                _volumeVol = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(VolumeVol)));
            }
        }
        public Brush ValueForeground
        {
            get
            {
                return _valueForeground;
            }
            set
            {
                _valueForeground = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ValueForeground)));
            }
        }

        /// <summary>
        /// 名称颜色
        /// </summary>
        public Brush SecurityNameForeground
        {
            get
            {
                return _securityNameForeground;
            }
            set
            {
                _securityNameForeground = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SecurityNameForeground)));
            }
        }
        /// <summary>
        /// Null until a view subscribes. The setters use ?.Invoke, so values can be set before any
        /// view binds.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
