/*
 * Applies property edits to monitoring device objects by property name through reflection, and
 * tracks which settings stages of a device must be done again. For each stage (communication,
 * initial, trigger), a Need...Confirmation method reports whether that stage is marked completed
 * and the new value differs from the current one, so a caller can ask before calling the matching
 * Modify method. Modify methods write the value, either into a QuantityParameter in place or
 * straight into the property, then clear the completed flag of that stage and, for initial
 * settings, of the later stages too. Some initial-setting changes raise a data-file delete request
 * through the project service. The Object variants do the same on a nested object that the caller
 * passes in.
 */
using DDTool.Application.Common.Interface;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using System.Reflection;

namespace DDTool.Application.MonitoringDevices;

public class MonitoringDeviceService : IMonitoringDeviceService, IApplicationService
{
    /// <summary>
    /// Maps each model enum value to a resource string, and a missing resource becomes an empty
    /// string. The key type is Enum, so values of the different model enums share one dictionary.
    /// </summary>
    public static readonly IReadOnlyDictionary<Enum, string> MonitoringDevicesDictionary
        = new Dictionary<Enum, string>
        {
            { K6cmModels.CI2, Properties.Resources.K6CM_CI2M_DEST ?? "" },
            { K6cmModels.IS, Properties.Resources.K6CM_ISM_DEST ?? ""},
            { K6cmModels.VB, Properties.Resources.K6CM_VBM_DEST ?? "" },
            { K6pmModels.TH, Properties.Resources.K6PM_TH_DEST ?? "" },
            { K7ddModels.PQ, Properties.Resources.K7DD_PQ_DEST ?? "" },
            { K7geModels.MG, Properties.Resources.K7GE_MG_DEST ?? "" },
            { K7tmModels.TM, Properties.Resources.K7TM_A2_DEST ?? "" },
            { KmModels.PM, Properties.Resources.KM_PM_DEST ?? "" },
        };

    private readonly IProjectService projectService;

    bool IApplicationService.CanOperate => CanOperate();

    public MonitoringDeviceService(IProjectService projectService)
    {
        this.projectService = projectService;
    }

    bool IMonitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice,
        string propertyName, object? value)
    {
        return NeedCommunicationSettingsChangeConfirmation<T>(monitoringDevice, propertyName, value);
    }

    void IMonitoringDeviceService.ModifyCommunicationSettings<T>(IMonitoringDevice monitoringDevice,
        string propertyName, object? value)
    {
        if (!CanOperate())
        {
            return;
        }

        // The property is looked up on T, not on the runtime type of the device, so T must declare
        // propertyName. If it doesn't, propertyInfo is null, nothing is written, and the completed
        // flag below is still cleared.
        var propertyInfo = typeof(T).GetProperty(propertyName);
        // A QuantityParameter is updated in place only for an int value. Any other value goes to
        // the else branch and is assigned to the property itself.
        if (propertyInfo?.GetValue(monitoringDevice) is QuantityParameter quantityParameter && value is int intValue)
        {
            quantityParameter.SetValue(intValue);
        }
        else
        {
            propertyInfo?.SetValue(monitoringDevice, value);
        }
        // This method does not call WillBeModified, so the flag is cleared even when value equals
        // the current one.
        monitoringDevice.IsCommunicationSettingsCompleted = false;
    }

    bool IMonitoringDeviceService.NeedInitialSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice,
        string propertyName, object? value)
    {
        return NeedInitialSettingsChangeConfirmation<T>(monitoringDevice, propertyName, value);
    }

    void IMonitoringDeviceService.ModifyInitialSettings<T>(IMonitoringDevice monitoringDevice,
        string propertyName, object? value, Guid machineAndDeviceId)
    {
        // An unchanged value returns here and leaves all completion flags and data files
        // untouched.
        if (!CanOperate() || !WillBeModified<T>(monitoringDevice, propertyName, value))
        {
            return;
        }

        var propertyInfo = typeof(T).GetProperty(propertyName);
        if (propertyInfo?.GetValue(monitoringDevice) is QuantityParameter quantityParameter)
        {
            // Quantity parameters accept int or double. Any other value type leaves the parameter
            // unchanged, but the flags below are still cleared.
            if (value is int intValue)
            {
                quantityParameter.SetValue(intValue);
            }
            else if (value is double doubleValue)
            {
                quantityParameter.SetValue(doubleValue);
            }
        }
        else
        {
            propertyInfo?.SetValue(monitoringDevice, value);
        }

        // The flag is read before it is cleared because the delete request below depends on
        // whether initial settings were completed before this change.
        bool isInitialSettingsCompleted = monitoringDevice.IsInitialSettingsCompleted;
        monitoringDevice.IsInitialSettingsCompleted = false;
        // Trigger settings are reset for every change except AlarmPolarity, AlarmOutputLevel or
        // UseRunningTime on a K7tm. For example, changing AlarmPolarity on a K7tm keeps
        // IsTriggerSettingsCompleted as it was, while a property of that name on any other device
        // clears it.
        if (!(monitoringDevice is K7tm)
            || !(propertyName == nameof(K7tm.AlarmPolarity)
            || propertyName == nameof(K7tm.AlarmOutputLevel)
            || propertyName == nameof(K7tm.UseRunningTime)))
        {
            monitoringDevice.IsTriggerSettingsCompleted = false;
        }
        monitoringDevice.IsAlarmSettingsCompleted = false;

        // This runs only if initial settings were completed before the change. Any such change on
        // a K7dd requests deletion of the device's data files, a Km does so only for
        // PhaseAndWireType or the circuit B, C and D switches, and other devices raise no request.
        if (isInitialSettingsCompleted)
        {
            if (monitoringDevice is K7dd)
            {
                projectService.RaiseDataFileDeleteRequest(machineAndDeviceId);
            }
            else if (monitoringDevice is Km)
            {
                if (propertyName == nameof(Km.PhaseAndWireType)
                    || propertyName == nameof(Km.CircuitBOnOff)
                    || propertyName == nameof(Km.CircuitCOnOff)
                    || propertyName == nameof(Km.CircuitDOnOff))
                {
                    projectService.RaiseDataFileDeleteRequest(machineAndDeviceId);
                }
            }
        }
    }

    bool IMonitoringDeviceService.NeedTriggerSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice,
        string propertyName, object? value)
    {
        return NeedTriggerSettingsChangeConfirmation<T>(monitoringDevice, propertyName, value);
    }

    void IMonitoringDeviceService.ModifyTriggerSettings<T>(IMonitoringDevice monitoringDevice, string propertyName,
        object? value)
    {
        if (!CanOperate() || !WillBeModified<T>(monitoringDevice, propertyName, value))
        {
            return;
        }

        var propertyInfo = typeof(T).GetProperty(propertyName);
        if (propertyInfo?.GetValue(monitoringDevice) is QuantityParameter quantityParameter)
        {
            if (value is int intValue)
            {
                quantityParameter.SetValue(intValue);
            }
            else if (value is double doubleValue)
            {
                quantityParameter.SetValue(doubleValue);
            }
        }
        else
        {
            propertyInfo?.SetValue(monitoringDevice, value);
        }

        // ConversionDisplayUnits on a Km keeps trigger settings completed; every other change, on
        // any device, clears the flag.
        if (!(monitoringDevice is Km) || !(propertyName == nameof(Km.ConversionDisplayUnits)))
        {
            monitoringDevice.IsTriggerSettingsCompleted = false;
        }
    }

    bool IMonitoringDeviceService.NeedInitialSettingsChangeConfirmationObject<T>(IMonitoringDevice monitoringDevice
        , string propertyName, object? value, object? obj)
    {
        // Compares against the property on obj, not on the device, but the completed flag is read
        // from the device.
        return monitoringDevice.IsInitialSettingsCompleted && WillBeModifiedObject<T>(obj, propertyName, value);
    }

    void IMonitoringDeviceService.ModifyInitialSettingsObject<T>(IMonitoringDevice monitoringDevice,
        string propertyName, object? value, Guid machineAndDeviceId,
        object? obj, string? setMethodName, Type? valueType)
    {
        if (!CanOperate() || !WillBeModifiedObject<T>(obj, propertyName, value))
        {
            return;
        }

        SetValueObject<T>(obj, propertyName, value, setMethodName, valueType);

        // Unlike ModifyInitialSettings, every change here clears trigger settings, and only a K7dd
        // raises a delete request.
        bool isInitialSettingsCompleted = monitoringDevice.IsInitialSettingsCompleted;
        monitoringDevice.IsInitialSettingsCompleted = false;
        monitoringDevice.IsTriggerSettingsCompleted = false;
        monitoringDevice.IsAlarmSettingsCompleted = false;

        if (isInitialSettingsCompleted && monitoringDevice is K7dd)
        {
            projectService.RaiseDataFileDeleteRequest(machineAndDeviceId);
        }
    }

    bool IMonitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject<T>(IMonitoringDevice monitoringDevice
        , string propertyName, object? value, object? obj)
    {
        return monitoringDevice.IsTriggerSettingsCompleted && WillBeModifiedObject<T>(obj, propertyName, value);
    }

    void IMonitoringDeviceService.ModifyTriggerSettingsObject<T>(IMonitoringDevice monitoringDevice,
        string propertyName, object? value,
        object? obj, string? setMethodName, Type? valueType)
    {
        // There is no WillBeModifiedObject check on this path, so the trigger flag is cleared even
        // for an unchanged value.
        if (!CanOperate())
        {
            return;
        }

        SetValueObject<T>(obj, propertyName, value, setMethodName, valueType);
        monitoringDevice.IsTriggerSettingsCompleted = false;
    }

    /// <summary>
    /// Builds the project folder, then the machine id, then SensorNN with a two-digit number; for
    /// example, sensor 3 gives Sensor03. Any device that is not a K6pm throws ArgumentException.
    /// </summary>
    string IMonitoringDeviceService.GetK6pmSensorFolderPath(IMonitoringDevice monitoringDevice, int sensorNumber)
    {
        if (!(monitoringDevice is K6pm))
        {
            throw new ArgumentException("this method is only for K6PM");
        }
        var machineId = projectService.Project.MachineAndMonitoringDevices
            .GetMachineId(monitoringDevice);
        return Path.Combine(projectService.Project.FolderPath
            , machineId.ToString(), $"Sensor{sensorNumber:d2}");
    }

    private bool CanOperate()
    {
        return true;
    }

    private static bool NeedCommunicationSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice
        , string propertyName, object? value)
    {
        return monitoringDevice.IsCommunicationSettingsCompleted
            && WillBeModified<T>(monitoringDevice, propertyName, value);
    }

    private static bool NeedInitialSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice
        , string propertyName, object? value)
    {
        return monitoringDevice.IsInitialSettingsCompleted
            && WillBeModified<T>(monitoringDevice, propertyName, value);
    }

    private static bool NeedTriggerSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice
        , string propertyName, object? value)
    {
        return monitoringDevice.IsTriggerSettingsCompleted
            && WillBeModified<T>(monitoringDevice, propertyName, value);
    }

    /// <summary>
    /// For a QuantityParameter, an int is compared with Value and a double with ValueAsDecimal, so
    /// a parameter holding 5 with value 5 gives false. Any other case falls to object.Equals, which
    /// treats boxed values of different types, such as int 5 against long 5, as different.
    /// </summary>
    private static bool WillBeModified<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value)
    {
        object? beforeValue = typeof(T).GetProperty(propertyName)?.GetValue(monitoringDevice);
        if (beforeValue is QuantityParameter quantityParameter)
        {
            if (value is int intValue)
            {
                return quantityParameter.Value != intValue;
            }
            else if (value is double doubleValue)
            {
                return quantityParameter.ValueAsDecimal != doubleValue;
            }
        }
        return !object.Equals(beforeValue, value);
    }

    /// <summary>
    /// With a setter name, invokes the public method on T whose single parameter has type
    /// valueType, passing value. Nothing happens when obj or valueType is null or no such method
    /// exists. Without a setter name, the property on obj is assigned directly.
    /// </summary>
    private static void SetValueObject<T>(object? obj, string propertyName, object? value,
        string? setMethodName = null, Type? valueType = null)
    {
        if (setMethodName is not null)
        {
            if (obj is not null && valueType is not null)
            {
                var methodInfo = typeof(T).GetMethod(setMethodName, [valueType]);
                if (methodInfo is null)
                {
                    return;
                }
                methodInfo.Invoke(obj, [value]);
            }
        }
        else
        {
            typeof(T).GetProperty(propertyName)?.SetValue(obj, value);
        }
    }

    /// <summary>
    /// There is no QuantityParameter handling here. A property that T does not declare gives null
    /// as the current value, so any non-null value counts as a change.
    /// </summary>
    private static bool WillBeModifiedObject<T>(object? obj, string propertyName, object? value)
    {
        return !object.Equals(typeof(T).GetProperty(propertyName)?.GetValue(obj), value);
    }
}
