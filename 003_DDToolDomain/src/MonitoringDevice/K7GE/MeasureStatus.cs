using System.Collections.Generic;
using System.Runtime.Serialization;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K7GE;

/// <summary>
/// Represents Measurement device Status for Processing Measured Data
/// </summary>
[DataContract]
[KnownType(typeof(MeasureStatus))]
public class MeasureStatus : StatusBase, IDeviceStatus
{
    /// <summary>
    /// Indicates whether alarm 1 has occured.
    /// </summary>
    public bool CHAlarm1 => this.StatusBits!.Get(0);

    /// <summary>
    /// Indicates whether alarm 2 has occured.
    /// </summary>
    public bool CHAlarm2 => this.StatusBits!.Get(1);

    /// <summary>
    /// Indicates whether automatic measurement has occured.
    /// </summary>
    public bool CHAutomaticMeasurement => this.StatusBits!.Get(3);

    /// <summary>
    /// Indicates whether measurement failed has occured.
    /// </summary>
    public bool CHMeasurementFailed => this.StatusBits!.Get(4);

    /// <summary>
    /// Indicates whether automatic measurement stopeed has occured.
    /// </summary>
    public bool CHAutomaticMeasurementStopped => this.StatusBits!.Get(5);

    /// <summary>
    /// Time stamp's index on which measured data is acquired.
    /// </summary>
    public int TimeStampIndex { get; set; }

    /// <summary>
    /// Initializes a new instance of the MeasureStatus class.
    /// </summary>
    /// <param name="CHAlarm1">Indicates whether alarm 1 has occured.</param>
    /// <param name="CHAlarm2">Indicates whether alarm 2 has occured.</param>
    /// <param name="CHAutomaticMeasurement">Indicates whether automatic measurement has occured.</param>
    /// <param name="CHMeasurementFailed">Indicates whether measurement failed has occured.</param>
    /// <param name="CHAutomaticMeasurementStopped">Indicates whether automatic measurement stopeed has occured.</param>
    /// <param name="timeStampIndex">Time stamp's index on which measured data is acquired.</param>
    public MeasureStatus(bool CHAlarm1, bool CHAlarm2,
        bool CHAutomaticMeasurement, bool CHMeasurementFailed, bool CHAutomaticMeasurementStopped, int timeStampIndex) : base(0)
    {
        this.StatusBits!.Set(0,  CHAlarm1);
        this.StatusBits!.Set(1,  CHAlarm2);
        this.StatusBits!.Set(3, CHAutomaticMeasurement);
        this.StatusBits!.Set(4,  CHMeasurementFailed);
        this.StatusBits!.Set(5,  CHAutomaticMeasurementStopped);

        this.TimeStampIndex = timeStampIndex;
    }

    internal MeasureStatus(short status, int timeStampIndex) : base(status)
    {
         this.TimeStampIndex = timeStampIndex;
    }

    /// <summary>
    /// Gets MeasureStatus error description.
    /// </summary>
    public string GetErrorText()
    {
        return string.Empty;
    }

    public static IEnumerable<string> GetStatusDetailNames(int index)
    {
        return new List<string>()
        {
            $"CH{index} {Resources.Alarm1}",
            $"CH{index} {Resources.Alarm2}",
            $"CH{index} {Resources.AutomaticMeasurement}",
            $"CH{index} {Resources.MeasurementFailed}",
            $"CH{index} {Resources.AutomaticMeasurementStopped}",
        };
    }
}
