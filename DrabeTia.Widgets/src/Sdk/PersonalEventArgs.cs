/*
 * The maker's SDK event types that the chart and list widgets hand to their view-model commands
 * (TrendChartOperation, KLineChartOperation, WatchListBoxOperation): the kind of event and its
 * argument, the crosshair position data and a named chart action. Only DrabeTia.Widgets and DrabeTia.Page use them.
 */
using Avalonia;

namespace Privotec.Glue
{
    /// <summary>What a widget reports to its view model.</summary>
    public enum EventTypeOption
    {
        None,
        SizeChanged,
        Wheel,
        KLineDrag,
        KLineDragEnd,
        CrossHairX,
        CrossHairY,
        KLineButtonOption,
        RefreshKLineChart,
        RefreshIndicatorStatus,
        CustomEvent,
        IndicatorsChanged,
        ChartCustomPropEvent,
        ChartBottomValueChanged,
        ChartBoundsChanged,
        ChartMouseEnter,
        ChartMouseMove,
        ChartMouseWheel,
        ChartXValueChanged,
        ChartYValueChanged,
        PlotBoundChanged,
        PlotPointerMove,
        PlotPointerPressed,
        PointerPressed,
        PointerReleased,
        PointerWheelChanged,
        MouseMoveX,
        MouseMoveY,
        KeyDown,
        PreviewKeyUp,
        ListBoxKeyDown,
        Left,
        LeftButtonPressed,
    }

    /// <summary>An event of a widget and its argument (bounds, pointer args, axis info…).</summary>
    public class PersonalEventArgs
    {
        public EventTypeOption TypeOption { get; set; }

        public object Args { get; set; }
    }

    /// <summary>The pointer's height in a plot pane and that pane's value range.</summary>
    public class ChartYAxisCalcInfo
    {
        public double ActualHeight { get; set; }

        public double MousePostionY { get; set; }

        public double RangeMin { get; set; }

        public double RangeMax { get; set; }

        public string PlotName { get; set; }
    }

    /// <summary>The pointer's position in the whole chart and the chart's size.</summary>
    public class ChartXAxisCalcInfo
    {
        public double Width { get; set; }

        public double Height { get; set; }

        public Point Position { get; set; }
    }

    /// <summary>A named chart action (an indicator button, an ex-rights choice).</summary>
    public class ChartCustomEventArgs
    {
        public string Identity { get; set; }
    }
}
