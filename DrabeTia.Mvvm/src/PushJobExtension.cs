/*
 * Extension that stops each DataPushJob in a sequence by calling Stop on it in order; an empty
 * sequence does nothing.
 */
using System.Collections.Generic;
using Privotec.Core.Protocols;

namespace DrabeTia.Mvvm
{
    public static class PushJobExtension
    {
        /// <summary>
        /// 停止数据推送任务
        /// </summary>
        public static void Stop(this IEnumerable<DataPushJob> pushJobs)
        {
            foreach (var pushJob in pushJobs)
            {
                pushJob.Stop();
            }
        }
    }
}
