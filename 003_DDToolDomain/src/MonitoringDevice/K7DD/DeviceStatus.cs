using System.Collections.Generic;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K7DD;

public class DeviceStatus : StatusBase, IDeviceStatus
{
    /// <summary>
    /// Indicates whether integrated deterioration alarm warning occured.
    /// </summary>
    public bool IntegratedDeteriorationWarningAlarmOccured => this.StatusBits!.Get(0);

    /// <summary>
    /// Indicates whether integrated deterioration alarm critical occured.
    /// </summary>
    public bool IntegratedDeteriorationCriticalAlarmOccured => this.StatusBits!.Get(1);

    /// <summary>
    /// Indicates whether Measurement operating status has occured.
    /// </summary>
    public bool IsOnOperation => this.StatusBits!.Get(8);

    /// <summary>
    /// Indicates whether Measurement operation stopped status has occured.
    /// </summary>
    public bool IsOnOperationStop => this.StatusBits!.Get(9);

    /// <summary>
    /// Indicates whether Devicde error status has occured.
    /// </summary>
    public bool IsDeviceError => this.StatusBits!.Get(10);

    /// <summary>
    /// Indicates whether Input circuit error status has occured.
    /// </summary>
    public bool IsInputCircuitError => this.StatusBits!.Get(11);

    /// <summary>
    /// Initializes a new instance of the DeviceStatus class.
    /// </summary>
    /// <param name="integratedDeteriorationWarningAlarmOccured">Indicates whether integrated deterioration alarm warning occured.</param>
    /// <param name="integratedDeteriorationCriticalAlarmOccured">Indicates whether integrated deterioration alarm critical occured.</param>
    /// <param name="isOnOperation">Indicates whether user set Measurement operating status has occured.</param>
    /// <param name="isOnOperationStop">Indicates whether user set Measurement operation stopped status has occured.</param>
    /// <param name="isDeviceError">Indicates whether device set Device error status has occured.</param>
    /// <param name="isInputCircuitError">Indicates whether device set Input circuit error status has occured.</param>
    public DeviceStatus(bool integratedDeteriorationWarningAlarmOccured, bool integratedDeteriorationCriticalAlarmOccured,
        bool isOnOperation, bool isOnOperationStop, bool isDeviceError, bool isInputCircuitError) : base(0)
    {
        this.StatusBits!.Set(0, integratedDeteriorationWarningAlarmOccured);
        this.StatusBits!.Set(1, integratedDeteriorationCriticalAlarmOccured);
        this.StatusBits!.Set(8, isOnOperation);
        this.StatusBits!.Set(9, isOnOperationStop);
        this.StatusBits!.Set(10, isDeviceError);
        this.StatusBits!.Set(11, isInputCircuitError);
    }

    internal DeviceStatus(short status) : base(status)
    {
    }

    /// <summary>
    /// Gets Measurement device error description.
    /// </summary>
    public string GetErrorText()
    {
        var retValue = string.Empty;
        if (this.IsOnOperation is false)
        {
            retValue +=   Resources.NotOperatingOccured;
        }

        if (this.IsDeviceError is true)
        {
            if (retValue != string.Empty)
            {
                retValue+= System.Environment.NewLine + System.Environment.NewLine;
            }

            retValue +=  Resources.DeviceErrorOccured;
        }

        if (this.IsInputCircuitError is true)
        {
            if (retValue != string.Empty)
            {
                retValue+= System.Environment.NewLine + System.Environment.NewLine;
            }

            retValue +=  Resources.InputCircuitErrorOccured;
        }

        return retValue;
    }

    public static IEnumerable<string> GetStatusDetailNames()
    {
        return new List<string>()
        {
            Resources.IntegratedDeteriorationAlarm_Warning,
            Resources.IntegratedDeteriorationAlarm_Critical,
            Resources.Operation,
            Resources.OperationStop,
            Resources.DeviceError,
            Resources.InputCircuitError,
        };
    }
}
