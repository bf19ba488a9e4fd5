/*
 * Declares the single shared instance of every record column, each with a fixed id. The builder
 * writes into these instances and joins them in id order, so the ids fix the column layout: 1 to
 * 17, then 9999 puts the mark last. Because the slots are static and mutable, every record in the
 * process reuses them, which is why the builder writes them under a lock.
 */
namespace Privotec.Cbas
{
   ///<Summary>默认的 cbas 字段</Summary>
   internal static class CbasFields
  {
    ///<Summary>打点序号</Summary>
    internal static CbasField Op_No { get; } = new CbasField(1);
    ///<Summary>打点时间 / 默认空</Summary>
    internal static CbasField Op_Time { get; } = new CbasField(2);
    ///<Summary>打点事件</Summary>
    internal static CbasField Action_Name { get; } = new CbasField(3);
    ///<Summary>按键输入</Summary>
    internal static CbasField Key_Input { get; } = new CbasField(4);
    ///<Summary>鼠标输入</Summary>
    internal static CbasField Mouse_Input { get; } = new CbasField(5);
    ///<Summary>当前软件主题类型: light | dark</Summary>
    internal static CbasField Theme_Type { get; } = new CbasField(6);
    ///<Summary>是否为后台打点: 0 | 1 </Summary>
    internal static CbasField Is_Delegate { get; } = new CbasField(7);
    ///<Summary>用户账号 / 默认空 </Summary>
    internal static CbasField User_ID { get; } = new CbasField(8);
    ///<Summary>渠道 ID / 默认空</Summary>
    internal static CbasField Qs_ID { get; } = new CbasField(9);
    ///<Summary>操作系统版本信息 / 如 : UOS 1060, 统信UOS V20</Summary>
    internal static CbasField OS_Version { get; } = new CbasField(10);
    ///<Summary>当前软件版本号 / 如 : 1.2.0</Summary>
    internal static CbasField Software_Version { get; } = new CbasField(11);
    /// <summary>
    /// Receives the short type code act, sta or show.
    /// </summary>
    internal static CbasField Burying_Type { get; } = new CbasField(12);
    /// <summary>
    /// Extra_00 through Extra_03 are joined into every record, but only Extra_01 to Extra_03 are
    /// cleared after each one.
    /// </summary>
    internal static CbasField Extra_00 { get; } = new CbasField(13);
    internal static CbasField Extra_01 { get; } = new CbasField(14);
    internal static CbasField Extra_02 { get; } = new CbasField(15);
    internal static CbasField Extra_03 { get; } = new CbasField(16);
    /// <summary>
    /// Holds the custom map as comma-separated key:value pairs.
    /// </summary>
    internal static CbasField Extra_Fields { get; } = new CbasField(17);
    ///<Summary>标记</Summary>
    internal static CbasField Mark { get; } = new CbasField(9999);
  }
}
