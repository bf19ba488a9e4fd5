/*
 * Supplies a two-way converter that reports a YWLBTypes value as checked when it equals the
 * converter parameter, and writes that parameter back only when the flag becomes true. It also
 * supplies an immutable branch record that turns missing identifiers and names into empty strings.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using DrabeTia.B2BApp.B2BCore;
using System.Globalization;

namespace DrabeTia.B2BApp.B2BBase
{
    class YwlbTypesCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            if (value is YWLBTypes ywlb_type)
            {
                if (parameter is YWLBTypes ywlb_param)
                {
                    if (ywlb_type == ywlb_param)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // When the flag becomes false, DoNothing leaves the source unchanged, so only the
            // control that becomes checked writes its parameter back.
            if (value is bool result && result)
            {
                return parameter;
            }
            return BindingOperations.DoNothing;
        }
    }

    public struct BranchInfo
    {
        public BranchInfo(string branchId, string branchName)
        {
            // A null id or the text NULL in any letter case becomes empty, so callers test one
            // empty marker instead of three forms.
            if (branchId == null || string.Equals(branchId, "NULL", StringComparison.CurrentCultureIgnoreCase))
            {
                branchId = string.Empty;
            }

            this.BranchId = branchId;
            this.BranchName = branchName ?? string.Empty;
        }

        public string BranchId { get; }

        public string BranchName { get; }

        public override string ToString()
        {
            return BranchName ?? string.Empty;
        }
    }
}
