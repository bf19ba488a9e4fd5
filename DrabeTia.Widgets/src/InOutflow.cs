/*
 * Holds one category's inflow and outflow for the money-flow display and derives the net figure
 * and its direction from them on each read. Setting either flow announces the flow itself plus
 * Netflow, IsNetInflow and IsNetOutflow, so bound views refresh the computed values. BarLength and
 * the two brushes are set from outside and are only stored and announced.
 */
using Avalonia.Media;

namespace DrabeTia.Widgets
{
    public class InOutflow : NotifyPropertyBase
    {
        private string _name;
        private double _inflow;
        private double _outflow;
        private string _netflowName;

        private double _barLength;

        private SolidColorBrush _inflowColor;
        private SolidColorBrush _outflowColor;

        /// <summary>
        /// Fields are written directly, so constructing an item raises no notifications.
        /// </summary>
        public InOutflow(string name, double f_in, double f_out, string netName)
        {
            _name = name;
            _inflow = f_in;
            _outflow = f_out;
            _netflowName = netName;
        }


        public string Name {
            get => _name;
            set => RaiseAndSetIfChanged(ref _name, value);
        }

        public double Inflow
        {
            get => _inflow;
            set
            {
                // The derived properties are announced after this call even when the value is
                // unchanged, because their notifications sit outside the change check.
                RaiseAndSetIfChanged(ref _inflow, value);
                RaisePropertyChanged(nameof(Netflow));
                RaisePropertyChanged(nameof(IsNetInflow));
                RaisePropertyChanged(nameof(IsNetOutflow));
            }
        }

        public double Outflow
        {
            get => _outflow;
            set
            {
                RaiseAndSetIfChanged(ref _outflow, value);
                RaisePropertyChanged(nameof(Netflow));
                RaisePropertyChanged(nameof(IsNetInflow));
                RaisePropertyChanged(nameof(IsNetOutflow));
            }
        }

        public string NetflowName
        {
            get => _netflowName;
            set => RaiseAndSetIfChanged(ref _netflowName, value);
        }

        public double Netflow
        {
            get
            {
                // For example, inflow 3 and outflow 8 give -5, a net outflow.
                return _inflow - _outflow;
            }
        }

        public bool IsNetInflow
        {
            get
            {
                // Zero net counts as inflow: inflow 5 and outflow 5 give 0, so IsNetInflow is true
                // and IsNetOutflow is false.
                return((_inflow-_outflow) >= 0);
            }
        }

        public bool IsNetOutflow
        {
            get
            {
                return ((_inflow - _outflow) < 0);
            }
        }

        public double BarLength
        {
            get => _barLength; 
            set => RaiseAndSetIfChanged(ref _barLength, value);
        }


        public SolidColorBrush InflowColor 
        { 
            get => _inflowColor; 
            set { RaiseAndSetIfChanged(ref _inflowColor, value); }
        }

        public SolidColorBrush OutflowColor
        {
            get => _outflowColor;
            set { RaiseAndSetIfChanged(ref _outflowColor, value); }
        }

    }
}
