/*
 * Pairs a security and its list position with a swappable watch-data collection, notifying bound
 * views only when the collection itself is replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Privotec.Core;

namespace DrabeTia.Glue
{
    public class WatchListData : INotifyPropertyChanged
    {
        public int Index { get; set; } = 1;
        public Security Security { get; set; }

        private ObservableCollection<SecurityWatchData> _watchDataList;

        public ObservableCollection<SecurityWatchData> WatchDataList
        {
            get => _watchDataList;
            set
            {
                _watchDataList = value;
                // Raised on every assignment, even when the same instance or null is set.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WatchDataList"));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
