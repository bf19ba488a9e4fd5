/*
 * Holds one cell of a watch grid: a field's value, its display name, text format, decimal digits,
 * alignment and a colour key. FieldValue, ForegroundKey and DisplayName raise PropertyChanged on
 * every assignment. The remaining properties are plain and raise nothing when changed.
 */
using System.ComponentModel;
using Privotec.Core;

namespace DrabeTia.Glue
{
    public class SecurityWatchData: SecurityBase, INotifyPropertyChanged
    {
        private object _fieldValue;
        public object FieldValue
        {
            get=> _fieldValue;
            set
            {
                _fieldValue = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FieldValue)));
            }
        }

        private string _foregroundKey;
        public string ForegroundKey
        {
            get=> _foregroundKey;
            set
            {
                _foregroundKey = value;
                // Announces "Foreground", not "ForegroundKey", so listeners see this as a change
                // to Foreground, and a binding to ForegroundKey is not refreshed by this setter.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Foreground"));
            }
        }

        public string Tag
        {
            get; set;
        }

        /// <summary>
        /// Starts at -1 unless assigned.
        /// </summary>
        public int DecimalDigit { get; set; } = -1;
        public string TextFormat { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private string _displayName;
        public string DisplayName {
            get
            {
                // Null or empty counts as unset. If FieldInfo is a QuoteField, that field's
                // DisplayName is returned. Otherwise the stored value, possibly null or empty, is
                // returned.
                if(string.IsNullOrEmpty(_displayName))
                {
                    if (FieldInfo is QuoteField qf)
                        return qf.DisplayName;
                }
                return _displayName;
            }
            set
            {
                _displayName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }
        /// <summary>
        /// Assigning this raises nothing, so a DisplayName taken from it reaches bound views only
        /// when some other notification makes them read again.
        /// </summary>
        public Field FieldInfo { get; set; }
        public string TextAlignment { get; set; }
       
        
    }
}
