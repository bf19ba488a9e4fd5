/*
 * Provides a minimal INotifyPropertyChanged base. RaiseAndSetIfChanged compares the old and new
 * values with the type's default equality comparer, and assigns and notifies only when they
 * differ.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace DrabeTia.UI.Avalonia
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This empty hook runs before PropertyChanged fires, so a subclass can react to every
        /// change by overriding it.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        { }

        /// <summary>
        /// CallerMemberName supplies the setter's property name. For example, setting 5 over 5
        /// returns false and raises nothing, while setting 6 over 5 stores 6, notifies and returns
        /// true.
        /// </summary>
        protected bool RaiseAndSetIfChanged<T>(ref T field, T value,
            [CallerMemberName] string propertyName = null)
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
            var e = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanged(e);
            PropertyChanged?.Invoke(this, e);
        }
    }
}
