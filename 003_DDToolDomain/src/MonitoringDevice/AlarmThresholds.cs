using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice;

[DataContract(Namespace = "")]
public class AlarmThresholds
{
    private double warningLevel = double.NaN;
    private double criticalLevel = double.NaN;

    [DataMember]
    public double Min { get; private set; }

    [DataMember]
    public double Max { get; private set; }

    [DataMember]
    public double WarningLevel
    {
        get
        {
            return this.warningLevel;
        }
        set
        {
            this.warningLevel = value;
        }
    }

    [DataMember]
    public double CriticalLevel
    {
        get
        {
            return this.criticalLevel;
        }
        set
        {
            this.criticalLevel = value;
        }
    }

    public AlarmThresholds(double min, double max)
    {
        this.Min = min;
        this.Max = max;
    }

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        if (obj is not AlarmThresholds a)
        {
            return false;
        }
        else
        {
            return this.WarningLevel.Equals(a.WarningLevel) && this.CriticalLevel.Equals(a.CriticalLevel);
        }
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        return this.WarningLevel.GetHashCode() ^ this.CriticalLevel.GetHashCode();
    }

    /// <summary>
    /// Operators indicating Equivalence of Objects
    /// </summary>
    /// <param name="a">Left side of the equal sign</param>
    /// <param name="b">Right side of the equal sign</param>
    /// <returns>Returns true if they are an equal object, false otherwise</returns>
    public static bool operator ==(AlarmThresholds? a, AlarmThresholds? b)
    {
        return EqualityComparer<AlarmThresholds>.Default.Equals(a, b);
    }

    /// <summary>
    /// Operators indicating an invalid objects
    /// </summary>
    /// <param name="a">Left side of the equal sign</param>
    /// <param name="b">Right side of the equal sign</param>
    /// <returns>True if they are different objects, false otherwise</returns>
    public static bool operator !=(AlarmThresholds? a, AlarmThresholds? b)
    {
        return !EqualityComparer<AlarmThresholds>.Default.Equals(a, b);
    }
}
