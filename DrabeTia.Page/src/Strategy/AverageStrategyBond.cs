using DrabeTia.Util.Inherit;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 计算债券类型的 均价
    /// </summary>
    public class AverageStrategyBond : AverageStrategyChinaFutures
    {
    }
}
