/*
 * Holds a branch entry for the login screen and normalises missing values, so neither property is
 * ever null.
 */
using System;
namespace DrabeTia.B2BApp.B2BBase
{
    public struct BranchInfo
    {
        public BranchInfo(string branchId, string branchName)
        {
            // A null id, or the text NULL in any letter case, becomes an empty id.
            if (branchId == null ||
                string.Compare(branchId, "NULL", StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                branchId = string.Empty;
            }

            BranchId = branchId;
            BranchName = branchName ?? string.Empty;
        }

        public string BranchId { get; }
        public string BranchName { get; }

        public override string ToString() => BranchName ?? string.Empty;
    }
}
