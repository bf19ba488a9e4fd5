/*
 * Gives view-model items a shared change-notification mechanism. Subclass setters call
 * RaiseAndSetIfChanged, which writes the backing field and, only on a real change, calls
 * RaisePropertyChanged. That method first runs the overridable OnPropertyChanged hook. It then
 * invokes the handlers attached through the custom PropertyChanged accessors, which keep them in a
 * private delegate field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DrabeTia.Widgets
{
    public class NotifyPropertyBase : INotifyPropertyChanged
    {
        private System.Collections.Generic.List<string> events = new();
        protected UI.Avalonia.Controls.PrivotecControl Control;
        event PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// The explicit accessors forward subscriptions to _propertyChanged because an event with
        /// custom accessors cannot be invoked directly, so RaisePropertyChanged raises through that
        /// field instead.
        /// </summary>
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

        public void Dispose()
        {
            // Only drops the Control reference; handlers attached to PropertyChanged stay
            // attached.
            Control = null;
        }

        /// <summary>
        /// Called before the <see cref='INotifyPropertyChanged.PropertyChanged'/> event is raised.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {

        }
        /// <summary>
        /// Checks if a property already matches a desired value.  Sets the property and
        /// notifies listeners only when necessary.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="field">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="propertyName">Name of the property used to notify listeners.  This
        /// value is optional and can be provided automatically when invoked from compilers that
        /// support CallerMemberName.</param>
        /// <returns>True if the value was changed, false if the existing value matched the
        /// desired value.</returns>
        protected bool RaiseAndSetIfChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The default comparer decides equality, so assigning 3.0 over 3.0 returns false and
            // notifies nobody.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                // The field is written before notifying so that handlers reading the property see
                // the new value.
                RaisePropertyChanged(propertyName);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify listeners.  This
        /// value is optional and can be provided automatically when invoked from compilers
        /// that support <see cref="CallerMemberNameAttribute"/>.</param>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            var e = new PropertyChangedEventArgs(propertyName);
            // The hook runs before any subscriber, so an override sees each change first.
            OnPropertyChanged(e);
            // The null-conditional call means raising with no subscribers does nothing.
            _propertyChanged?.Invoke(this, e);
        }
    }
}
