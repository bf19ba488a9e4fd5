/*
 * Process-wide hub that maps each chart event identity's hash to a table of handlers per priority
 * level. Registering appends a handler to that level's delegate chain, and removing strips the
 * handler from the chain. Executing invokes the chains starting at the highest level and working
 * downward.
 */
using DrabeTia.Util;
using System.Collections.Concurrent;

namespace DrabeTia.UI.ChartEventManager;
public class ChartEventNotifyController : Singleton<ChartEventNotifyController>, IChartEventNotify
{
    public ConcurrentDictionary<int, ConcurrentDictionary<EnumPriorityLevel, Action<EventArgs>>> ChartEventDic
    {
        get;
        private set;
    } = new ConcurrentDictionary<int, ConcurrentDictionary<EnumPriorityLevel, Action<EventArgs>>>();

    public void ExecuteEvent(ChartEventIdentity chartEventIdentity, EventArgs args)
    {
        //尝试根据hashcode 找到对应的 所有优先级和优先级事件
        if (ChartEventDic.TryGetValue(chartEventIdentity.GetHashCode(), out var priorityLevelAndChartEvents))
        {
            //遍历执行事件
            for (var priorityLevel = EnumPriorityLevel.MaxValue; priorityLevel > 0; priorityLevel--)
            {
                // Levels with no entry are skipped, and each level's chain runs its handlers in
                // the order they were registered.
                if (priorityLevelAndChartEvents.TryGetValue(priorityLevel, out var action))
                {
                    // A level whose handlers have all been removed keeps a null entry, which is
                    // why the call is null-conditional.
                    action?.Invoke(args);
                }
            }
        }
    }

    public void RegisterEvnet(ChartEventIdentity chartEventIdentity, ChartEventAndPriority chartEventAndPriority)
    {
        // Identities that produce equal hashes share one priority table.
        if (ChartEventDic.TryGetValue(chartEventIdentity.GetHashCode(), out var priorityLevelAndAction))
        {
            if (priorityLevelAndAction.ContainsKey(chartEventAndPriority.PriorityLevel))
            {
                // The handler is combined onto the existing chain, so the same action registered
                // twice runs twice.
                priorityLevelAndAction[chartEventAndPriority.PriorityLevel] += chartEventAndPriority.Action;
            }
            else
            {
                priorityLevelAndAction[chartEventAndPriority.PriorityLevel] = chartEventAndPriority.Action;
            }
        }
        else
        {
            priorityLevelAndAction = new ConcurrentDictionary<EnumPriorityLevel, Action<EventArgs>>();
            ChartEventDic[chartEventIdentity.GetHashCode()] = priorityLevelAndAction;
            priorityLevelAndAction[chartEventAndPriority.PriorityLevel] = chartEventAndPriority.Action;
        }
    }

    public void RemoveEvent(ChartEventIdentity chartEventIdentity, ChartEventAndPriority chartEventAndPriority)
    {
        if (ChartEventDic.TryGetValue(chartEventIdentity.GetHashCode(), out var priorityLevelAndAction) && priorityLevelAndAction.ContainsKey(chartEventAndPriority.PriorityLevel))
        {
            // RemoveAll drops every occurrence of the action from the chain, so a handler
            // registered twice is fully removed. A level left empty keeps a null value.
            priorityLevelAndAction[chartEventAndPriority.PriorityLevel] = (Action<EventArgs>)Delegate.RemoveAll(priorityLevelAndAction[chartEventAndPriority.PriorityLevel], chartEventAndPriority.Action);
        }
    }
}
