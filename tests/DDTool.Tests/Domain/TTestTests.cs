/*
 * Checks TTest.Test on two samples with a minimum change, and TTest.Student for a t value and
 * degrees of freedom. Normal has mean 10.0, the shifted samples have mean 12.0, and the
 * overlapping sample also has mean 10.0.
 */
using DDTool.Domain.Statistics;
using Xunit;

namespace DDTool.Tests.Domain;

public class TTestTests
{
    private static readonly double[] Normal = [10.0, 10.2, 9.9, 10.1, 9.8, 10.0, 10.1, 9.9];

    [Fact]
    public void ShiftedSampleIsSignificant()
    {
        double[] abnormal = [12.0, 12.1, 11.9, 12.2, 11.8, 12.0, 12.1, 11.9];

        // The means differ by 2.0, above the 0.5 minimum, and the spread is small, so t comes out
        // above 10.
        var (isSignificant, tValue) = TTest.Test(Normal, abnormal, 0.5);

        Assert.True(isSignificant);
        Assert.True(tValue > 10);
    }

    [Fact]
    public void OverlappingSamplesAreNotSignificant()
    {
        double[] other = [10.1, 9.9, 10.0, 10.2, 9.8, 10.1, 9.9, 10.0];

        // Both means are 10.0, so with a minimum of 0 the test is not significant.
        var (isSignificant, _) = TTest.Test(Normal, other, 0);

        Assert.False(isSignificant);
    }

    [Fact]
    public void ChangeSmallerThanMinimumOrEmptySampleIsRejected()
    {
        double[] shifted = [12.0, 12.1, 11.9, 12.2, 11.8, 12.0, 12.1, 11.9];

        // A 2.0 shift below the 5.0 minimum, or an empty sample, gives (false, 0.0) and no t
        // value.
        Assert.Equal((false, 0.0), TTest.Test(Normal, shifted, 5.0));
        Assert.Equal((false, 0.0), TTest.Test(Normal, [], 0));
    }

    [Fact]
    public void StudentDistributionGivesTwoSidedProbability()
    {
        Assert.Equal(1.0, TTest.Student(0, 30), 3);
        // About 2.042 is the two-sided 5% critical t value for 30 degrees of freedom, so the
        // probability should be near 0.05.
        Assert.InRange(TTest.Student(2.042, 30), 0.045, 0.055);
    }
}
