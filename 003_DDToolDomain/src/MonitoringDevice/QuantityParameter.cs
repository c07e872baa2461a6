/*
 * Stores a named integer parameter with an inclusive range, an initial value and a decimal place
 * count that scales it for display. Double inputs are scaled by ten to the power of the decimal
 * place, rounded and passed to the integer setter, which drops out-of-range values, so Value only
 * ever holds the last accepted value. Initialize restores the initial value, and the AsDecimal
 * properties and ToString convert back through the decimal place.
 */
using System.Runtime.Serialization;

using DDTool.Domain.Common.ExtensionMethod;

namespace DDTool.Domain.MonitoringDevice;

[DataContract(Namespace = "")]
public class QuantityParameter
{
    public double ValueAsDecimal { get { return this.GetValueAsDecimalExpresstion(this.Value); } }

    public double MinValueAsDecimal { get { return this.GetValueAsDecimalExpresstion(this.MinValue); } }

    public double MaxValueAsDecimal { get { return this.GetValueAsDecimalExpresstion(this.MaxValue); } }

    [DataMember]
    public int InitialValue { get; private set; }

    [DataMember]
    public string Name { get; private set; }

    [DataMember]
    public int Value { get; private set; }

    [DataMember]
    public int MinValue { get; private set; }

    [DataMember]
    public int MaxValue { get; private set; }
    [DataMember]
    public int DecimalPlace { get; internal set; }

    public QuantityParameter(string name, int InitialValue, int MinimumValue, int MaximumValue, int DecimalPlace = 0)
    {
        this.InitialValue = InitialValue;
        this.Name = name;
        this.Value = InitialValue;
        this.MinValue = MinimumValue;
        this.MaxValue = MaximumValue;
        this.DecimalPlace = DecimalPlace;
    }

    public void Initialize()
    {
        this.Value = this.InitialValue;
    }

    /// <summary>The value as a Modbus unit id, as callers pass a slave address.</summary>
    public static explicit operator byte(QuantityParameter parameter) => (byte)parameter.Value;

    /// <summary>
    /// With DecimalPlace 0 the cast truncates toward zero, so 2.7 becomes 2; otherwise 1.234 with
    /// DecimalPlace 2 becomes 123.4 and rounds to 123. Math.Round uses banker's rounding here, so
    /// 12.5 becomes 12.
    /// </summary>
    public void SetValue(double value)
    {
        // Ignore NaN
        if (double.IsNaN(value))
        {
            return;
        }

        if (DecimalPlace == 0)
        {
            this.SetValue((int)value);
            return;
        }

        var tempValue = Math.Round(value * Math.Pow(10, this.DecimalPlace));
        this.SetValue((int)tempValue);
    }

    /// <summary>
    /// Both bounds are inclusive, and a rejected value leaves Value unchanged with no signal to the
    /// caller.
    /// </summary>
    public void SetValue(int value)
    {
        // Ignore values out of range
        if (value.CompareTo(this.MinValue) < 0 || value.CompareTo(this.MaxValue) > 0)
        {
            return;
        }

        this.Value = value;
    }

    public override string ToString()
    {
        if (this.DecimalPlace == 0)
        {
            return this.Value.ToString();
        }

        var expression = ParameterConvertHelper.Int32ToDouble(this.Value, this.DecimalPlace);
        // The N format shows DecimalPlace digits after the point, with group separators.
        return expression.ToString($"N{this.DecimalPlace}");
    }

    private double GetValueAsDecimalExpresstion(int value)
    {
        if (this.DecimalPlace == 0)
        {
            return value;
        }

        return value.Int32ToDouble(this.DecimalPlace);
    }
}
