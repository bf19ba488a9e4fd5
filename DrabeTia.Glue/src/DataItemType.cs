/*
 * Kind of a data item; the view models alias this name and use no member of it.
 */
namespace DrabeTia.Glue
{
    public enum DataItemType
    {
    }
}
