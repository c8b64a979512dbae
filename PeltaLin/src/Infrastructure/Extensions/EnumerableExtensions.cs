using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PeltaLin.Infrastructure.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>The items in the ordinal order of their text, so equal collections give the same sequence.</summary>
        public static IEnumerable<object> OrderBy(this IEnumerable source)
        {
            return source.Cast<object>().OrderBy(o => o == null ? null : o.ToString(), StringComparer.Ordinal);
        }
    }
}
