/*
 * Holds one record's values before they are copied into the shared field slots. InitState fills it
 * from CbasData, taking a fresh sequence number and calling the time and theme delegates. The
 * builder then sets the inputs, type, path and custom pairs on it.
 */
using System.Collections.Generic;
namespace Privotec.Cbas
{
   ///<Summary>初始状态值</Summary>
   internal class CbasModel
  {
    internal int No { get; set; }
    internal long OpTime { get; set; }
    /// <summary>
    /// 软件主题, dark | light
    /// </summary>
    internal string Theme{ get; set; } = "dark";
    internal string UserId { get; set; } = "NULL";
    internal string QsId { get; set; } = "200";
    internal string OsVersion { get; set; } = "uos";
    internal string SoftWareVersion { get; set; } = "1.5.1.0";
    internal string Mark { get; set; } = "uos1.5.1.0";
    internal Dictionary<string, string> KeyValuePair { get; set; } = new Dictionary<string, string>();
    /// <summary>
    /// Defaults to the shared empty key and mouse instances, so a model has inputs even when none
    /// are given.
    /// </summary>
    internal CbasKeyInput CbasKeyInput { get; set; } = CbasKeyInput.NoneKey;
    internal CbasMouseInput CbasMouseInput { get; set; } = CbasMouseInput.NoneMouse;
    internal List<string> Path { get; set; } = new List<string>();
    internal CbasBurying CbasBurying { get; set; }
    /// <summary>
    /// 生成初始状态
    /// </summary>
    /// <returns></returns>
    internal static CbasModel InitState()
    {
      // CbasData.OpTime and ThemeType are invoked without a null check, so both must be set before
      // the first record. The strings are copied as they are, so a null in CbasData replaces the
      // defaults above.
      var model = new CbasModel
      {
        No = CbasData.OpNumber,
        QsId = CbasData.QsId,
        OpTime = CbasData.OpTime.Invoke(),
        UserId = CbasData.UserId,
        OsVersion = CbasData.OsVersion,
        SoftWareVersion = CbasData.SoftwareVersion,
        Mark = CbasData.Mark,
        Theme = CbasData.ThemeType.Invoke(),
      };
      return model;
    }
  }
}
