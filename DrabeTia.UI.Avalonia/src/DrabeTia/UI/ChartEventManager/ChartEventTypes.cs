/*
 * Chart event kinds that a chart root (ChartGroupGrid) broadcasts to the widgets inside it, the
 * priority levels their handlers run at (highest first), and the contracts of the root and the
 * notify hub.
 */
namespace DrabeTia.UI.ChartEventManager;

public enum EnumChartEventType
{
    BoundsChanged,
    PointerEntered,
    PointerExited,
    PointerMoved,
    PointerPressed,
    PointerReleased,
    PointerWheelChanged,
}

public enum EnumPriorityLevel
{
    Level1 = 1,
    Level2,
    Level3,
    Level4,
    Level5,
    MaxValue = Level5,
}

/// <summary>A control whose hash keys the chart events of the widgets inside it.</summary>
public interface IChartRoot
{
}

public interface IChartEventNotify
{
    void ExecuteEvent(ChartEventIdentity chartEventIdentity, EventArgs args);
    void RegisterEvnet(ChartEventIdentity chartEventIdentity, ChartEventAndPriority chartEventAndPriority);
    void RemoveEvent(ChartEventIdentity chartEventIdentity, ChartEventAndPriority chartEventAndPriority);
}
