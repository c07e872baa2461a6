/*
 * Checks that raw register integers become decimal values by dividing by ten to the decimal place,
 * and that the result does not change with the current culture. It also checks how
 * QuantityParameter rounds input to its decimal place and ignores values it rejects.
 */
using System.Globalization;
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.MonitoringDevice;
using Xunit;

namespace DDTool.Tests.Domain;

public class RegisterValueConversionTests
{
    [Theory]
    [InlineData((short)1234, 1, 123.4)]
    [InlineData((short)-1234, 2, -12.34)]
    [InlineData((short)5, 3, 0.005)]
    [InlineData((short)42, 0, 42)]
    public void RegisterValueIsScaledByDecimalPlace(short register, int decimalPlace, double expected)
    {
        // Compares to 6 decimal digits. For example, 1234 with one place gives 123.4, and 5 with
        // three places gives 0.005.
        Assert.Equal(expected, register.ToDecimalValue(decimalPlace), 6);
    }

    [Fact]
    public void RegisterValueIsScaledTheSameUnderACommaDecimalCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so any text round trip in the conversion would give
        // a different number here.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(-12.34, ((short)-1234).ToDecimalValue(2), 6);
            Assert.Equal(12.34, 1234.Int32ToDouble(2), 6);
        }
        finally
        {
            // Restored in finally, so a failed assertion does not leave other tests running under
            // de-DE.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void QuantityParameterRoundsToItsDecimalPlaceAndIgnoresOutOfRange()
    {
        var parameter = new QuantityParameter("P", InitialValue: 100, MinimumValue: 0, MaximumValue: 1000, DecimalPlace: 1);

        parameter.SetValue(12.34);
        // With one decimal place, 12.34 is stored as raw 123, rounded, and ValueAsDecimal gives
        // back 12.3.
        Assert.Equal(123, parameter.Value);
        Assert.Equal(12.3, parameter.ValueAsDecimal, 6);

        parameter.SetValue(1001);
        parameter.SetValue(double.NaN);
        // Neither 1001, above the range, nor NaN changes the held raw value of 123.
        Assert.Equal(123, parameter.Value);

        var integerParameter = new QuantityParameter("I", InitialValue: 7, MinimumValue: 0, MaximumValue: 99, DecimalPlace: 0);
        // With zero decimal places, ValueAsDecimal equals the raw value.
        Assert.Equal(7, integerParameter.ValueAsDecimal);
    }
}
