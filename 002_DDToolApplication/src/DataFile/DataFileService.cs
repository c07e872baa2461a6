/*
 * Reads and writes the CSV data files used by the monitoring tool: trigger feature values, machine
 * condition data, min/max values, a maintenance log and device logging files. Reads go through the
 * injected csvReader, skip a fixed number of header lines, parse the rest into a numeric grid and
 * reshape it into lists that are copied into caller-owned domain objects. Writes build a file name
 * inside a target directory and hand off to CSV export helpers or csvWriter. Load methods return
 * default, or leave their target untouched, when the file is missing, empty, or its column count
 * disagrees with the target. Many interface members are explicit implementations that forward to
 * same-named instance members.
 */
namespace DDTool.Application.DataFile;

using System.Globalization;
using System.IO;
using DDTool.Application.Common.Interface;
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.MachineConditionData;
using DDTool.Domain.Analysis;
using DDTool.Domain.DigitalMaintenanceLog;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using DeviceStatus = DDTool.Domain.MonitoringDevice.K7DD.DeviceStatus;
using MeasureStatus = DDTool.Domain.MonitoringDevice.K7DD.MeasureStatus;

/// <summary>
/// データファイル機能を提供する機能です。
/// </summary>
public partial class DataFileService(
    ICsvReader csvReader,
    ICsvWriter csvWriter) : IDataFileService
{
    /// <summary>
    /// Exposes the class's own CanOperate check through the IApplicationService interface.
    /// </summary>
    bool IApplicationService.CanOperate => CanOperate();

    /// <summary>
    /// Opens a file or folder in Windows Explorer. When withSelection is true the /select switch
    /// highlights the item inside its parent folder. An empty path, or a path that is neither a
    /// file nor a directory, does nothing. Any exception from starting the process is swallowed, so
    /// the caller gets no failure signal.
    /// </summary>
    void IDataFileService.OpenFileOnWindowsExplorer(string path, bool withSelection)
    {
        try
        {
            if (string.IsNullOrEmpty(path)
                || (!File.Exists(path) && !Directory.Exists(path)))
            {
                return;
            }

            // Double quotes are removed from the path and the result is wrapped in one pair, so a
            // path with spaces reaches explorer.exe as a single argument; C:\a b\c.csv becomes
            // "C:\a b\c.csv".
            var quotedPath = $"\"{path.Replace("\"", string.Empty)}\"";
            if (withSelection)
            {
                // The /select, switch is joined to the quoted path with no space between them.
                System.Diagnostics.Process.Start("explorer.exe", $"/select,{quotedPath}");
            }
            else
            {
                System.Diagnostics.Process.Start("explorer.exe", quotedPath);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// トリガ特徴量値データをインポートします。
    /// </summary>
    /// <param name="filePath">トリガ特徴量値ファイルパス。</param>
    /// <returns>(取込日時, チャンネルリスト, 特徴量リスト)。</returns>
    (DateTime CaptureDateTime, List<int> Channels, List<List<double>> Features) IDataFileService.ImportTriggerFeatureValues(
        string filePath)
    {
        // The capture time comes from the file name, not the content. A name that does not parse
        // returns the default tuple (DateTime.MinValue, null, null) without reading the file.
        if (!TryParseMachineConditionDataFileName(filePath, out var dateTime))
        {
            return default;
        }

        var texts = csvReader.ReadLines(filePath);

        if (texts is null ||
            texts.Count == 0)
        {
            return default;
        }

        // The first two text lines are treated as headers and kept out of the numeric grid.
        const int headerCount = 2;
        List<List<double>> numericalValuesList = ConvertToColumnBaseData(GetNumericalData(texts, headerCount));

        if (!numericalValuesList.Any())
        {
            return default;
        }

        // The first converted list holds channel numbers, cast to int by truncation (3.0 gives 3,
        // 2.9 gives 2). The remaining lists are the features, so a file with one channel list and
        // four more lists returns four feature lists.
        var channels = numericalValuesList.First().Select(x => (int)x).ToList();
        var features = numericalValuesList.Skip(1).ToList();

        return (dateTime, channels, features);
    }

    /// <summary>
    /// トリガー特徴量ファイル出力を行います。
    /// </summary>
    /// <param name="fileLocation">出力ディレクトリ。</param>
    /// <param name="captureDateTime">取得日時。</param>
    /// <param name="outerTriggerSignal">外部トリガデータ。</param>
    /// <param name="parameters">LoggingParameter データ。</param>
    void IDataFileService.ExportTriggerFeaturesFile(
        string fileLocation, DateTime? captureDateTime, IReadOnlyList<int> outerTriggerSignal, IReadOnlyList<LoggingParameter> parameters)
    {
        // CreateDirectory also creates any missing parent folders, so a nested output path works
        // on first use.
        if (!Directory.Exists(fileLocation))
        {
            Directory.CreateDirectory(fileLocation);
        }

        var filePath = Path.Combine(fileLocation, CreateTriggerFeaturesFileName(captureDateTime));
        // An existing file with the same name, which means the same capture time, is kept and
        // nothing is written, so repeating an export for one capture time has no effect.
        if (File.Exists(filePath))
        {
            return;
        }

        this.ExportTriggerDataAsCsv(filePath, outerTriggerSignal, parameters);
    }

    /// <summary>
    /// トリガ特徴量ファイルから名前と値を読み込みます。
    /// </summary>
    /// <param name="filePath">トリガ特徴量ファイルパス。</param>
    /// <returns>(チャンネルリスト, 特徴量リスト)。</returns>
    (List<int> Channels, List<List<double>> Features) IDataFileService.LoadTriggerFeaturesValues(string filePath)
    {
        // ファイル読み込み
        var texts = csvReader.ReadLines(filePath);

        // Parses the file the same way as ImportTriggerFeatureValues but skips the file-name time
        // check, so any path can be read and no capture time is returned.
        if (texts is null ||
            texts.Count == 0)
        {
            return default;
        }

        // ２次元配列として取得
        const int headerCount = 2;
        List<List<double>> numericalValuesList = ConvertToColumnBaseData(GetNumericalData(texts, headerCount));

        if (!numericalValuesList.Any())
        {
            return default;
        }

        var channels = numericalValuesList.First().Select(x => (int)x).ToList();
        var features = numericalValuesList.Skip(1).ToList();

        return (channels, features);
    }

    /// <summary>
    /// 監視機能トリガによるトリガ特徴量ファイルを削除を行います。
    /// </summary>
    /// <param name="machineFolderPath">機番フォルダパス。</param>
    void IDataFileService.DeleteTriggerFeaturesFiles(string machineFolderPath)
    {
        if (!Directory.Exists(machineFolderPath))
        {
            return;
        }

        // Only names that start with the trigger-features header and end in the data extension
        // match; other files in the machine folder are left in place.
        var targetFiles = Directory.GetFiles(machineFolderPath, $"{triggerFeaturesDataFileNameHeader}*.{dataFileExtension}");
        foreach (var file in targetFiles)
        {
            DeleteFile(file);
        }
    }

    /// <summary>
    /// 特徴量値データをインポートします。
    /// </summary>
    /// <param name="filePath">特徴量値ファイルパス。</param>
    /// <returns>(取込日時, 特徴量リスト)。</returns>
    (DateTime CaptureDateTime, List<List<double>> Features) IDataFileService.ImportFeatureValues(string filePath)
    {
        // Like the trigger import, the capture time must parse from the file name before the file
        // is read.
        if (!TryParseMachineConditionDataFileName(filePath, out var dateTime))
        {
            return default;
        }

        var texts = csvReader.ReadLines(filePath);

        if (texts is null ||
            texts.Count == 0)
        {
            return default;
        }

        const int headerCount = 2;
        // Unlike the trigger import, no channel list is split off and no emptiness check is made,
        // so every converted list is returned as a feature list.
        double[,] values = GetNumericalData(texts, headerCount);
        return (dateTime, ConvertToColumnBaseData(values));
    }

    /// <summary>
    /// 状態監視データファイル出力を行います。
    /// </summary>
    /// <param name="fileLocation">出力ディレクトリ。</param>
    /// <param name="machineConditionData">状態監視データ。</param>
    /// <param name="dataClassifications">状態監視データ区分。</param>
    void IDataFileService.ExportMachineConditionDataFile(
        string fileLocation,
        MachineConditionData machineConditionData,
        MachineConditionDataClassifications dataClassifications)
    {
        if (!Directory.Exists(fileLocation))
        {
            Directory.CreateDirectory(fileLocation);
        }

        var fileName = string.Empty;
        // Each classification selects its own name builder, all keyed by the same capture time, so
        // normal, abnormal and current exports of one sample get different file names.
        if (dataClassifications is MachineConditionDataClassifications.Normal)
        {
            fileName = Path.Combine(fileLocation, CreateNormalMachineConditionDataFileName(machineConditionData.CaptureDateTime));
        }
        else if (dataClassifications is MachineConditionDataClassifications.Abnormal)
        {
            fileName = Path.Combine(fileLocation, CreateAbnormalMachineConditionDataFileName(machineConditionData.CaptureDateTime));
        }
        else if (dataClassifications is MachineConditionDataClassifications.Current)
        {
            fileName = Path.Combine(fileLocation, CreateCurrentMachineConditionDataFileName(machineConditionData.CaptureDateTime));
        }

        // An existing file for this name is kept unchanged and the export is skipped.
        if (File.Exists(fileName))
        {
            return;
        }

        this.ExportMachineConditionDataAsCsv(fileName, machineConditionData.Data);
    }

    /// <summary>
    /// 状態監視データファイルから名前と値を読み込みます。
    /// </summary>
    /// <param name="filePath">状態監視データファイルパス。</param>
    /// <param name="machineConditionData">状態監視データ。</param>
    void IDataFileService.LoadMachineConditionDataFile(string filePath, MachineConditionData machineConditionData)
    {
        var texts = csvReader.ReadLines(filePath);

        if (texts is null ||
            texts.Count == 0)
        {
            return;
        }

        const int headerCount = 2;
        double[,] values = GetNumericalData(texts, headerCount);

        List<List<double>> numericalValuesList = ConvertToColumnBaseData(values);

        // The file must supply exactly one column list per data item. On a mismatch, for example 5
        // items and 4 columns, nothing is assigned and every item keeps its previous values rather
        // than being partly filled.
        if (machineConditionData.Data.Count != numericalValuesList.Count)
        {
            return;
        }

        for (var i = 0; i < machineConditionData.Data.Count; i++)
        {
            // Column i of the file becomes Data[i].Values, replacing the old list instead of
            // adding to it.
            machineConditionData.Data[i].Values = numericalValuesList[i];
        }
    }

    /// <summary>
    /// 最大最小値ファイルを出力を行います。
    /// </summary>
    /// <param name="fileLocation">出力ディレクトリ。</param>
    /// <param name="minValues">最小値データ。</param>
    /// <param name="maxValues">最大値データ。</param>
    /// <param name="featuresInfos">特徴量情報。</param>
    void IDataFileService.ExportMinMaxValuesFile(
        string fileLocation,
        List<double> minValues,
        List<double> maxValues,
        IEnumerable<IFeatures> featuresInfos)
    {
        if (!Directory.Exists(fileLocation))
        {
            Directory.CreateDirectory(fileLocation);
        }

        var fileName = Path.Combine(fileLocation, CreateMinMaxValuesFileName());
        // Unlike the trigger and condition exports, an existing min/max file is deleted first so
        // the new values replace it.
        DeleteFile(fileName);
        this.ExportMinMaxValuesAsCsv(fileName, minValues, maxValues, featuresInfos);
    }

    /// <summary>
    /// 最大最小値ファイルから値を読み込みます。
    /// </summary>
    /// <param name="fileLocation">配置先ディレクトリ。</param>
    /// <returns>(最小値, 最大値)。</returns>
    (List<double> MinValues, List<double> MaxValues) IDataFileService.LoadMinMaxValuesFile(string fileLocation)
    {
        var filePath = Path.Combine(fileLocation, CreateMinMaxValuesFileName());

        // A missing file returns the default tuple, where both lists are null.
        if (!File.Exists(filePath))
        {
            return default;
        }

        var texts = csvReader.ReadLines(filePath);

        if (texts is null ||
            texts.Count == 0)
        {
            return default;
        }

        // Any exception while parsing or indexing is turned into the default tuple. One example is
        // a file with only one data row, where values[1, i] is out of range.
        try
        {
            List<double> minValues = [];
            List<double> maxValues = [];
            const int headerCount = 2;
            double[,] values = GetNumericalData(texts, headerCount);

            // Columns are features: row 0 holds each feature's minimum and row 1 its maximum. The
            // grid [[1,2],[9,8]] gives MinValues {1,2} and MaxValues {9,8}.
            for (var i = 0; i < values.GetLength(1); i++)
            {
                minValues.Add(values[0, i]);
                maxValues.Add(values[1, i]);
            }

            return (minValues, maxValues);
        }
        catch (Exception)
        {
            return default;
        }
    }

    /// <summary>
    /// 最大最小値ファイルを削除します。
    /// </summary>
    /// <param name="fileLocation">配置先ディレクトリ。</param>
    void IDataFileService.DeleteMinMaxValuesFile(string fileLocation)
    {
        // No existence check is made here; the built path is passed straight to DeleteFile.
        DeleteFile(Path.Combine(fileLocation, CreateMinMaxValuesFileName()));
    }

    /// <summary>
    /// 最大最小値データファイルの名称を生成します。
    /// </summary>
    /// <returns>最大最小値データファイルの名称。</returns>
    string IDataFileService.CreateMinMaxValuesFileName() => CreateMinMaxValuesFileName();

    /// <summary>
    /// 監視機能トリガのトリガ特徴量ファイルの名称を生成します。
    /// </summary>
    /// <param name="captureDateTime">取得日時。</param>
    /// <returns>取得時間を含んだトリガ特徴量ファイルの製法。</returns>
    string IDataFileService.CreateTriggerFeaturesFileName(DateTime? captureDateTime)
        => CreateTriggerFeaturesFileName(captureDateTime);

    /// <summary>
    /// 監視機能トリガの状態監視データファイルの名称を生成します。
    /// </summary>
    /// <param name="captureDateTime">取得日時。</param>
    /// <returns>取得時間を含んだ状態監視データファイルの製法。</returns>
    string IDataFileService.CreateNormalMachineConditionDataFileName(DateTime? captureDateTime)
        => CreateNormalMachineConditionDataFileName(captureDateTime);

    /// <summary>
    /// 異常監視機能の状態監視データファイルの取得日時を含んだファイル名を生成します。
    /// </summary>
    /// <param name="captureDateTime">取得日時。</param>
    /// <returns>取得時間を含んだ状態監視データファイルの製法。</returns>
    string IDataFileService.CreateAbnormalMachineConditionDataFileName(DateTime? captureDateTime)
        => CreateAbnormalMachineConditionDataFileName(captureDateTime);

    /// <summary>
    /// 手動デジタル保全データファイル出力の状態監視データファイルのファイルの取得日時を含んだ名称を生成します。
    /// </summary>
    /// <param name="captureDateTime">取得日時。</param>
    /// <returns>取得時間を含んだ状態監視データファイルのファイルの製法。</returns>
    string IDataFileService.CreateCurrentMachineConditionDataFileName(DateTime? captureDateTime)
        => CreateCurrentMachineConditionDataFileName(captureDateTime);

    /// <summary>
    /// デジタル保全ログファイル出力を行います。
    /// </summary>
    /// <param name="fileLocation">出力ディレクトリ。</param>
    /// <param name="maintenanceLog">デジタル保全ログ。</param>
    void IDataFileService.ExportMaintenanceLogFile(
        string fileLocation, DigitalMaintenanceLog maintenanceLog)
    {
        // Forwards to the instance method of the same name, which is also called first by
        // AppendLastDataToMaintenanceLogFile.
        this.ExportMaintenanceLogFile(fileLocation, maintenanceLog);
    }

    /// <summary>
    /// デジタル保全ログファイルを追記出力を行います。
    /// </summary>
    /// <param name="fileLocation">出力ディレクトリ。</param>
    /// <param name="maintenanceLog">デジタル保全ログ。</param>
    void IDataFileService.AppendLastDataToMaintenanceLogFile(
        string fileLocation, DigitalMaintenanceLog maintenanceLog)
    {
        // 再出力する
        this.ExportMaintenanceLogFile(fileLocation, maintenanceLog);

        // The appended row starts with the last capture time in invariant-culture format. An empty
        // CaptureDateTimes list gives DateTime.MinValue.
        var texts = new List<string>();
        var t = maintenanceLog.CaptureDateTimes.LastOrDefault().ToString(CultureInfo.InvariantCulture);
        foreach (ChangeRateLog changeRateLog in maintenanceLog.MaintenanceStatistics.ChangeRateLogs)
        {
            // The last rate of each change-rate log is added in log order, so a time t with rates
            // 0.5 and 1.2 gives "t,0.5,1.2". A null ChangeRates list leaves an empty field, and an
            // empty list writes 0.
            t = string.Format(CultureInfo.InvariantCulture, "{0},{1}", t, changeRateLog.ChangeRates?.LastOrDefault());
        }

        texts.Add(t);

        // This is the same path that LoadMaintenanceLogFile reads, so a row appended here is part
        // of the next load.
        var filePath = Path.Combine(fileLocation, $"{digitalMaintenanceLogFileName}.{dataFileExtension}");
        csvWriter.WriteLines(texts, filePath, true);
    }

    /// <summary>
    /// デジタル保全ログから名前と値を読み込みます。
    /// </summary>
    /// <param name="fileLocation">配置先ディレクトリ。</param>
    /// <param name="maintenanceLog">デジタル保全ログ。</param>
    void IDataFileService.LoadMaintenanceLogFile(
        string fileLocation, DigitalMaintenanceLog maintenanceLog)
    {
        var filePath = Path.Combine(fileLocation, $"{digitalMaintenanceLogFileName}.{dataFileExtension}");
        if (!File.Exists(filePath))
        {
            return;
        }

        var texts = csvReader.ReadLines(filePath);
        if (texts is null ||
            texts.Count == 0)
        {
            return;
        }

        // Three header lines are skipped. The column offset of 1 leaves out the first column,
        // which the append path fills with the capture time, so only change rates are parsed.
        const int headerCount = 3;

        var statisticsCount = maintenanceLog.MaintenanceStatistics.ChangeRateLogs.Count;
        List<List<double>> changeRates =
            ConvertToColumnBaseData(GetNumericalData(texts, headerCount, 1));

        // The file must have one rate column per change-rate log. Otherwise nothing is loaded and
        // the existing rates stay as they are.
        if (statisticsCount != changeRates.Count)
        {
            return;
        }

        for (var i = 0; i < statisticsCount; i++)
        {
            // Each log gets a fresh list before it is filled, so loading twice does not duplicate
            // rates.
            maintenanceLog.MaintenanceStatistics.ChangeRateLogs[i].ChangeRates = [];
            maintenanceLog.MaintenanceStatistics.ChangeRateLogs[i].ChangeRates?.AddRange(changeRates[i]);
        }
    }

    /// <summary>
    /// K7DD/GE/TM のロギングデータファイル出力を行います。
    /// </summary>
    /// <param name="fileLocation">出力ディレクトリ。</param>
    /// <param name="recentFileName">最近出力したロギングデータのファイル名。</param>
    /// <param name="timeStamps">測定開始時刻。</param>
    /// <param name="loggingData">ロギングデータリスト。</param>
    /// <param name="k7ddStatuses">K7DD ロギングデータ測定状態。</param>
    string IDataFileService.ExportK7ddLoggingFile(
        string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K7ddStatuses k7ddStatuses)
    {
        // Forwards unchanged to the instance method of the same name; the other device-specific
        // exports below follow the same pattern and return its string result.
        return this.ExportK7ddLoggingFile(fileLocation, recentFileName, timeStamps, loggingData, k7ddStatuses);
    }

    /// <summary>
    /// K6CM ロギングデータファイル出力を行います。
    /// </summary>
    /// <param name="fileLocation">出力ディレクトリ。</param>
    /// <param name="recentFileName">最近出力したロギングデータのファイル名。</param>
    /// <param name="timeStamps">測定開始時刻。</param>
    /// <param name="loggingData">ロギングデータリスト。</param>
    /// <param name="k6cmStatuses">K6CM ロギングデータ測定状態。</param>
    /// <param name="k6cm">デバイス情報。</param>
    string IDataFileService.ExportK6cmLoggingFile(
        string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K6cmStatuses k6cmStatuses, K6cm k6cm)
    {
        return this.ExportK6cmLoggingFile(fileLocation, recentFileName, timeStamps, loggingData, k6cmStatuses, k6cm);
    }

    /// <summary>
    /// K6PM ロギングデータファイル出力を行います。
    /// </summary>
    /// <param name="fileLocation">出力ディレクトリ。</param>
    /// <param name="recentFileName">最近出力したロギングデータのファイル名。</param>
    /// <param name="timeStamps">測定開始時刻。</param>
    /// <param name="loggingData">ロギングデータリスト。</param>
    /// <param name="k6pmStatuses">K6PM ロギングデータ測定状態。</param>
    string IDataFileService.ExportK6pmLoggingFile(
        string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K6pmStatuses k6pmStatuses)
    {
        return this.ExportK6pmLoggingFile(fileLocation, recentFileName, timeStamps, loggingData, k6pmStatuses);
    }

    /// <summary>
    /// K7GE ロギングデータファイル出力を行います。
    /// </summary>
    /// <param name="fileLocation">出力ディレクトリ。</param>
    /// <param name="recentFileName">最近出力したロギングデータのファイル名。</param>
    /// <param name="timeStamps">測定開始時刻。</param>
    /// <param name="loggingData">ロギングデータリスト。</param>
    /// <param name="k7geStatuses">K7GE ロギングデータ測定状態。</param>
    /// <param name="k7ge">デバイス情報。</param>
    string IDataFileService.ExportK7geLoggingFile(
        string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K7geStatuses k7geStatuses, K7ge k7ge)
    {
        return this.ExportK7geLoggingFile(fileLocation, recentFileName, timeStamps, loggingData, k7geStatuses, k7ge);
    }

    /// <summary>
    /// K7TM のロギングデータファイル出力を行います。
    /// </summary>
    /// <param name="fileLocation">出力ディレクトリ。</param>
    /// <param name="recentFileName">最近出力したロギングデータのファイル名。</param>
    /// <param name="timeStamps">測定開始時刻。</param>
    /// <param name="loggingData">ロギングデータリスト。</param>
    /// <param name="k7mtStatuses">K7TM ロギングデータ測定状態。</param>
    string IDataFileService.ExportK7tmLoggingFile(
        string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K7tmStatuses k7mtStatuses)
    {
        return this.ExportK7tmLoggingFile(fileLocation, recentFileName, timeStamps, loggingData, k7mtStatuses);
    }

    /// <summary>
    /// KM のロギングデータファイル出力を行います。
    /// </summary>
    /// <param name="fileLocation">出力ディレクトリ。</param>
    /// <param name="recentFileName">最近出力したロギングデータのファイル名。</param>
    /// <param name="timeStamps">測定開始時刻。</param>
    /// <param name="loggingData">ロギングデータリスト。</param>
    /// <param name="kmStatuses">KM ロギングデータ測定状態。</param>
    string IDataFileService.ExportKmLoggingFile(
        string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, KmStatuses kmStatuses)
    {
        return this.ExportKmLoggingFile(fileLocation, recentFileName, timeStamps, loggingData, kmStatuses);
    }

    /// <summary>
    /// ロギングデータファイルを削除します。
    /// </summary>
    /// <param name="fileLocation">ロギングデータファイル格納ディレクトリ。</param>
    void IDataFileService.DeleteLoggingFile(string fileLocation)
    {
        if (!Directory.Exists(fileLocation))
        {
            return;
        }

        // Only files carrying the logging-data prefix and the data extension are deleted from the
        // folder.
        var targetFiles = Directory.GetFiles(fileLocation, $"{loggingDataFileNameHeader}*.{dataFileExtension}");
        foreach (var file in targetFiles)
        {
            DeleteFile(file);
        }
    }

    /// <summary>
    /// K7DD/GE/TM のロギングデータファイルから名前と値を読み込みます。
    /// </summary>
    /// <param name="fileLocation">配置先ディレクトリ。</param>
    /// <param name="timeStamps">測定開始時刻。</param>
    /// <param name="loggingData">ロギングデータリスト。</param>
    /// <param name="k7ddStatuses">K7DD ロギングデータ測定状態。</param>
    void IDataFileService.LoadK7ddLoggingFile(
        string fileLocation, List<DateTime> timeStamps, IEnumerable<LoggingParameter> loggingData, K7ddStatuses k7ddStatuses)
    {
        // Merges every logging file in the folder into the caller's timeStamps, parameter lists
        // and K7DD status lists. Files are processed in sorted order, and a file that fails the
        // shape checks is skipped.
        if (!Directory.Exists(fileLocation))
        {
            return;
        }

        DirectoryInfo di = new(fileLocation);
        // The file list is sorted by full path with the default string comparison, so data is
        // appended in file-name order.
        FileInfo[] files = di.GetFiles($"{loggingDataFileNameHeader}*.{dataFileExtension}");
        // The parameter count sets the layout of each row: one timestamp column, then one column
        // per parameter, then the status columns.
        int parameterCount = loggingData.Count();
        foreach (var filePath in files.Select(f => f.FullName).OrderBy(x => x))
        {
            // ファイル読み込み
            var texts = csvReader.ReadLines(filePath);

            if (texts is null || texts.Count == 0)
            {
                continue;
            }

            // values の１列目をタイムスタンプ、その後に指定のデータ数を追加したものを各装置の Status データとする。
            const int timesStampHeaderCount = 2;
            // Timestamps are read from column 0 of each row.
            List<DateTime> t = GetTimeStamps(texts, 0);
            (List<List<int>>, List<List<double>>)? logging =
                ParseLoggingValuesTexts(texts, timesStampHeaderCount, 1, parameterCount, timeStamps.Count);
            // Status columns start after the timestamp and parameter columns; with 3 parameters
            // the status grid begins at column 4. The grid is reshaped into one list per row, so
            // one status list belongs to each timestamp.
            List<List<double>> statuses =
                ConvertToRowBaseData(GetNumericalData(texts, timesStampHeaderCount, 1 + parameterCount));
            // A file is skipped when its timestamp count differs from its status row count, or
            // when the parsed logging does not hold exactly one index list and one value list per
            // parameter.
            if (t.Count != statuses.Count
                || logging == null
                || logging.Value.Item1.Count != parameterCount
                || logging.Value.Item2.Count != parameterCount)
            {
                continue;
            }

            // タイムスタンプの重複確認
            if (t.OrderBy(x => x).SequenceEqual(t) == false)
            {
                // The check compares the times with a sorted copy, so non-decreasing times pass,
                // including equal neighbours such as {1,1,2}, while {2,1} fails. A failure stops
                // the whole load, and data merged from earlier files stays in the outputs.
                return;
            }

            // Times reach the caller's list only after every check passes. The count of earlier
            // timestamps was passed to ParseLoggingValuesTexts before this append.
            timeStamps.AddRange(t);
            for (var i = 0; i < parameterCount; i++)
            {
                LoggingParameter loggingParameter = loggingData.ElementAt(i);
                // A parameter whose TimeStampIndexes or Values list is null is passed over by the
                // null-conditional call, and a missing parsed entry adds nothing.
                loggingParameter.TimeStampIndexes?.AddRange(logging.Value.Item1.ElementAtOrDefault(i) ?? []);
                loggingParameter.Values?.AddRange(logging.Value.Item2.ElementAtOrDefault(i) ?? []);
            }

            // Each status row must hold at least 17 values. Indexes 0–5 feed DeviceStatus, 6–10
            // feed MeasureStatus, and 11–16 form three channel monitoring pairs. A value counts as
            // true only when it equals 1.0 exactly, so 0.0, 2.0 and 0.9999 are all false. A
            // shorter row throws ArgumentOutOfRangeException from the list indexer.
            for (var i = 0; i < statuses.Count; i++)
            {
                var status = statuses.ElementAt(i);

                k7ddStatuses.DeviceStatuses.Add(new DeviceStatus(
                    status[0] == 1.0,
                    status[1] == 1.0,
                    status[2] == 1.0,
                    status[3] == 1.0,
                    status[4] == 1.0,
                    status[5] == 1.0));

                k7ddStatuses.MeasureStatuses.Add(new MeasureStatus(
                    status[6] == 1.0,
                    status[7] == 1.0,
                    status[8] == 1.0,
                    status[9] == 1.0,
                    status[10] == 1.0));

                k7ddStatuses.Ch1MonitoringStatuses.Add(new MonitoringStatus(status[11] == 1.0, status[12] == 1.0));
                k7ddStatuses.Ch2MonitoringStatuses.Add(new MonitoringStatus(status[13] == 1.0, status[14] == 1.0));
                k7ddStatuses.Ch3MonitoringStatuses.Add(new MonitoringStatus(status[15] == 1.0, status[16] == 1.0));
            }
        }
    }
}
