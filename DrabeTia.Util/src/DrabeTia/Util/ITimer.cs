/*
 * Callback objects implement TimerElapedCallBack, and a timer service registers each one with an
 * interval and can unregister, pause or resume it.
 */
namespace DrabeTia.Util;

public interface ITimerCallBackSettable
{
    void TimerElapedCallBack();
}

interface ITimerSettable
{
    int Registry(ITimerCallBackSettable obj, double Interval);

    void UnRegistry(ITimerCallBackSettable obj);

    void PauseTimer(ITimerCallBackSettable obj);

    void ContinueTimer(ITimerCallBackSettable obj);
}
