/*
 * Uses the Dalian/Zhengzhou futures average calculation unchanged, with no overrides or added
 * state.
 */
using Privotec.Core;
using Privotec.Core.DataModel;
using Privotec.Core.Interfaces;
using Privotec.Core.Utils;
using Privotec.Sdk;

namespace DrabeTia.Page.Strategy
{
    public class AverageStrategyOption: AverageStrategyDalianZhengzhouFutures
    {
    }
}
