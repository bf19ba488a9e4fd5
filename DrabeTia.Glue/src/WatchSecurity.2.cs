/*
 * Holds one watchlist row for the screen to bind to: name, market text, latest price, change,
 * change percentage, brush, row height and StopBrand, raising PropertyChanged as each is set.
 * Name, MarketDisplay, Foreground, RowHeight and StopBrand notify on every assignment, even of an
 * equal value. Latest, Rise and RisePercentage store and notify only when the value actually
 * differs. With no subscribers nothing is raised.
 */
using System.ComponentModel;
using Privotec.Core;
using DrabeTia.Util;
using Brush = Avalonia.Media.Brush;

namespace DrabeTia.Glue
{
    public class WatchSecurity: SecurityBase, INotifyPropertyChanged
    {
        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        private Price _latest;
        public Price Latest
        {
            get=> _latest;
            set
            {
                // Only PriceValue and DecimalDigit are compared, so a new Price equal in both is
                // dropped entirely and neither stored nor announced. One that differs only in
                // DecimalDigit, say the same value shown with 3 digits instead of 2, is stored and
                // notified.
                if(value.PriceValue!= _latest.PriceValue || value.DecimalDigit != _latest.DecimalDigit)
                {
                    _latest = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Latest)));
                }
            }
        }

        private double _risePercentage;
        public double RisePercentage
        {
            get=> _risePercentage;
            set
            {
                // Exact double comparison: 1.5 then 1.5 raises once. Because NaN never equals
                // itself, each assignment of NaN raises again.
                if(_risePercentage != value)
                {
                    _risePercentage = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RisePercentage)));
                }                
            }
        }

        private Price _rise;
        public Price Rise
        {
            get => _rise;
            set
            {
                // Same rule as Latest: a change counts only when PriceValue or DecimalDigit
                // differs, and otherwise the old Price is kept.
                if(_rise.PriceValue != value.PriceValue || _rise.DecimalDigit != value.DecimalDigit)
                {
                    _rise = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Rise)));
                }
            }
        }

        private string _marketDisplay;
        public string MarketDisplay
        {
            get => _marketDisplay;
            set
            {
                _marketDisplay = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MarketDisplay)));
            }
        }

        private Brush _foreground;
        public Brush Foreground
        {
            get => _foreground;
            set
            {
                _foreground = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Foreground)));
            }
        }    
        
        /// <summary>
        /// A row starts at 57 until a caller assigns another height.
        /// </summary>
        double _rowHeight = 57;
        public double RowHeight {
            get=> _rowHeight;
            set
            {
                _rowHeight = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RowHeight)));
            }
        }

        private string _stopBrand;
        public string StopBrand {
            get=> _stopBrand; 
            set
            {
                _stopBrand = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StopBrand)));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

       
        public WatchSecurity() : base()
        {

        }

    }
}
