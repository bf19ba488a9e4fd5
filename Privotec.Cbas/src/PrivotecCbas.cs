/*
 * Builds telemetry records and hands them to CbasData's events. Each public Send call goes through
 * StartTask, which under one lock creates a CbasModel and copies it into the shared CbasFields
 * slots via ConvertToStatic. It then joins all slots by id with tabs and raises OnPushCbas, but
 * only when IsCbasEnabled is true. Hardware info skips the model and is joined directly with the
 * current mark. Because the slots are shared state, a record can carry values that earlier records
 * left in slots that are neither rewritten nor cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Privotec.Cbas
{
   /// <summary>
   /// Record category; GetValue turns it into the code stored in the type column.
   /// </summary>
   public enum CbasBurying
  {
    action,
    status,
    show,
  }
  /// <summary>
  /// Each alias shares the value of its target, so LeftButtonDown and Up both equal click, and
  /// GetMouseInfo treats them alike.
  /// </summary>
  public enum CbasUserInput
  {
    ///<Summary>单击</Summary>
    click,
    ///<Summary>双击</Summary>
    d_click,
    ///<Summary>滚轮单击</Summary>
    c_roll,
    ///<Summary>鼠标悬停 6 秒</Summary>
    hover,
    none,
    up_roll,
    down_roll,
    // Other names the callers give these inputs
    Click = click, CLICK = click, LeftClick = click, LeftButtonDown = click, Down = click, Up = click, Single = click,
    Pressed = click, Enabled = click, Activation = click, hotKeyDown = click, Released_value = click, ViewReport = click, Page = click,
    MouseEnter = hover, MouseOn = hover, mouseHover = hover, mouseMove = hover, MouseMove = hover, Timeout1s = hover,
    NONE = none, NO_OPER = none,
    SWHEELUP = up_roll, MouseScrollWheelUp = up_roll, TouchSliderLeft = up_roll,
    SWHEELDOWN = down_roll, MouseScrollWheelDown = down_roll, TouchSliderRight = down_roll,
  }
  public class PrivotecCbas
  {
    public static readonly PrivotecCbas Current = new PrivotecCbas();
    /// <summary>
    /// These slots are reset to empty after each record so the name, inputs, type and extras do not
    /// leak into the next one; every other slot keeps its last value until it is overwritten.
    /// </summary>
    List<CbasField> Input_KeyValuePairs { get; } = new List<CbasField>
    {
      CbasFields.Action_Name,
      CbasFields.Key_Input,
      CbasFields.Mouse_Input,
      CbasFields.Burying_Type,
      //额外的键值对
      CbasFields.Extra_01,
      CbasFields.Extra_02,
      CbasFields.Extra_03,
      CbasFields.Extra_Fields,
    };
    /// <summary>
    /// Get_Data sorts by id anyway, so this list decides which slots are included, not their order.
    /// </summary>
    List<CbasField> All_Ordered_KeyValuePairs { get; } = new List<CbasField>
    {
      CbasFields.Op_No,
      CbasFields.Op_Time,
      CbasFields.Theme_Type,
      CbasFields.Is_Delegate,
      CbasFields.User_ID,
      CbasFields.Qs_ID,
      CbasFields.OS_Version,
      CbasFields.Software_Version,
      CbasFields.Action_Name,
      CbasFields.Burying_Type,
      CbasFields.Mouse_Input,
      CbasFields.Key_Input,
      CbasFields.Extra_00,
      CbasFields.Extra_01,
      CbasFields.Extra_02,
      CbasFields.Extra_03,
      CbasFields.Extra_Fields,
      CbasFields.Mark,
    };
    object lock_obj { get; } = new object();
    /// <summary>
    /// 打点硬件信息
    /// </summary>
    /// <param name="fieldvalue"></param>
    public void SendHardwareInfo(params string[] fieldvalue)
    {
      // Appends the mark slot's current value, which is whatever the last built record set, so it
      // is empty before any record is built. For example, ("cpu","8") with mark "m" gives
      // cpu\t8\tm.
      PushHarewarePrivotec(string.Join("\t", fieldvalue.Concat(new[] { CbasFields.Mark.Value })), CbasData.IsSendRightNow);
    }
    /// <summary>
    /// 用户交互数据
    /// </summary>
    /// <param name="action_name"></param>
    public void SendAction(CbasKeyInput keyInput, CbasMouseInput mouseInput, params string[] action_name)
    {
      StartTask(keyInput, mouseInput, CbasBurying.action, action_name);
    }
    /// <summary>
    /// 用户交互数据 包括 自定义键值对
    /// </summary>
    /// <param name="keyInput"></param>
    /// <param name="mouseInput"></param>
    /// <param name="logmap"></param>
    /// <param name="action_name"></param>
    public void SendAction(CbasKeyInput keyInput, CbasMouseInput mouseInput, Dictionary<string, string> logmap, params string[] action_name)
    {
      StartTask(keyInput, mouseInput, CbasBurying.action, logmap, action_name);
    }
    /// <summary>
    /// 用户看到了页面组件
    /// </summary>
    /// <param name="action_name"></param>
    public void SendShow(params string[] action_name)
    {
      StartTask(CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.show, action_name);
    }
    /// <summary>
    /// 状态的打点数据
    /// </summary>
    public void PushStatusData()
    {
      // Rules run in list order. A null result produces no record, while an empty string still
      // produces one but is dropped from the path by StartTask.
      foreach (var rule in CbasData.StatusFuncRules)
      {
        var name = rule.Func.Invoke();
        if (name != null)
        {
          // Copies the list so that the rule's own name list is left unchanged.
          var list = rule.StatusNameList.ToList();
          list.Add(name);
          StartTask(CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.status, list.ToArray());
        }
      }
    }
    /// <summary>
    /// 发送的时候立即
    /// </summary>
    public void PushAll()
    {
      if (CbasData.IsCbasEnabled)
      {
        // Raises both events with empty data and the immediate flag set; what that means is left
        // to the subscribers.
        CbasData.PushHardwareCbas("", true);
        CbasData.PushCbas("", true);
      }
    }
    void PushPrivotec(string value, bool is_right_now = false)
    {
      if (CbasData.IsCbasEnabled)
      {
        CbasData.PushCbas(value, is_right_now);
      }
    }
    /// <summary>
    /// 多线程状态的方法
    /// </summary>
    /// <param name="keyInput"></param>
    /// <param name="mouseInput"></param>
    /// <param name="burying_type"></param>
    /// <param name="logmap"></param>
    /// <param name="action_name"></param>
    void StartTask(CbasKeyInput keyInput, CbasMouseInput mouseInput, CbasBurying burying_type, Dictionary<string, string> logmap, params string[] action_name)
    {
      lock (lock_obj)
      {
        var model = CbasModel.InitState();
        model.CbasKeyInput = keyInput;
        model.CbasMouseInput = mouseInput;
        model.CbasBurying = burying_type;
        // Null and empty names are dropped, then the mark goes first; for example, mark "m" with
        // names ("home","","btn") gives the path m, home, btn.
        model.Path = action_name.Where(it => !string.IsNullOrEmpty(it)).ToList();
        model.Path.Insert(0, model.Mark);
        // When logmap is null, ConvertToStatic skips the extras, and the slot stays empty from the
        // previous reset.
        model.KeyValuePair = logmap;
        ConvertToStatic(model);
        PushPrivotec(Get_Data(All_Ordered_KeyValuePairs), CbasData.IsSendRightNow);
        // Runs after the push so the next record starts with empty input and extra slots.
        foreach (var item in Input_KeyValuePairs)
          item.Value = string.Empty;
      }
    }
    /// <summary>
    /// Same as the overload above but without a custom map; the model keeps its empty dictionary,
    /// so Extra_Fields is written as an empty string.
    /// </summary>
    void StartTask(CbasKeyInput keyInput, CbasMouseInput mouseInput, CbasBurying burying_type, params string[] action_name)
    {
      lock (lock_obj)
      {
        var model = CbasModel.InitState();
        model.CbasKeyInput = keyInput;
        model.CbasMouseInput = mouseInput;
        model.CbasBurying = burying_type;
        model.Path = action_name.Where(it => !string.IsNullOrEmpty(it)).ToList();
        model.Path.Insert(0, model.Mark);
        ConvertToStatic(model);
        PushPrivotec(Get_Data(All_Ordered_KeyValuePairs), CbasData.IsSendRightNow);
        foreach (var item in Input_KeyValuePairs)
          item.Value = string.Empty;
      }
    }
    string Get_Data(List<CbasField> fields)
    {
      // Sorts by id and joins with tabs, giving 18 columns for the ordered list, with the mark
      // last.
      return string.Join("\t", fields
        .OrderBy(it => it.UUID)
        .Select(it => it.Value)
      );
    }
    void PushHarewarePrivotec(string value, bool is_right_now)
    {
      if (CbasData.IsCbasEnabled)
      {
        CbasData.PushHardwareCbas(value, is_right_now);
      }
    }
    string GetValue(CbasBurying key)
    {
      var map = new Dictionary<CbasBurying, string>
      {
        { CbasBurying.action,"act"},
        { CbasBurying.status,"sta"},
        { CbasBurying.show,"show"},
      };
      // The indexer throws KeyNotFoundException for any value outside the three defined members.
      var burying_type = map[key];

      return burying_type;
    }
    string GetKeyInfo(CbasKeyInput cbasKeyInput)
    {
      var sb = new StringBuilder();
      sb.Append('[');
      // Convert.ToInt32 turns a bool into 1 or 0; for example, Ctrl and Shift pressed with key 65
      // gives [1,1,0,65].
      sb.Append(Convert.ToInt32(cbasKeyInput.Ctrl_press));
      sb.Append(',');
      sb.Append(Convert.ToInt32(cbasKeyInput.Shift_press));
      sb.Append(',');
      sb.Append(Convert.ToInt32(cbasKeyInput.Alt_press));
      sb.Append(',');
      sb.Append(cbasKeyInput.Key_value);
      sb.Append(']');
      return sb.ToString();
    }
    string GetMouseInfo(CbasMouseInput cbasMouseInput)
    {
      var sb = new StringBuilder();
      sb.Append('[');
      // Left slot: click is 1, d_click 2, c_roll 3, hover 4, and anything else 0.
      switch (cbasMouseInput.Left_value)
      {
        case CbasUserInput.click:
          sb.Append(1);
          break;
        case CbasUserInput.d_click:
          sb.Append(2);
          break;
        case CbasUserInput.c_roll:
          sb.Append(3);
          break;
        case CbasUserInput.hover:
          sb.Append(4);
          break;
        default:
          sb.Append(0);
          break;
      }
      sb.Append(',');
      // Wheel: down is -1, up is 1, anything else 0. The right slot reports only click, as 1, so
      // LeftButtonDown gives [1,0,0].
      switch (cbasMouseInput.Roll_value)
      {
        case CbasUserInput.down_roll:
          sb.Append(-1);
          break;
        case CbasUserInput.up_roll:
          sb.Append(1);
          break;
        default:
          sb.Append(0);
          break;
      }
      sb.Append(',');
      switch (cbasMouseInput.Right_value)
      {
        case CbasUserInput.click:
          sb.Append(1);
          break;
        default:
          sb.Append(0);
          break;
      }
      sb.Append(']');
      return sb.ToString();
    }
    /// <summary>
    /// 将 model 映射为实际的静态字段值
    /// </summary>
    /// <param name="model"></param>
    void ConvertToStatic(CbasModel model)
    {
      CbasFields.Op_No.Value = model.No.ToString();
      CbasFields.Op_Time.Value = model.OpTime.ToString();
      CbasFields.Key_Input.Value = GetKeyInfo(model.CbasKeyInput);
      CbasFields.Mouse_Input.Value = GetMouseInfo(model.CbasMouseInput);
      CbasFields.Burying_Type.Value = GetValue(model.CbasBurying);
      CbasFields.OS_Version.Value = model.OsVersion;
      // The version column is the mark followed by the version; for example, mark "uos" and
      // version "1.2.0" give "uos1.2.0".
      CbasFields.Software_Version.Value = model.Mark + model.SoftWareVersion;
      CbasFields.Theme_Type.Value = model.Theme;
      CbasFields.User_ID.Value = model.UserId;
      CbasFields.Qs_ID.Value = model.QsId;

      var sb = new StringBuilder(string.Join("_", model.Path));
      // For action records with at least one name after the mark, the last underscore becomes a
      // dot, so m, home, btn gives m_home.btn. A name that contains an underscore itself changes
      // which separator is replaced.
      if (model.CbasBurying == CbasBurying.action && model.Path.Count > 1)
      {
        sb[sb.ToString().LastIndexOf('_')] = '.';
      }
      CbasFields.Action_Name.Value = sb.ToString();
      int count = 0;
      // Pairs are written in dictionary enumeration order as key:value and joined by commas; for
      // example, {a:1, b:2} gives a:1,b:2.
      if (model.KeyValuePair != null)
      {
        StringBuilder sbb = new StringBuilder();
        foreach (var str in model.KeyValuePair)
        {
          if (count != 0) sbb.Append(',');
          sbb.Append(str.Key);
          sbb.Append(':');
          sbb.Append(str.Value);
          count++;
        }
        CbasFields.Extra_Fields.Value = sbb.ToString();
      }
      // Is_Delegate is written as empty for every record.
      CbasFields.Is_Delegate.Value = "";
      CbasFields.Mark.Value = model.Mark;
    }
  }
}
