/*
 * Implements property-change notification for the view models. The event's add and remove
 * accessors keep a running record in a list of strings. RaiseAndSetIfChanged writes a field and
 * notifies only when the new value differs. RaisePropertyChanged calls an overridable hook before
 * invoking subscribers.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DrabeTia.Page.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public string TestBinding = "Binding Success";

        /// <summary>
        /// Gains "added" or "removed" on every subscribe and unsubscribe. Nothing ever removes
        /// entries.
        /// </summary>
        List<string> events = new List<string>();

        private PropertyChangedEventHandler _propertyChanged;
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

        /// <summary>
        /// Called to notify that the value of a property has changed.
        /// </summary>
        /// <param name="e">Additional information to include in the property changed event.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
        }
        
        /// <summary>
        /// This is an instance method, so this.RaiseAndSetIfChanged calls in derived view models
        /// resolve here. Returns true only when the default equality comparer sees a change. The
        /// name is filled in automatically from a setter; callers elsewhere must pass it.
        /// </summary>
        protected bool RaiseAndSetIfChanged<T>(
            ref T field,
            T value,
            [CallerMemberName] string? propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                RaisePropertyChanged(propertyName);
                return true;
            }
            else
            {
                return false;
            }
        }
        
        protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            var args = new PropertyChangedEventArgs(propertyName);
            // The hook runs before subscribers are invoked, so an override sees every notification
            // first.
            OnPropertyChanged(args);
            _propertyChanged?.Invoke(this, args);
        }
    }
}
