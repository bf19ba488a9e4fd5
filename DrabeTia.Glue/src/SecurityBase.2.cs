/*
 * Holds one security with its code and previous close; PrevClose reads NaN until a value is
 * assigned.
 */
using Avalonia.Media;
using Privotec.Core;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 数据集
    /// </summary>
    public class SecurityBase : IDataBase
    {
        public Security Security { get; set; }
       

        public string Code { get; set; }


        public double PrevClose { get; set; } = double.NaN;
        


    }
}
