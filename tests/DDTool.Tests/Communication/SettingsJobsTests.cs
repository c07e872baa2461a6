using DDTool.Domain.Communication;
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

        var reply = await modbus.SendAsync(address, 1, (byte)ModbusFunctionCodes.Read, [0xC0, 0x03, 0x00, 0x02], Guid.NewGuid());

        Assert.True(reply.IsSucceeded);
        Assert.EndsWith("040001" + "0002", reply.Option);
    }

    /// <summary>Job 20: initial settings written from one device object are read back into another, for each model.</summary>
    [Fact]
    public async Task InitialSettingsAreReadBackAsWritten()
    {
        var k7ddAddress = StartStandIn("K7DD");
        IK7ddCommunicationService k7ddService = new K7ddCommunicationService(modbus);
        var (k7dd, k7ddRead) = (new K7dd(), new K7dd());
        k7dd.ParameterCalculationCycle.SetValue(120);
        Assert.True((await k7ddService.WriteInitialSettings(k7ddAddress, 1, k7dd, Guid.NewGuid())).IsSucceeded);
        Assert.True((await k7ddService.ReadInitialSettings(k7ddAddress, 1, k7ddRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(120, k7ddRead.ParameterCalculationCycle.Value);

        var k7geAddress = StartStandIn("K7GE");
        IK7geCommunicationService k7geService = new K7geCommunicationService(modbus);
        var (k7ge, k7geRead) = (new K7ge(), new K7ge());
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

        var k6cmAddress = StartStandIn("K6CM");
        IK6cmCommunicationService k6cmService = new K6cmCommunicationService(modbus);
        var k6cmRead = new K6cm();
        Assert.True((await k6cmService.ReadInitialSettings(k6cmAddress, k6cmRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal(AlarmLatchRange.Disable, k6cmRead.CurrentAlarmLatch);  // as the seed holds it
        k6cmRead.CurrentAlarmLatch = AlarmLatchRange.Enable;
        Assert.True((await k6cmService.WriteInitialSettings(k6cmAddress, k6cmRead, Guid.NewGuid())).IsSucceeded);
        Assert.Equal((ushort)AlarmLatchRange.Enable, standIns[^1][0xFF, K6cmDataRange.Setting.Alarm.AlarmLatch]);
    }
}
