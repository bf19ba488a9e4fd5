/*
 * Field-only attribute that carries a single name, set through its constructor.
 */
using System;

namespace DrabeTia.Glue
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ConfigNameAttribute : Attribute
    {
        public string Name { get; set; }

        public ConfigNameAttribute(string name)
        {
            Name = name;
        }
    }

}
