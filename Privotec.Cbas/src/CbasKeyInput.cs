/*
 * Describes the keyboard state attached to a record: three modifier flags and a key code. The
 * builder renders these as [ctrl,shift,alt,key], with each flag written as 0 or 1.
 */
namespace Privotec.Cbas
{
   ///<Summary>按键信息</Summary>
   public class CbasKeyInput
  {
    public bool Ctrl_press {
      get;
      set;
    } = false;
    public bool Shift_press {
      get;
      set;
    } = false;
    public bool Alt_press {
      get;
      set;
    } = false;
    public int Key_value {
      get;
      set;
    } = 0;
    /// <summary>
    /// A shared all-default instance used by show and status records. Since it is mutable, changing
    /// its properties affects every later record that uses it.
    /// </summary>
    public static CbasKeyInput NoneKey { get; } = new CbasKeyInput { Ctrl_press = false, Shift_press = false, Alt_press = false, Key_value = 0 };
  }
}
