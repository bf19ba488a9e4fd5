/*
 * Compares Security values by deferring to their own Equals and GetHashCode, with special null
 * handling.
 */
using System;
using System.Collections.Generic;

using Privotec;
using Privotec.Core;

namespace DrabeTia.Page.BrowserAPI
{       
    public class SecurityCompareSetting : IEqualityComparer<Security>
    {
        public bool Equals(Security x, Security y)
        {
            // Any null yields false, even two nulls.
            if (x is null || y is null)
            {
                return false;
            }

            return x.Equals(y); 
        }

        /// <summary>
        /// Null hashes to 0.
        /// </summary>
        public int GetHashCode([System.Diagnostics.CodeAnalysis.DisallowNull] Security obj) => obj is null ? 0 : obj.GetHashCode();
    }    
}
