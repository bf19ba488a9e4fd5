/*
 * Holds the models the fund panel binds to: InOutflow carries one order class's inflow and outflow
 * with derived net values, and PieItem carries one pie slice.
 */
using Avalonia.Media;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
	public class InOutflow : NotifyPropertyBase
	{
		// SimpleProperty

		private string _name;
		private double _inflow;
		private double _outflow;
		private string _netflowName;

		// ComputedProperty

		private double _barLength;
		private SolidColorBrush _inflowColor;
		private SolidColorBrush _outflowColor;

		// Functions

		public InOutflow(string name, double f_in, double f_out, string netName)
		{
			// Fields are written directly, so construction raises no change notifications.
			_name = name;
			_inflow = f_in;
			_outflow = f_out;
			_netflowName = netName;
		}

		// Bindings

		public string Name {
			get => _name;
			set => RaiseAndSetIfChanged(ref _name, value);
		}

		public double Inflow {
			get => _inflow;
			// A change also announces Netflow, IsNetInflow and IsNetOutflow, which are computed
			// from the two fields on every read.
			set {
				RaiseAndSetIfChanged(ref _inflow, value);
				RaisePropertyChanged(nameof(Netflow));
				RaisePropertyChanged(nameof(IsNetInflow));
				RaisePropertyChanged(nameof(IsNetOutflow));
			}
		}

		public double Outflow {
			get => _outflow;
			set {
				RaiseAndSetIfChanged(ref _outflow, value);
				RaisePropertyChanged(nameof(Netflow));
				RaisePropertyChanged(nameof(IsNetInflow));
				RaisePropertyChanged(nameof(IsNetOutflow));
			}
		}

		public string NetflowName {
			get => _netflowName;
			set => RaiseAndSetIfChanged(ref _netflowName, value);
		}

		public double Netflow => _inflow - _outflow;

		/// <summary>
		/// A zero net counts as inflow, so exactly one of IsNetInflow and IsNetOutflow is true.
		/// </summary>
		public bool IsNetInflow => _inflow - _outflow >= 0;

		public bool IsNetOutflow => _inflow - _outflow < 0;

		/// <summary>
		/// Set by MainFunds.RecalPercentageAndVolume, together with the two color properties.
		/// </summary>
		public double BarLength {
			get => _barLength;
			set => RaiseAndSetIfChanged(ref _barLength, value);
		}

		public SolidColorBrush InflowColor {
			get => _inflowColor;
			set => RaiseAndSetIfChanged(ref _inflowColor, value);
		}

		public SolidColorBrush OutflowColor {
			get => _outflowColor;
			set => RaiseAndSetIfChanged(ref _outflowColor, value);
		}
	}

	/// <summary>
	/// Auto-properties raise no notifications, so bound views see new slice values only when a new
	/// PieItem list is assigned.
	/// </summary>
	public class PieItem : NotifyPropertyBase
	{
		public string Name { get; set; }
		public double Flow { get; set; }
		public string Label { get; set; }
		public double ActualPercent { get; set; }
		public double PiePercent { get; set; }

		public OxyPlot.OxyColor Color { get; set; }

		public Brush Brush { get; set; }
	}
}
