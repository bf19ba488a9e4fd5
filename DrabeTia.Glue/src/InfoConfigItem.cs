/*
 * Declares an internal, empty class with only a parameterless constructor.
 */
namespace DrabeTia.Glue
{
    internal class InfoConfigItem
    {
        public InfoConfigItem() { }
    }
}
