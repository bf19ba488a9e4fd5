/*
 * Holds one pie-chart slice, with an OxyPlot colour and an Avalonia brush side by side; setting
 * its auto-properties raises no change notifications.
 */
using OxyPlot;
using Avalonia.Media;

namespace DrabeTia.Widgets
{
    public class PieItem : NotifyPropertyBase
    {
        public string? Name { set; get; }

        public double Flow { get; set; }

        public string? Label {set; get;}

        public double ActualPercent { set; get; }

        public double PiePercent { set;get; }

        public OxyColor Color { set; get; }

        public IBrush? Brush { get; set; }
    }
}
