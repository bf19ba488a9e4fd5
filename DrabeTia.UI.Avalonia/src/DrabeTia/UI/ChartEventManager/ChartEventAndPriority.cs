/*
 * Pairs a handler with the priority level it is registered under and removed from in the
 * controller.
 */
namespace DrabeTia.UI.ChartEventManager;
public class ChartEventAndPriority
{
    public EnumPriorityLevel PriorityLevel { get; set; }
    public Action<EventArgs>? Action { get; set; }

    public ChartEventAndPriority(EnumPriorityLevel priorityLevel, Action<EventArgs> action)
    {
        PriorityLevel = priorityLevel;
        Action = action;
    }
}
