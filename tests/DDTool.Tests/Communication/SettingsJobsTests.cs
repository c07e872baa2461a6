using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Domain.MonitoringDevice.KM.Settings;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6CM.Settings;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using Xunit;

namespace DDTool.Tests.Communication;

/// <summary>Basic and alarm settings jobs (18–30) through the models' communication services against the stand-in.</summary>
public sealed class SettingsJobsTests : StandInTests
{
    /// <summary>Job 19: a raw "read holding registers" command gets the register values back as reply bytes.</summary>
    [Fact]
    public async Task OptionalRawCommandRepliesWithTheRegisterBytes()
    {
        var address = StartStandIn("K7DD");

        // The payload follows the Modbus read-holding-registers request layout: starting register
        // 0xC003 as two bytes, then a register count of 2 as two bytes.
        var reply = await modbus.SendAsync(address, 1, (byte)ModbusFunctionCodes.Read, [0xC0, 0x03, 0x00, 0x02], Guid.NewGuid());

        Assert.True(reply.IsSucceeded);
        // Under Modbus, the reply to this request ends with a byte count of 04 and then two 16-bit
        // registers. The hex text must therefore end in the registers 0x0001 and 0x0002 that the
        // K7DD seed holds at that address.
        Assert.EndsWith("040001" + "0002", reply.Option);
    }

    /// <summary>Job 20: initial settings written from one device object are read back into another, for each model.</summary>
    [Fact]
    public async Task InitialSettingsAreReadBackAsWritten()
    {
        var k7ddAddress = StartStandIn("K7DD");
        IK7ddCommunicationService k7ddService = new K7ddCommunicationService(modbus);
        var (k7dd, k7ddRead) = (new K7dd(), new K7dd());
        // Setting 120, which differs from a new object's value, makes the later equality show the
        // read came from the device and not from defaults.
        k7dd.ParameterCalculationCycle.SetValue(120);
        Assert.True((await k7ddService.WriteInitialSettings(k7ddAddress, 1, k7dd, Guid.NewGuid())).IsSucceeded);
        Assert.True((await k7ddService.ReadInitialSettings(k7ddAddress, 1, k7ddRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(120, k7ddRead.ParameterCalculationCycle.Value);

        var k7geAddress = StartStandIn("K7GE");
        IK7geCommunicationService k7geService = new K7geCommunicationService(modbus);
        var (k7ge, k7geRead) = (new K7ge(), new K7ge());
        // Only the K7 models' calls below take the slave address argument; the K6PM and K6CM calls
        // further down do not.
        k7ge.AlarmPolarity = DDTool.Domain.MonitoringDevice.K7GE.Settings.AlarmPolarity.AlarmPolarityNC;
        Assert.True((await k7geService.WriteInitialSettings(k7geAddress, 1, k7ge, Guid.NewGuid())).IsSucceeded);
        Assert.True((await k7geService.ReadInitialSettings(k7geAddress, 1, k7geRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(k7ge.AlarmPolarity, k7geRead.AlarmPolarity);

        var k7tmAddress = StartStandIn("K7TM");
        IK7tmCommunicationService k7tmService = new K7tmCommunicationService(modbus);
        var (k7tm, k7tmRead) = (new K7tm(), new K7tm());
        k7tm.AlarmPolarity = DDTool.Domain.MonitoringDevice.K7TM.Settings.AlarmPolarityRange.NormallyOpen;
        Assert.True((await k7tmService.WriteInitialSettings(k7tmAddress, 1, k7tm, Guid.NewGuid())).IsSucceeded);
        Assert.True((await k7tmService.ReadInitialSettings(k7tmAddress, 1, k7tmRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(k7tm.AlarmPolarity, k7tmRead.AlarmPolarity);

        var k6pmAddress = StartStandIn("K6PM");
        IK6pmCommunicationService k6pmService = new K6pmCommunicationService(modbus);
        var (k6pm, k6pmRead) = (new K6pm(), new K6pm());
        k6pm.CurrentAlarmLatch = DDTool.Domain.MonitoringDevice.K6PM.Settings.AlarmLatchRange.Off;
        Assert.True((await k6pmService.WriteInitialSettings(k6pmAddress, k6pm, Guid.NewGuid())).IsSucceeded);
        Assert.True((await k6pmService.ReadInitialSettings(k6pmAddress, k6pmRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(DDTool.Domain.MonitoringDevice.K6PM.Settings.AlarmLatchRange.Off, k6pmRead.CurrentAlarmLatch);
        // Checks that the type converter for the temperature unit enum gives the text "Fahrenheit"
        // for that member.
        Assert.Equal("Fahrenheit", System.ComponentModel.TypeDescriptor.GetConverter(typeof(DDTool.Domain.MonitoringDevice.K6PM.Settings.TemperatureUnitRange))
            .ConvertToString(DDTool.Domain.MonitoringDevice.K6PM.Settings.TemperatureUnitRange.Fahrenheit));

        var k6cmAddress = StartStandIn("K6CM");
        IK6cmCommunicationService k6cmService = new K6cmCommunicationService(modbus);
        // The K6CM order is reversed: read the seeded values first, then change one and write it
        // back.
        var k6cmRead = new K6cm();
        Assert.True((await k6cmService.ReadInitialSettings(k6cmAddress, k6cmRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(AlarmLatchRange.Disable, k6cmRead.CurrentAlarmLatch);  // as the seed holds it
        k6cmRead.CurrentAlarmLatch = AlarmLatchRange.Enable;
        Assert.True((await k6cmService.WriteInitialSettings(k6cmAddress, k6cmRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal((ushort)AlarmLatchRange.Enable, standIns[^1][0xFF, K6cmDataRange.Setting.Alarm.AlarmLatch]);
    }

    /// <summary>Job 20: choosing the initial setting a completed device already holds asks nothing and keeps it completed.</summary>
    [Fact]
    public void ChoosingTheHeldInitialSettingKeepsTheDeviceCompleted()
    {
        using var program = new TestProgram(modbus);
        // IsInitialSettingsCompleted is set up front so the test can check that choosing an
        // unchanged value leaves it set.
        var k7ge = new K7ge { IsInitialSettingsCompleted = true };
        // The loopback address is never contacted; these calls only touch the device object and
        // the project.
        var entry = program.AddMachine("Fan", k7ge, System.Net.IPAddress.Loopback);

        // Passing the value the device already holds must not ask for confirmation.
        Assert.False(program.MonitoringDevices.NeedInitialSettingsChangeConfirmation(k7ge, nameof(K7ge.AlarmPolarity), k7ge.AlarmPolarity));
        // Applying the same value again must not clear the completed flag.
        program.MonitoringDevices.ModifyInitialSettings(k7ge, nameof(K7ge.AlarmPolarity), k7ge.AlarmPolarity, entry.Id);
        Assert.True(k7ge.IsInitialSettingsCompleted);
    }

    /// <summary>Job 18: a new slave address for a completed device is confirmed first, then applied by the confirmation.</summary>
    [Fact]
    public void ConfirmedSlaveAddressIsApplied()
    {
        using var program = new TestProgram(modbus);
        var k7tm = new K7tm { IsCommunicationSettingsCompleted = true };
        program.AddMachine("Oven", k7tm, System.Net.IPAddress.Loopback);

        // The current slave address needs no confirmation, because nothing changes.
        Assert.False(program.MonitoringDevices.NeedCommunicationSettingsChangeConfirmation(k7tm, nameof(K7tm.SlaveAddress), k7tm.SlaveAddress.Value));
        // A different address on a device whose communication settings are completed needs
        // confirmation first.
        Assert.True(program.MonitoringDevices.NeedCommunicationSettingsChangeConfirmation(k7tm, nameof(K7tm.SlaveAddress), 5));
        // Applying the change sets the new address and clears IsCommunicationSettingsCompleted, as
        // the next two assertions check.
        program.MonitoringDevices.ModifyCommunicationSettings(k7tm, nameof(K7tm.SlaveAddress), 5);
        Assert.Equal(5, k7tm.SlaveAddress.Value);
        Assert.False(k7tm.IsCommunicationSettingsCompleted);
    }

    /// <summary>Jobs 21 and 22: KM measurements and alarm state as the stand-in holds them; optional settings read back as written.</summary>
    [Fact]
    public async Task KmMeasurementsAndOptionalSettings()
    {
        var address = StartStandIn("KM");
        IKmCommunicationService service = new KmCommunicationService(modbus);
        var km = new Km { IpAddress = address };
        var voltages = KmFeaturesSource.GetVoltageMeasurements(km.PhaseAndWireType);
        var cancelId = Guid.NewGuid();

        // ReadMeasurementsAndStatusKeepingConnection expects an open connection, so the test
        // connects first and disconnects with the same cancelId afterwards.
        Assert.True(await modbus.ConnectAsync(address, cancelId));
        var measured = await service.ReadMeasurementsAndStatusKeepingConnection(address, voltages, cancelId);
        modbus.Disconnect(address, cancelId);

        Assert.True(measured.IsSucceeded);
        var decimalPlace = KmFeaturesSource.GetDecimalPlace(voltages[0]);
        // V1 must start with the seeded raw 3100 scaled by the voltage's decimal place and
        // formatted with that many decimals, followed by a space. With one decimal place, 3100
        // gives "310.0 ".
        Assert.StartsWith(3100.ToDecimalValue(decimalPlace).ToString($"N{decimalPlace}") + " ", measured.Option!.Value.measurementsSource.V1);
        // The seed sets the memory error bit, so the status read must report it.
        Assert.True(measured.Option.Value.status.MemoryError);

        km.TariffOnOff = TariffOnOff.Off;
        // WriteOptionalSettingsWithoutConnectionOpen also needs the caller to open the connection
        // beforehand.
        Assert.True(await modbus.ConnectAsync(address, cancelId));
        Assert.True((await service.WriteOptionalSettingsWithoutConnectionOpen(km, cancelId)).IsSucceeded);
        modbus.Disconnect(address, cancelId);
        var read = new Km { IpAddress = address };
        Assert.True((await service.ReadOptionalSettings(read, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(TariffOnOff.Off, read.TariffOnOff);
    }

    /// <summary>
    /// Job 23: K7DD trigger settings read back as written, and trigger features captured from the device registered
    /// into the machine's Trigger_*.csv.
    /// </summary>
    [Fact]
    public async Task K7ddTriggerSettingsAndTriggerFeatures()
    {
        var address = StartStandIn("K7DD");
        IK7ddCommunicationService service = new K7ddCommunicationService(modbus);
        using var program = new TestProgram(modbus);
        // The machine is added through TestProgram so that trigger features can later be
        // registered under its id.
        var entry = program.AddMachine("Press", new K7dd(), address);
        var k7dd = (K7dd)entry.MonitoringDevice;

        k7dd.TriggerLevel.SetValue(12.5);
        Assert.True((await service.WriteTriggerSettings(address, 1, k7dd, Guid.NewGuid())).IsSucceeded);
        var read = new K7dd();
        Assert.True((await service.ReadTriggerSettings(address, 1, read, Guid.NewGuid())).IsSucceeded);
        // 12.5 is stored as 125, so TriggerLevel keeps one decimal place in its raw value.
        Assert.Equal(125, read.TriggerLevel.Value);

        // CaptureAsync runs the device's analog log capture on the trigger channels for the wiring
        // method, filling the model with the records.
        var model = await CaptureAsync(service, address, LogTypes.Analog, K7ddFeaturesIndex.GetTriggerFeaturesChannelIndexes(k7dd.WiringMethod));
        // Registering the captured values writes them into the machine's folder as a Trigger_*.csv
        // file, which must be the only one.
        program.MachineConditionData.RegisterTriggerFeatures(entry.Id, model.Data.Values.ToList());

        var file = Assert.Single(Directory.GetFiles(program.MachineFolder(entry), "Trigger_*.csv"));
        Assert.Contains(File.ReadAllLines(file), line => line.Split(',').Contains("100"));
    }

    /// <summary>Job 24: K6CM and K7GE trigger settings read back as written.</summary>
    [Fact]
    public async Task K6cmAndK7geTriggerSettings()
    {
        var k6cmAddress = StartStandIn("K6CM");
        IK6cmCommunicationService k6cmService = new K6cmCommunicationService(modbus);
        var (k6cm, k6cmRead) = (new K6cm(), new K6cm());
        k6cm.DelayCount.SetValue(1.5);
        Assert.True((await k6cmService.WriteTriggerSettings(k6cmAddress, k6cm, Guid.NewGuid())).IsSucceeded);
        Assert.True((await k6cmService.ReadTriggerSettings(k6cmAddress, k6cmRead, Guid.NewGuid())).IsSucceeded);
        // 1.5 is stored as 15, so DelayCount keeps one decimal place in its raw value.
        Assert.Equal(15, k6cmRead.DelayCount.Value);

        var k7geAddress = StartStandIn("K7GE");
        IK7geCommunicationService k7geService = new K7geCommunicationService(modbus);
        var (k7ge, k7geRead) = (new K7ge(), new K7ge());
        // Adding one to the default makes the written value differ from the default that k7geRead
        // starts with.
        k7ge.MotorStopWatingTime.SetValue(k7ge.MotorStopWatingTime.Value + 1);
        Assert.True((await k7geService.WriteTriggerSettings(k7geAddress, 1, k7ge, Guid.NewGuid())).IsSucceeded);
        Assert.True((await k7geService.ReadTriggerSettings(k7geAddress, 1, k7geRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(k7ge.MotorStopWatingTime.Value, k7geRead.MotorStopWatingTime.Value);
    }

    /// <summary>Jobs 25 and 30: the K6PM sensors' statuses, and a sensor's thresholds as seeded, then read back as written.</summary>
    [Fact]
    public async Task K6pmSensorsAndThresholds()
    {
        var address = StartStandIn("K6PM");
        IK6pmCommunicationService service = new K6pmCommunicationService(modbus);
        // The threshold calls act on the sensor named by CurrentSensorNo, here "01".
        var k6pm = new K6pm { IpAddress = address, CurrentSensorNo = "01" };

        var statuses = await service.ReadStatus(k6pm, Guid.NewGuid());
        Assert.True(statuses.IsSucceeded);
        // One status is expected per entry in DeviceInfoList.
        Assert.Equal(k6pm.DeviceInfoList.Count, statuses.Option.Count);

        var threshold = (await service.ReadThreshold(k6pm, Guid.NewGuid())).Option!;
        // The seed gives this sensor a warning of 800 and a caution of 1000.
        Assert.Equal((800, 1000), ((int)threshold.SensorThreshold.Warning, (int)threshold.SensorThreshold.Caution));
        threshold.SensorThreshold.Caution = 900;
        // Only the caution level changes, to 900, so the next read must return 900 where the seed
        // had 1000.
        Assert.True((await service.WriteThreshold(threshold, k6pm, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(900, (int)(await service.ReadThreshold(k6pm, Guid.NewGuid())).Option!.SensorThreshold.Caution);
    }

    /// <summary>
    /// Job 27: K7DD alarm thresholds made from the defaults, two of them merged (upper alarms keep the lower levels),
    /// written, and restored from the device after local edits.
    /// </summary>
    [Fact]
    public async Task K7ddAlarmThresholds()
    {
        var address = StartStandIn("K7DD");
        IK7ddCommunicationService service = new K7ddCommunicationService(modbus);
        using var program = new TestProgram(modbus);
        var k7dd = new K7dd();
        // Builds AlarmInfos from the default thresholds of the wiring method's voltage, current
        // and other features.
        program.AlarmSettings.CreateAlarmInfosByDefaultAlarmThresholds(k7dd,
            K7ddFeaturesSource.GetVoltageFeatures(k7dd.WiringMethod), K7ddFeaturesSource.GetCurrentFeatures(k7dd.WiringMethod), K7ddFeaturesSource.GetOtherFeatures(k7dd.WiringMethod));
        Assert.NotEmpty(k7dd.AlarmInfos);

        var first = k7dd.AlarmInfos[0];
        // stricter copies the first alarm with both levels one lower, for example 100 and 120
        // become 99 and 119.
        var stricter = new AlarmInfo(first, first.AlarmThresholds.WarningLevel - 1, first.AlarmThresholds.CriticalLevel - 1);
        // Marge must keep the lower warning and critical levels of the two, which are stricter's
        // levels.
        var merged = program.AlarmSettings.Marge([first, stricter]);
        Assert.Equal((stricter.AlarmThresholds.WarningLevel, stricter.AlarmThresholds.CriticalLevel), (merged.AlarmThresholds.WarningLevel, merged.AlarmThresholds.CriticalLevel));

        // Keeps the thresholds as written, so they can be compared after the device read.
        var written = k7dd.AlarmInfos.Select(x => (x.AlarmThresholds.WarningLevel, x.AlarmThresholds.CriticalLevel)).ToList();
        Assert.True((await service.WriteAlarmSettings(address, 1, k7dd, Guid.NewGuid())).IsSucceeded);
        // Overwrites every critical level locally, so only a read from the device can bring back
        // the written values.
        foreach (var info in k7dd.AlarmInfos) info.AlarmThresholds.CriticalLevel = info.AlarmThresholds.WarningLevel;
        Assert.True((await service.ReadAlarmSettings(address, 1, k7dd, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(written, k7dd.AlarmInfos.Select(x => (x.AlarmThresholds.WarningLevel, x.AlarmThresholds.CriticalLevel)));
    }

    /// <summary>Jobs 28 and 29: K6CM, K7GE and K7TM alarm settings read back as written.</summary>
    [Fact]
    public async Task K6cmK7geK7tmAlarmSettings()
    {
        var k6cmAddress = StartStandIn("K6CM");
        IK6cmCommunicationService k6cmService = new K6cmCommunicationService(modbus);
        var (k6cm, k6cmRead) = (new K6cm(), new K6cm());
        // Each model's alarm value is raised by one from its default, so the fresh read object can
        // only match by reading the device.
        k6cm.CurrentFailureWarning.SetValue(k6cm.CurrentFailureWarning.Value + 1);
        Assert.True((await k6cmService.WriteAlarmSettings(k6cmAddress, k6cm, Guid.NewGuid())).IsSucceeded);
        Assert.True((await k6cmService.ReadAlarmSettings(k6cmAddress, k6cmRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(k6cm.CurrentFailureWarning.Value, k6cmRead.CurrentFailureWarning.Value);

        var k7geAddress = StartStandIn("K7GE");
        IK7geCommunicationService k7geService = new K7geCommunicationService(modbus);
        var (k7ge, k7geRead) = (new K7ge(), new K7ge());
        k7ge.AlarmValue1.SetValue(k7ge.AlarmValue1.Value + 1);
        Assert.True((await k7geService.WriteAlarmSettings(k7geAddress, 1, k7ge, Guid.NewGuid())).IsSucceeded);
        Assert.True((await k7geService.ReadAlarmSettings(k7geAddress, 1, k7geRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(k7ge.AlarmValue1.Value, k7geRead.AlarmValue1.Value);

        var k7tmAddress = StartStandIn("K7TM");
        IK7tmCommunicationService k7tmService = new K7tmCommunicationService(modbus);
        var (k7tm, k7tmRead) = (new K7tm(), new K7tm());
        // warning refers to the first channel's parameter object in k7tm, so SetValue below
        // changes what WriteAlarmSettings sends.
        var warning = k7tm.ChannelParameters[0].HeaterDeteriorationAlarmValue_Warning;
        warning.SetValue(warning.Value + 1);
        Assert.True((await k7tmService.WriteAlarmSettings(k7tmAddress, 1, k7tm, Guid.NewGuid())).IsSucceeded);
        Assert.True((await k7tmService.ReadAlarmSettings(k7tmAddress, 1, k7tmRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(warning.Value, k7tmRead.ChannelParameters[0].HeaterDeteriorationAlarmValue_Warning.Value);
    }
}
