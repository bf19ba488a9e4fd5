/*
 * Keeps a security's codes, name and market, set once at creation, plus an added flag whose every
 * change is reported so a bound selector view can refresh.
 */
using System.ComponentModel;

namespace DrabeTia.Widgets
{
    internal class SelectorDisplaySecurity : INotifyPropertyChanged
    {
        private bool _isAdded = false;

        public string RealCode { get; init; }

        public string Code { get; init; }

        public string Name { get; init; }

        public string Market { get; init; }

        public string MarketStr { get; init; }

        public bool IsAdded
        {
            get => _isAdded;

            set
            {
                _isAdded = value;
                // Fires on every set, even an unchanged value.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsAdded)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

}
