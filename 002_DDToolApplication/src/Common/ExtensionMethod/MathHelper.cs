/*
 * Computes the sample standard deviation of a sequence, dividing the sum of squared deviations by
 * n − 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DDTool.Application.Common.ExtensionMethod
{
    internal static class MathHelper
    {
        internal static double ToStDevUnbiased(this IEnumerable<double> data)
        {
            int sizeOfData = data.Count();

            // With fewer than two values, n − 1 would be zero or less, so 0 is returned instead.
            if (sizeOfData < 2)
            {
                return 0d;
            }

            var average = data.Average();

            double sumOfSquaredDeviations = 0;

            foreach (var oneOfData in data)
            {
                sumOfSquaredDeviations += Math.Pow(oneOfData - average, 2);
            }

            // Example: {1, 3} has an average of 2 and squared deviations summing to 2; 2 / 1 = 2,
            // and the square root is about 1.414.
            var stDev = Math.Sqrt(sumOfSquaredDeviations / (sizeOfData - 1));

            return stDev;
        }
    }
}
