using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using Xunit;

namespace DDTool.Tests.Communication;

/// <summary>Logging jobs (34, 35): the logging targets chosen, then every model logged from the stand-ins and saved.</summary>
public sealed class LoggingJobsTests : StandInTests
{
    /// <summary>Whether a data line holds the value, in the named column where one is given.</summary>
    private static bool HasCell(string file, double expected, string? column = null)
    {
        var lines = File.ReadAllLines(file);
        var index = column is null ? -1 : Array.IndexOf(lines[1].Split(','), column);
        return lines.Skip(2).Select(line => line.Split(','))
            .Any(cells => cells.Where((cell, i) => column is null || i == index).Any(cell => double.TryParse(cell, out var value) && value == expected));
    }

    [Fact]
    public async Task ChosenTargetsAreLoggedForEveryModelAndSaved()
    {
        using var program = new TestProgram(modbus);
        var k7ddEntry = program.AddMachine("Press", new K7dd(), StartStandIn("K7DD"));
        var kmEntry = program.AddMachine("Panel", new Km(), StartStandIn("KM"));
        var others = new[] { ("Motor", (IMonitoringDevice)new K6cm(), "K6CM"), ("Oven", new K6pm(), "K6PM"), ("Gear", new K7ge(), "K7GE"), ("Heater", new K7tm(), "K7TM") }
            .Select(x => program.AddMachine(x.Item1, x.Item2, StartStandIn(x.Item3))).ToList();

        // Job 34: the K7DD logs its current's RMS value only.
        var k7dd = (K7dd)k7ddEntry.MonitoringDevice;
        var iRms = K7ddFeaturesSource.GetCurrentFeatures(k7dd.WiringMethod).First(x => x.Id == 6 && x.Symbol.ChannelIndex == 1);
        program.Logging.UpdateLoggingTargetFeatures(k7ddEntry.LoggingInfo, k7dd, Array.Empty<IFeatures>(), [iRms], Array.Empty<IFeatures>());
        Assert.Equal([iRms.Symbol], k7dd.LoggingTargetFeatures.Select(x => x.Features.Symbol));
        // The K6PM logs its registered sensor.
        ((K6pm)others[1].MonitoringDevice).LoggingTargetFeaturesInfo = [new K6pmSensorSource(1)];

        // Job 35: all six devices logged every second for a few seconds, stopped and saved.
        var devices = program.Project.Project.MachineAndMonitoringDevices.Items.Select(x => x.MonitoringDevice).ToList();
        program.Logging.PrepareBeforeLogging(devices);
        var loggings = devices.Select(device => program.Logging.StartLogging(device, TimeSpan.FromSeconds(1))).ToList();
        await Task.Delay(TimeSpan.FromSeconds(3));
        program.Logging.StopLogging();
        var results = await Task.WhenAll(loggings).WaitAsync(TimeSpan.FromSeconds(30));
        // A stop during the wait between two readings ends that wait with a cancellation.
        Assert.All(results, result => Assert.True(result.IsSucceeded || result.Option is TaskCanceledException, result.Option?.ToString()));
        program.Project.Save();

        var k7ddLog = Assert.Single(Directory.GetFiles(program.MachineFolder(k7ddEntry), "Logging_*.csv"));
        Assert.True(HasCell(k7ddLog, 150 / Math.Pow(10, k7dd.GetDecimalPlace(iRms))));
        var kmLog = Assert.Single(Directory.GetFiles(program.MachineFolder(kmEntry), "Logging_*.csv"));
        Assert.True(HasCell(kmLog, 3100 / Math.Pow(10, KmFeaturesSource.GetDecimalPlace(KmFeaturesSource.GetVoltageMeasurements(((Km)kmEntry.MonitoringDevice).PhaseAndWireType)[0]))));
        // The other four models' seeds hold a value each: K6CM 12.3, K6PM the monitoring mode status, K7GE 12.4, K7TM 12.5.
        var otherLogs = others.Select(entry => Assert.Single(Directory.GetFiles(program.MachineFolder(entry), "Logging_*.csv"))).ToList();
        Assert.True(HasCell(otherLogs[0], 12.3));
        Assert.True(HasCell(otherLogs[1], 1, "MonitoringMode"));
        Assert.True(HasCell(otherLogs[2], 12.4));
        Assert.True(HasCell(otherLogs[3], 12.5));
    }
}
