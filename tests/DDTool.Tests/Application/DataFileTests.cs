/*
 * Round-trips CSV data through a DataFileService built on a real CsvReader and CsvWriter, and each
 * test writes into its own temporary folder, which Dispose deletes with all its contents. One test
 * exports machine condition data and reads back its capture time and per-feature values. The other
 * exports minimum and maximum lists, loads them back as separate arrays, and checks that loading
 * from a folder without the file gives the default tuple.
 */
using DDTool.Application.DataFile;
using DDTool.Application.MachineConditionData;
using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using Xunit;

namespace DDTool.Tests.Application;

/// <summary>
/// The CSV files that the machine condition data jobs (31, 33) write are read back by the same service.
/// </summary>
public sealed class DataFileTests : IDisposable
{
    /// <summary>
    /// xUnit constructs a new instance for each test, so each test gets a fresh temporary folder.
    /// </summary>
    private readonly string location = Directory.CreateTempSubdirectory("ddtool-data").FullName;
    private readonly IDataFileService dataFileService = new DataFileService(new CsvReader(), new CsvWriter());

    public void Dispose() => Directory.Delete(location, true);

    private static LoggingParameter Parameter(string body, params double[] values)
    {
        // The feature uses body both as its name and as its symbol's first argument, and the given
        // values become Values in the order passed.
        return new LoggingParameter(new Features(body, new FeatureSymbol(body, string.Empty, string.Empty, 1))) { Values = [.. values] };
    }

    [Fact]
    public void MachineConditionDataFileIsReadBackWithItsCaptureTime()
    {
        var captureDateTime = new DateTime(2026, 12, 18, 10, 20, 30);
        var data = new MachineConditionData(captureDateTime, [Parameter("V", 1.5, 2.5, 3.5), Parameter("I", -0.25, 0, 12)]);

        dataFileService.ExportMachineConditionDataFile(location, data, MachineConditionDataClassifications.Normal);

        // Assert.Single also proves that the export wrote exactly one file into the folder.
        var file = Assert.Single(Directory.GetFiles(location));
        var (readCaptureDateTime, features) = dataFileService.ImportFeatureValues(file);
        Assert.Equal(captureDateTime, readCaptureDateTime);
        // Values come back as one list per parameter in the order given, with negatives and zero
        // intact.
        Assert.Equal([[1.5, 2.5, 3.5], [-0.25, 0, 12]], features);
    }

    [Fact]
    public void MinMaxValuesFileKeepsMinimumAndMaximumApart()
    {
        dataFileService.ExportMinMaxValuesFile(location, [1, -2.5], [10, 7.25], [new Features("A", new FeatureSymbol("A", "", "", 1)), new Features("B", new FeatureSymbol("B", "", "", 1))]);

        var (minValues, maxValues) = dataFileService.LoadMinMaxValuesFile(location);

        Assert.Equal([1, -2.5], minValues);
        Assert.Equal([10, 7.25], maxValues);
        // A folder that holds no MinMax file yields the default tuple rather than an exception.
        Assert.Equal(default, dataFileService.LoadMinMaxValuesFile(Path.Combine(location, "none")));
    }
}
