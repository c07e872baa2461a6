using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7DD;
using Xunit;

namespace DDTool.Tests.Communication;

/// <summary>Analysis jobs (31–33) on a K7DD machine, its data captured from the stand-in or read from files.</summary>
public sealed class AnalysisJobsTests : StandInTests
{
    private readonly TestProgram program;
    private readonly MachineAndMonitoringDevice entry;
    private readonly AbnormalCondition abnormal;
    private readonly System.Net.IPAddress address;

    public AnalysisJobsTests()
    {
        program = new TestProgram(modbus);
        address = StartStandIn("K7DD");
        entry = program.AddMachine("Press", new K7dd(), address);
        program.Machines.AddAbnormalCondition(entry.Machine.Id, "Bearing", "Wear");
        abnormal = entry.Machine.AbnormalConditions.Items.Single(x => x.PartsName == "Bearing");
    }

    public override void Dispose()
    {
        program.Dispose();
        base.Dispose();
    }

    private string AbnormalFolder => program.Project.Project.GetAbnormalFolderPath(entry.Machine.Id, abnormal.Id);

    private async Task<List<List<short>>> CaptureFeatures()
    {
        var model = await CaptureAsync(new K7ddCommunicationService(modbus), address, LogTypes.Features,
            K7ddFeaturesIndex.GetFeaturesChannelIndexes(((K7dd)entry.MonitoringDevice).WiringMethod));
        return model.Data.Values.ToList();
    }

    /// <summary>Writes a copy of a machine condition data file with every value doubled, as data of an abnormal machine.</summary>
    private string Doubled(string file)
    {
        var lines = File.ReadAllLines(file);
        var doubled = lines.Take(2).Concat(lines.Skip(2).Select(line => string.Join(",", line.Split(',').Select(v => (double.Parse(v) * 2).ToString()))));
        var path = Path.Combine(program.Location, Path.GetFileName(file).Replace("Normal_", "Abnormal_"));
        File.WriteAllLines(path, doubled);
        return path;
    }

    /// <summary>Normal data from the device, abnormal data from a file of doubled values; the analysis runs on both.</summary>
    private async Task<string> RegisterNormalFromDeviceAndAbnormalFromFile()
    {
        program.MachineConditionData.RegisterNormalData(entry.Id, await CaptureFeatures(), DateTime.Now);
        var normalFile = Assert.Single(Directory.GetFiles(program.MachineFolder(entry), "Normal_*.csv"));
        var abnormalFile = Doubled(normalFile);
        program.MachineConditionData.RegisterAbnormalDataFromFile(entry.Id, abnormal.Id, abnormalFile);
        return abnormalFile;
    }

    /// <summary>The user's selection on the features selection page: the three features with the highest scores.</summary>
    private List<FeaturesAnalysisResult> SelectBestFeatures()
    {
        var best = abnormal.FeaturesAnalysisResults.Items.Where(x => x.Score > 0).OrderByDescending(x => x.Score).Take(3).ToList();
        best.ForEach(x => x.IsSelected = true);
        return best;
    }

    /// <summary>Job 31: normal and abnormal data registered into their files, then unregistered.</summary>
    [Fact]
    public async Task MachineConditionDataIsRegisteredAndUnregistered()
    {
        await RegisterNormalFromDeviceAndAbnormalFromFile();

        Assert.True(entry.Machine.IsNormalDataRegistered);
        Assert.True(abnormal.IsAbnormalDataRegistered);
        Assert.Single(Directory.GetFiles(AbnormalFolder, "Abnormal_*.csv"));

        // A capture of the wrong shape leaves the registered data as it is.
        program.MachineConditionData.RegisterNormalData(entry.Id, [[1, 2]], DateTime.Now);
        program.MachineConditionData.RegisterAbnormalData(entry.Id, abnormal.Id, [[1, 2]], DateTime.Now);
        Assert.True(entry.Machine.IsNormalDataRegistered);
        Assert.True(abnormal.IsAbnormalDataRegistered);

        // The files would go to the recycle bin, which only Windows offers; without them (each save writes them
        // again) the services clear the data.
        void DeleteDataFiles() => Directory.GetFiles(program.MachineFolder(entry), "*.csv", SearchOption.AllDirectories).ToList().ForEach(File.Delete);
        DeleteDataFiles();
        program.MachineConditionData.UnregisterAbnormalData(entry.Id, abnormal.Id);
        DeleteDataFiles();
        program.MachineConditionData.UnregisterNormalData(entry.Id);
        Assert.False(abnormal.IsAbnormalDataRegistered);
        Assert.False(entry.Machine.IsNormalDataRegistered);
    }

    /// <summary>A data file of the wrong shape is refused: nothing is registered.</summary>
    [Fact]
    public void DataFileOfTheWrongShapeIsRefused()
    {
        var path = Path.Combine(program.Location, "Normal_2026-1218-120000.csv");
        File.WriteAllLines(path, ["sep=,", "V_RMS_RS", "10", "11"]);

        program.MachineConditionData.RegisterNormalDataFromFile(entry.Id, path);

        Assert.False(entry.Machine.IsNormalDataRegistered);
        Assert.False(Directory.Exists(program.MachineFolder(entry)));
    }

    /// <summary>
    /// Job 32: with normal and abnormal data that differ, the analysis selects features whose thresholds lie between
    /// the normal and the abnormal values; finishing marks the steps completed.
    /// </summary>
    [Fact]
    public async Task FeaturesAreSelectedAndThresholdsCalculated()
    {
        await RegisterNormalFromDeviceAndAbnormalFromFile();

        var selected = SelectBestFeatures();
        Assert.NotEmpty(selected);
        Assert.All(selected, result =>
        {
            Assert.InRange(result.AdjustedAlarmThresholds.WarningLevel, result.NormalDataMin, result.AbnormalDataMax);
            Assert.InRange(result.AdjustedAlarmThresholds.CriticalLevel, result.NormalDataMin, result.AbnormalDataMax);
        });

        program.FeaturesAnalysis.CompleteFeaturesSelection(entry.Machine, abnormal.Id);
        program.FeaturesAnalysis.CompleteAlarmThresholdCalculation(entry.Machine, abnormal.Id);
        Assert.True(abnormal.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted);
    }

    /// <summary>
    /// Job 33: the device's memorized maximum and minimum values are read, stored in the abnormal condition's MinMax
    /// file and analysed against the normal data.
    /// </summary>
    [Fact]
    public async Task MemorizedMinMaxValuesAreRegistered()
    {
        program.MachineConditionData.RegisterNormalData(entry.Id, await CaptureFeatures(), DateTime.Now);
        var k7dd = (K7dd)entry.MonitoringDevice;
        IK7ddCommunicationService service = new K7ddCommunicationService(modbus);

        var read = await service.ReadMaxMinValues(address, 1, k7dd, Guid.NewGuid());
        Assert.True(read.IsSucceeded);
        var decimalPlace = k7dd.AllLoggingFeatures[0].DecimalPlace;
        Assert.Equal((100 / Math.Pow(10, decimalPlace), 10 / Math.Pow(10, decimalPlace)), (read.Option.maxValues![0], read.Option.minValues![0]));

        program.FeaturesAnalysis.RegisterValuesMemorizedInMonitoringDevice(abnormal, read.Option.minValues, read.Option.maxValues);
        Assert.True(File.Exists(program.FeaturesAnalysis.GetFilePathOfValuesMemorizedInMonitoringDevice(abnormal)));
        var result = abnormal.FeaturesAnalysisResults.Items[0];
        Assert.Equal((read.Option.minValues[0], read.Option.maxValues[0]), (result.AbnormalDataMin, result.AbnormalDataMax));
    }

    /// <summary>Job 33: an application setting file registered for the condition selects its feature and sets its thresholds.</summary>
    [Fact]
    public async Task ApplicationSettingFileIsRegistered()
    {
        program.MachineConditionData.RegisterNormalData(entry.Id, await CaptureFeatures(), DateTime.Now);
        var features = ((K7dd)entry.MonitoringDevice).AllFeatures[0];
        var path = Path.Combine(program.Location, "ApplicationSettingFile_Press.csv");
        File.WriteAllLines(path, ["FeaturesId,AlarmClassification,Logic,Warning,Critical", $"{K7ddFeaturesIndex.GetFeaturesIndex(features)},0,percent,10,20"]);

        program.FeaturesAnalysis.RegisterApplicationSettingFile(abnormal, path);

        var result = abnormal.FeaturesAnalysisResults.Items.Single(x => x.Features == features);
        Assert.True(result.IsSelected);
        Assert.Equal(result.NormalData!.Average() * 1.1, result.CalculatedAlarmThresholds.WarningLevel, 6);
    }

    /// <summary>
    /// Jobs 37–39: maintenance log entries from a file (like the abnormal data) and from the device (like the normal
    /// data) get their progress from the analysis, are written to the log file, and one is deleted.
    /// </summary>
    [Fact]
    public async Task MaintenanceLogEntriesAreAddedAndDeleted()
    {
        var abnormalFile = await RegisterNormalFromDeviceAndAbnormalFromFile();
        SelectBestFeatures();
        program.FeaturesAnalysis.CompleteFeaturesSelection(entry.Machine, abnormal.Id);
        program.FeaturesAnalysis.CompleteAlarmThresholdCalculation(entry.Machine, abnormal.Id);

        // The file was captured first (its name holds the time), the device's data now.
        program.MaintenanceLog.CreateLogFromFile(entry.Id, abnormalFile);
        program.MaintenanceLog.CreateLog(entry.Id, await CaptureFeatures(), DateTime.Now);

        DigitalMaintenanceLog Log() => Assert.Single(entry.Machine.DigitalMaintenanceLogs.Items, x => x.AbnormalConditionId == abnormal.Id);
        var logFile = Assert.Single(Directory.GetFiles(AbnormalFolder, "DigitalMaintenanceLog*.csv"));
        void AssertTwoEntries()
        {
            Assert.Equal(2, Log().CaptureDateTimes.Count);
            Assert.Equal(3 + 2, File.ReadAllLines(logFile).Length);  // three header lines, then one line an entry
        }
        AssertTwoEntries();
        Assert.True(Log().Progresses[0] > Log().Progresses[1]);  // the abnormal-like entry is further on

        // A second condition's data leaves the first condition's log as it was; registering the first condition's
        // data again replaces its log (the old file would go to the recycle bin).
        program.Machines.AddAbnormalCondition(entry.Machine.Id, "Motor", "Heat");
        var second = entry.Machine.AbnormalConditions.Items.Single(x => x.PartsName == "Motor");
        program.MachineConditionData.RegisterAbnormalDataFromFile(entry.Id, second.Id, abnormalFile);
        AssertTwoEntries();
        File.Delete(logFile);
        program.MachineConditionData.RegisterAbnormalDataFromFile(entry.Id, abnormal.Id, abnormalFile);
        AssertTwoEntries();
        var log = Log();

        // The entry's data and log files would go to the recycle bin, which only Windows offers; without them the entry
        // is removed before the entry's data file, which the save wrote again, is reached.
        void DeleteEntryFiles() => Directory.GetFiles(program.MachineFolder(entry), "*.csv", SearchOption.AllDirectories)
            .Where(f => Path.GetFileName(f).StartsWith("Current_") || Path.GetFileName(f).StartsWith("DigitalMaintenanceLog")).ToList().ForEach(File.Delete);
        var captureDateTime = log.CaptureDateTimes[0];
        DeleteEntryFiles();
        TestProgram.RunUpToRecycleBin(() => program.MaintenanceLog.DeleteLog(entry.Id, abnormal.Id, captureDateTime));
        Assert.Single(log.CaptureDateTimes);

        // Deleting that entry from every condition writes each log file again, also the one that no longer holds it.
        DeleteEntryFiles();
        TestProgram.RunUpToRecycleBin(() => program.MaintenanceLog.DeleteLog(entry.Id, null, captureDateTime));
        Assert.Equal(3 + 1, File.ReadAllLines(logFile).Length);
    }

    /// <summary>A feature without values in the registered data leaves the others' progress and change rates to the log.</summary>
    [Fact]
    public async Task MaintenanceLogGoesOnPastAFeatureWithoutValues()
    {
        var normal = await CaptureFeatures();
        normal[0].Clear();
        var doubled = normal.Select(values => values.Select(v => (short)(v * 2)).ToList()).ToList();
        program.MachineConditionData.RegisterNormalData(entry.Id, normal, DateTime.Now);
        program.MachineConditionData.RegisterAbnormalData(entry.Id, abnormal.Id, doubled, DateTime.Now.AddSeconds(1));

        program.MaintenanceLog.CreateLog(entry.Id, doubled, DateTime.Now.AddSeconds(2));

        var log = Assert.Single(entry.Machine.DigitalMaintenanceLogs.Items);
        Assert.True(Assert.Single(log.Progresses) > 0);
        Assert.All(log.MaintenanceStatistics.ChangeRateLogs, x => Assert.Single(x.ChangeRates!));
    }
}
