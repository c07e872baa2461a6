/*
 * Compares two byte sequences element by element. It returns false when either side is null, so
 * two null sequences do not count as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DDTool.Application.Common.ExtensionMethod
{
    public static class BytesHelper
    {
        public static bool IsNotNullAndSequenceEqual(this IEnumerable<byte> source, IEnumerable<byte> value)
        {
            if (source == null || value == null)
            {
                return false;
            }

            return source.SequenceEqual(value);
        }
    }
}
