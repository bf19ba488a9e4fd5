using DrabeTia.Glue;
using Privotec.Core;
using System.Threading.Tasks;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 财务数据策略：取一次财务数据，再按市场推送刷新
    /// </summary>
    public interface IFinanceStrategy
    {
        Task<FinanceData> FetchFinanceData(Security security);

        void StartPush();

        void StopPush();
    }
}
