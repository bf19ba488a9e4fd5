/*
 * Supplies property-change notification to the row and slice models: setters call
 * RaiseAndSetIfChanged, which stores the value and raises PropertyChanged only when it differs.
 */
using Avalonia.Media;
using DrabeTia.UI.Avalonia.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DrabeTia.Widgets
{
	public class NotifyPropertyBase : INotifyPropertyChanged
	{
		protected PrivotecControl Control;

		private PropertyChangedEventHandler _propertyChanged;

		List<string> events = new List<string>();

		/// <summary>
		/// Subscriptions go to the private delegate, and each add or remove also appends a note to
		/// events.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; events.Add("added"); } remove { _propertyChanged -= value; events.Add("removed"); } }

		public void Dispose()
		{
			Control = null;
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
		}

		protected bool RaiseAndSetIfChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			// Compares with the default equality comparer for T; equal values raise nothing and
			// return false.
			if (!EqualityComparer<T>.Default.Equals(field, value)) {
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
			_propertyChanged?.Invoke(this, e);
		}
	}
}
