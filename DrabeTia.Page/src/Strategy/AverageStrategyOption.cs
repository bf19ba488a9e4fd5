/*
 * Uses the Dalian/Zhengzhou futures average calculation unchanged, with no overrides or added
 * state.
 */
using Privotec.Core;
using Privotec.Sdk;

namespace DrabeTia.Page.Strategy
{
    public class AverageStrategyOption: AverageStrategyDalianZhengzhouFutures
    {
    }
}
