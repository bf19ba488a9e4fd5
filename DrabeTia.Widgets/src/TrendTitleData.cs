/*
 * Holds one title entry's name, visibility, value text and brush, and raises PropertyChanged with
 * the property's name on every set so that bound views refresh.
 */
using Avalonia;
using Avalonia.Media;
using System.ComponentModel;

namespace DrabeTia.Widgets
{
    internal class TrendTitleData : INotifyPropertyChanged
    {
        private string name;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Raises the event even when the new value equals the old one, because no equality
                // check is made.
                this.name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        /// <summary>
        /// Starts true, so a new entry is shown until it is hidden.
        /// </summary>
        private bool isVisible = true;

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }

        private string value;

        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                // The field has the same name as the setter's implicit parameter, so "this." is
                // needed to assign the field.
                this.value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        private IBrush foreColor;

        public IBrush ForeColor
        {
            get
            {
                return foreColor;
            }
            set
            {
                this.foreColor = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ForeColor)));
            }
        }

        /// <summary>
        /// Null until a listener subscribes, so the setters use ?. and raise nothing when there are
        /// no listeners.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
