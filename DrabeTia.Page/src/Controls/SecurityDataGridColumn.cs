/*
 * Holds one cell's value and brush, and each setter raises PropertyChanged only when the new value
 * differs from the stored one by Equals.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using System.ComponentModel;

namespace DrabeTia.Page.Controls
{
    public class SecurityDataGridColumn : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private object _fieldValue;

        private Brush _foreground;
        public Brush Foreground
        {
            get { return _foreground; }
            set
            {
                // Assigning an equal brush raises nothing, so repeated updates with unchanged data
                // cause no redraw; two nulls also count as equal.
                if (!Equals(value, _foreground))
                {
                    _foreground = value;
                    // The ?. operator skips raising when no handler is attached; nameof keeps the
                    // event's name matched to the bound property.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Foreground)));
                }
            }
        }

        public object FieldValue
        {
            get => _fieldValue;
            set
            {
                // Equals works on object here, so boxed numbers of different types, such as 1 and
                // 1.0, count as a change.
                if (!Equals(value, _fieldValue))
                {
                    _fieldValue = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FieldValue)));
                }
            }
        }

    }
}
