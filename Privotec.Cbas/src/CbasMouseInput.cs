/*
 * Describes the mouse state for a record as three slots: left, wheel and right, each holding a
 * CbasUserInput. The builder maps these to numbers, and only certain values in each slot produce a
 * non-zero column.
 */
namespace Privotec.Cbas
{
   ///<Summary>输入映射规则 ( 鼠标 )</Summary>
   public class CbasMouseInput
  {
    public CbasUserInput Left_value {
      get;
      set;
    } = CbasUserInput.none;
    public CbasUserInput Roll_value
    {
      get;
      set;
    } = CbasUserInput.none;
    public CbasUserInput Right_value
    {
      get;
      set;
    } = CbasUserInput.none;
    public static CbasMouseInput NoneMouse { get; } = new CbasMouseInput
    {
      Left_value = CbasUserInput.none,
      Roll_value = CbasUserInput.none,
      Right_value = CbasUserInput.none
    };
    /// <summary>
    /// Preset for a plain left click; like NoneMouse, it is one shared mutable instance.
    /// </summary>
    public static CbasMouseInput LeftButtonDown { get; } = new CbasMouseInput
    {
      Left_value = CbasUserInput.click,
      Roll_value = CbasUserInput.none,
      Right_value = CbasUserInput.none
    };
  }
}
