/*
 * Converts parameter values between stored text and typed values, keyed by a type name. GetValue
 * parses and SetValue formats back. Only "string", "double", "int", "uint" and "bool" are handled;
 * any other name, including a different casing, throws NotSupportedException.
 */
using System;

namespace DrabeTia.Glue
{
    public class DynamicParameterBase
    {
        public object GetValue(string strValue, string strType)
        {
            switch (strType)
            {
                case "string":
                    return strValue;
                case "double":
                    // The Convert methods use the current culture; a null strValue yields 0 or
                    // false, and malformed text throws FormatException.
                    return Convert.ToDouble(strValue);
                case "int":
                    return Convert.ToInt32(strValue);
                case "uint":
                    return Convert.ToUInt32(strValue);
                case "bool":
                    return Convert.ToBoolean(strValue);
            }
            throw new NotSupportedException();
        }

        public string SetValue(dynamic value, string strType)
        {
            switch (strType)
            {
                case "string":
                case "double":
                case "int":
                case "uint":
                    // value is dynamic, so ToString binds at run time and numbers are formatted in
                    // the current culture, matching GetValue.
                    return value.ToString();
                case "bool":
                    // Writes lowercase text; Convert.ToBoolean ignores case, so GetValue reads it
                    // back.
                    return value ? "true" : "false";
            }
            throw new NotSupportedException();
        }
    }
}
