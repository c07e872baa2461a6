/*
 * Runs Welch's two-sample t-test. Test computes each sample's mean and unbiased variance, then the
 * t value and the Welch–Satterthwaite degrees of freedom. Student turns these into a two-sided
 * tail probability by mapping t to an approximate standard normal deviate and calling Gauss, which
 * evaluates the normal cumulative distribution with piecewise polynomials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Math;

namespace DDTool.Domain.Statistics
{
    public static class TTest
    {
        /// <summary>
        /// 有意水準
        /// </summary>
        private static readonly double significanceLevel = 0.05;

        /// <summary>
        /// ウェルチのt検定。
        /// t検定結果Trueは統計的有為差有り。Falseは統計的有為差なし。
        /// </summary>
        public static (bool IsStatisticallySignificant, double PValue) Test(IReadOnlyCollection<double> sample1, IReadOnlyCollection<double> sample2, double minimumChangeSize)
        {
            var n1 = sample1.Count;
            var n2 = sample2.Count;
            // An empty sample yields "not significant" before Average is called.
            if (n1 == 0 || n2 == 0)
            {
                return (false, 0);
            }
            var sample1Average = sample1.Average();
            var sum1 = UnbiasedEstimateOfVariance(sample1, sample1Average);
            var sample2Average = sample2.Average();
            var sum2 = UnbiasedEstimateOfVariance(sample2, sample2Average);
            var sub = sample1Average - sample2Average;
            // The threshold's sign is ignored. Example: means 10.0 and 10.3 with minimumChangeSize
            // -0.5 give |0.3| < 0.5, so the test is skipped.
            if (Abs(sub) < Abs(minimumChangeSize))
            {
                return (false, 0);
            }
            // This is the standard error of the mean difference. If both variances are zero it is
            // 0 and t stays 0.
            var sqrt = Sqrt(sum1 / n1 + sum2 / n2);
            var tValue = 0.0;
            if (sqrt != 0)
            {
                tValue = Abs(sub / sqrt);
            }
            if (double.IsNaN(tValue))
            {
                tValue = 0;
            }

            // Degrees of freedom are (v1/n1 + v2/n2)² divided by ((v1/n1)²/(n1-1) +
            // (v2/n2)²/(n2-1)), where v is each sample's variance.
            var numerator = (sum1 / n1 + sum2 / n2) * (sum1 / n1 + sum2 / n2);
            var denominator1 = sum1 / n1 * (sum1 / n1) / (n1 - 1);
            var denominator2 = sum2 / n2 * (sum2 / n2) / (n2 - 1);
            var denominator = denominator1 + denominator2;
            var degreesOfFreedom = numerator / denominator;
            // Significance means the two-sided probability is below 0.05. The t value is returned
            // alongside.
            return (Student(tValue, degreesOfFreedom) < significanceLevel, tValue);
        }

        /// <summary>
        /// 不偏分散。ウェルチのt検定の計算で使う。
        /// </summary>
        private static double UnbiasedEstimateOfVariance(IReadOnlyCollection<double> sample, double average)
        {
            var sum = 0.0;
            foreach (var s in sample)
            {
                sum += (s - average) * (s - average);
            }
            // Dividing by n-1 instead of n gives the unbiased estimate.
            return sum / (sample.Count - 1);
        }

        /// <summary>
        /// スチューデントのt分布による確率
        /// </summary>
        /// <param name="t">t値</param>
        /// <param name="df">自由度</param>
        public static double Student(double t, double df)
        {
            double x;
            double y;
            double theta;
            double df2 = df;
            // Squaring t makes its sign irrelevant.
            t = t * t;

            y = t / df2;
            x = y + 1;

            // For very small y, log(1+y) is close to y, so y is kept as is.
            if (y > 1.0e-6)
            {
                y = Log(x);
            }
            theta = df2 - 0.5;
            x = 48 * theta * theta;

            y = theta * y;
            // This converts t to an approximate normal deviate. Gauss(-y) gives the lower tail,
            // which is doubled for a two-sided probability.
            y = (((((-0.4 * y - 3.3) * y - 24.0) * y - 85.5) / (0.8 * y * y + 100.0 + x) + y + 3.0) / x + 1.0) * Sqrt(y);

            return 2 * Gauss(-y);
        }

        /// <summary>
        /// 標準正規分布
        /// </summary>
        public static double Gauss(double z)
        {
            double w, t;

            if (z == 0.0)
            {
                t = 0.0;
            }
            else
            {
                w = Abs(z) / 2;
                // t is the probability that |Z| is below |z|. From |z| ≥ 6 onward it is treated as
                // exactly 1.
                if (w >= 3.0)
                {
                    t = 1.0;
                }
                else
                {
                    if (w < 1.0)
                    {
                        double v = (w * w);
                        t = ((((((((0.000124818987 * v - 0.001075204047) * v + 0.005198775019) * v -
                                0.019198292004) * v + 0.059054035642) * v - 0.151968751364) * v +
                                0.319152932694) * v - 0.5319230073) * v + 0.797884560593) * w * 2.0;
                    }
                    else
                    {
                        // The second polynomial is centred at w = 2 and covers 1 ≤ w < 3.
                        w -= 2.0;
                        t = (((((((((((((-0.000045255659 * w + 0.00015252929) * w - 0.000019538132) * w -
                                    0.000676904986) * w + 0.001390604284) * w - 0.00079462082) * w -
                                    0.002034254874) * w + 0.006549791214) * w - 0.010557625006) * w +
                                    0.011630447319) * w - 0.009279453341) * w + 0.005353579108) * w -
                                    0.002141268741) * w + 0.000535310849) * w + 0.999936657524;
                    }
                }
            }
            // This returns the cumulative probability; for example, z = 0 gives 0.5.
            return (z > 0.0 ? ((t + 1.0) / 2.0) : ((1.0 - t) / 2.0));
        }
    }
}
