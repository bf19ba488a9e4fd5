/*
 * Holds the process-wide settings and hooks used to build telemetry records. Host code sets the
 * version, user, channel, mark, theme and time sources and subscribes to the two events. The
 * record builder reads these values when it creates each model, then raises the events to hand
 * over the finished tab-separated lines. Nothing is sent from here; delivery is left to the
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
namespace Privotec.Cbas
{
   public static class CbasData
  {
    ///<Summary>发起打点的函数</Summary>
    public static event Action<string, bool> OnPushCbas;
    ///<Summary>发起打点的函数2 -- 硬件信息</Summary>
    public static event Action<string, bool> OnPushHardwareCbas;
    ///<Summary>软件版本</Summary>
    public static string SoftwareVersion { get; set; }
    ///<Summary>系统版本</Summary>
    public static string OsVersion { get; set; }
    ///<Summary>标记</Summary>
    public static string Mark { get; set; }
    ///<Summary>发起打点的函数</Summary>
    internal static void PushCbas(string data, bool isSendRightNow)
    {
      // The null-conditional invoke means that with no subscriber the data is dropped without
      // error.
      OnPushCbas?.Invoke(data, isSendRightNow);
    }
    ///<Summary>发起打点的函数2 -- 硬件信息</Summary>
    internal static void PushHardwareCbas(string data, bool isSendRightNow)
    {
      OnPushHardwareCbas?.Invoke(data, isSendRightNow);
    }
    ///<Summary>达到 1000000 就重置</Summary>
    internal static int OpNumber
    {
      get
      {
        // Each read advances the shared counter atomically, so concurrent callers get distinct
        // numbers.
        var number = Interlocked.Increment(ref m_action_rank);
        if (number >= 1000000)
        {
          // Exchange sets the counter to 0 and returns the old value, so the read that reaches
          // 1000000 yields 1000000 and the next read yields 1.
          return Interlocked.Exchange(ref m_action_rank, 0);
        }
        return number;
      }
    }
    ///<Summary>状态类型的打点规则</Summary>
    public static List<GlobalStatus> StatusFuncRules { get; set; } = new List<GlobalStatus>();
    ///<Summary>发送的时候立即是否发送 / 发送过的数据被替换后, 得发送 | 如果你想马上查看 cbas 的结果, 这里便马上发送(开发时可用)</Summary>
    public static bool IsSendRightNow { get; set; } = false;
    ///<Summary>主题类型</Summary>
    public static Func<string> ThemeType { get; set; }
    ///<Summary>用户ID 标记</Summary>
    public static string UserId { get; set; }
    ///<Summary>是否可用 </Summary>
    public static bool IsCbasEnabled { get; set; } = true;
    ///<Summary>当前时间函数</Summary>
    public static Func<long> OpTime { get; set; }
    ///<Summary>渠道 ID</Summary>
    public static string QsId { get; set; }
    /// <summary>
    /// Backing counter for OpNumber; it is only touched through Interlocked.
    /// </summary>
    static int m_action_rank = 0;
  }
}
