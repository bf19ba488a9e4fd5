/*
 * Pairs a platform window type with the names of the scaling fields given for it.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace DrabeTia.Util.Platform
{
    public interface ICurrentOSFiled
    {
        public Type CurrntOSType { get; }

        public List<string> CurrentOSScalingFields { get; }
    }
}
