/*
 * Provides property-change notification for view models. A custom event accessor keeps subscribers
 * in a private delegate. RaisePropertyChanged builds one argument object, passes it first to the
 * overridable OnPropertyChanged hook and then to every subscriber.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DrabeTia.Mvvm.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
                events.Add("added");
            }

            remove
            {
                _propertyChanged -= value;
                events.Add("removed");
            }
        }

        private List<string> events = new List<string>();

        private PropertyChangedEventHandler _propertyChanged;

        public string TestBinding = "Binding Success";

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Uses the type's default equality comparer: for an int field already 5, setting 5 returns
        /// false and raises nothing. A new value is stored before notifying, so handlers read it.
        /// </summary>
        protected bool RaiseAndSetIfChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                RaisePropertyChanged(propertyName);
                return true;
            }
            return false;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            var eventArgs = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanged(eventArgs);
            _propertyChanged?.Invoke(this, eventArgs);
        }
    }
}
