/*
 * Orders securities by one field's values in a precomputed dictionary, for sorting computed bond
 * fields. Compare looks up both values and maps bad numbers to an extreme that lands last in the
 * chosen direction. It places "--" strings last, compares the rest through IComparable, and
 * negates the result for descending order. A security missing from the data, or lacking the field,
 * compares equal to any other.
 */
using System;
using Privotec.Core;
using Privotec.Core.Extension;
using System.Collections.Generic;

namespace DrabeTia.Page.ViewModels.SecurityGridViewModels
{
    /// <summary>
    /// 针对转债计算字段的特殊排序
    /// </summary>
    public class SpecialFieldComparer : IComparer<Security>
    {

        /// <summary>是否是降序排序</summary>
        private readonly bool _isDescending;
        /// <summary>排序字段</summary>
        private readonly QuoteField _sortedField;
        /// <summary>计算值</summary>
        private readonly Dictionary<Security, Dictionary<Field, object>> _data;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="data">相应标的的计算字段的值</param>
        /// <param name="isDescending">是否降序</param>
        /// <param name="sortedField">排序字段</param>
        public SpecialFieldComparer(Dictionary<Security, Dictionary<Field, object>> data, bool isDescending, QuoteField sortedField)
        {
            _isDescending = isDescending;

            _data = data;
            _sortedField = sortedField;
        }

        /// <summary>
        /// Returns 1, -1 or 0, negated when descending, except for the "--" cases, which return
        /// early.
        /// </summary>
        public virtual int Compare(Security x, Security y)
        {
            int result = 0;
            if (_data.TryGetValue(x, out var fields1) && _data.TryGetValue(y, out var fields2))
            {
                if (fields1.TryGetValue(_sortedField, out var xValue) && fields2.TryGetValue(_sortedField, out var yValue))
                {
                    // Only xValue is checked for IComparable; when it fails, the pair counts as
                    // equal.
                    if (xValue is IComparable)
                    {
                        xValue = BadValueConvert(xValue);
                        yValue = BadValueConvert(yValue);

                        if (xValue is string || yValue is string)
                        {
                            // These early returns bypass the descending negation, so "--" sorts
                            // last in both directions and two "--" values are equal.
                            if ("--".Equals(xValue))
                            {
                                return "--".Equals(yValue) ? 0 : 1;
                            }

                            if ("--".Equals(yValue))
                            {
                                return -1;
                            }
                        }

                        // Example: ascending with 3.2 and 1.5 gives 1, so 3.2 follows 1.5;
                        // descending returns -1, so 3.2 comes first.
                        if ((xValue as IComparable).CompareTo(yValue) > 0)
                        {
                            result = 1;
                        }
                        else if ((xValue as IComparable).CompareTo(yValue) < 0)
                        {
                            result = -1;
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                }
            }

            if (_isDescending)
            {
                return -result;
            }

            return result;
        }

        /// <summary>
        /// Strings pass through unchanged so that the "--" checks can see them.
        /// </summary>
        private object BadValueConvert(object value)
        {
            if (value is string badValue)
            {
                return badValue;
            }

            // A bad value becomes double.MinValue when descending and double.MaxValue when
            // ascending; after the negation, it sorts after every real value either way.
            if (value.IsBad() && _isDescending)
            {
                value = double.MinValue;
            }
            else if (value.IsBad())
            {
                value = double.MaxValue;
            }

            return value;
        }
    }
}
