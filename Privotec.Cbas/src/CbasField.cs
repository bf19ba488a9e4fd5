/*
 * A mutable value slot tagged with a numeric id. The id decides the slot's column position when a
 * record is joined, and Value starts empty so an unset field still emits an empty column.
 */
namespace Privotec.Cbas
{
   ///<Summary>支持的字段范围</Summary>
   internal class CbasField
  {
    internal string Value { get; set; } = string.Empty;
    internal CbasField(int id)
    {
      this.UUID = id;
    }
    internal int UUID { get; set; }
  }
}
