/*
 * Converts parameter values to and from text by a type name ("string", "double", "int", "uint",
 * "bool"). Any other name throws NotSupportedException in both directions.
 */
using System;

namespace DrabeTia.Glue;

public class DynamicParameterBase
{
    public object GetValue(string strValue, string strType)
    {
        switch (strType)
        {
            case "string":
                return strValue;
            case "double":
                // Convert parses with the current culture, so the text must match its number
                // format; bad text throws FormatException, while null text gives 0 or false
                // instead of throwing.
                return Convert.ToDouble(strValue);
            case "int":
                return Convert.ToInt32(strValue);
            case "uint":
                return Convert.ToUInt32(strValue);
            case "bool":
                return Convert.ToBoolean(strValue);
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 用于统一配置的保存方式
    /// </summary>
    public string SetValue(Object value, string strType)
    {
        switch (strType)
        {
            case "string":
            case "double":
            case "int":
            case "uint":
                return ((dynamic)value).ToString();
            case "bool":
                // Writes lowercase true or false, which Convert.ToBoolean in GetValue reads back.
                if (!(dynamic)value)
                {
                    return "false";
                }
                else
                {
                    return "true";
                }
            default:
                throw new NotSupportedException();
        }
    }
}
