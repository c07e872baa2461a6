/*
 * Builds and reads the CSV data files: header rows for each monitoring-device family's logging
 * files, machine-condition and min/max value exports, the digital maintenance log, and application
 * setting files parsed back into parallel lists. Each export starts with the
 * csvSeperatorDefinition line and writes through csvWriter.WriteLines, whose success the header
 * builders return to their callers. File names join a header constant, a capture time in
 * dateTimeFormat and dataFileExtension, and TryGetDateTimeFrom parses that time back out of a
 * name. ExportK7ddLoggingFile and ExportK7geLoggingFile split new samples into chunks with
 * GetSeparatedIndexes, give every file they open a header first, then append each chunk and return
 * the name of the last file used.
 */
using DDTool.Application.FeaturesAnalysis;
using DDTool.Domain.Analysis;
using DDTool.Domain.Common;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Domain.MonitoringDevice;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Globalization;
using DDTool.Application.Common.Interface;
using DDTool.Application.Properties;
using DDTool.Application.MachineConditionData;
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Domain.DigitalMaintenanceLog;

namespace DDTool.Application.DataFile
{
    public partial class DataFileService : IDataFileService, IApplicationService
    {
        /// <summary>
        /// Writes a column per parameter, headed by its feature symbol, and a row per index of the
        /// first parameter's Values; the first parameter fixes the row count, so at least one
        /// parameter must be passed and longer lists in later parameters are cut to that count.
        /// </summary>
        private void ExportMachineConditionDataAsCsv(
            string filePath,
            IReadOnlyList<LoggingParameter> parameters)
        {
            // モニタリングデータ書き出し
            List<string> output = new List<string>();

            output.Add(csvSeperatorDefinition);
            output.Add(string.Join(csvSeparator, parameters.Select(p => p.Features.Symbol.GetSymbolText())));

            // If the first parameter's Values is null the lifted comparison i < null is false, so
            // only the separator line and the symbol header are written.
            for (int i = 0; i < parameters[0].Values?.Count; i++)
            {
                // An exception while building a row drops just that row and the loop moves on to
                // the next index.
                try
                {
                    List<string> valuesLine = new List<string>();
                    foreach (var p in parameters)
                    {
                        // Missing values become empty cells so every row stays as wide as the
                        // header; e.g. with value counts 3 and 2, the third row holds the first
                        // parameter's third value and one empty cell.
                        if(p.Values == null || i >= p.Values.Count){
                            valuesLine.Add(string.Empty);
                        }else{
                            // Invariant formatting keeps the decimal mark independent of the
                            // user's locale.
                            valuesLine.Add(p.Values[i].ToString(CultureInfo.InvariantCulture));
                        }
                    }
                    output.Add(string.Join(csvSeparator, valuesLine));
                }
                catch (Exception)
                {
                }
            }
            csvWriter.WriteLines(output, filePath);
        }

        /// <summary>
        /// Three rows follow the separator definition: feature symbols, minimum values, maximum
        /// values, matched to the symbols only by position.
        /// </summary>
        private void ExportMinMaxValuesAsCsv(
            string filePath,
            List<double> minValues,
            List<double> maxValues,
            IEnumerable<IFeatures> featuresInfos)
        {
            // モニタリングデータ書き出し
            List<string> output = new List<string>();

            output.Add(csvSeperatorDefinition);
            output.Add(string.Join(csvSeparator, featuresInfos.Select(f => f.Symbol.GetSymbolText())));
            output.Add(string.Join(csvSeparator, minValues));
            output.Add(string.Join(csvSeparator, maxValues));

            csvWriter.WriteLines(output, filePath);
        }

        /// <summary>
        /// The min/max file name carries no capture time, so each export to the same folder uses
        /// the same name.
        /// </summary>
        private static string CreateMinMaxValuesFileName()
        {
            return $"{minMaxValuesFileName}.{dataFileExtension}";
        }

        /// <summary>
        /// Returns null when the file name does not match the pattern or the file yields no lines;
        /// otherwise a data object holding only the rows that parse, which can be empty.
        /// </summary>
        ApplicationSettingFileData IDataFileService.ImportApplicationSettingFile(string filePath)
        {
            var filename = Path.GetFileName(filePath);
            // The name must begin with FileNameHeader and end with a period and dataFileExtension,
            // with anything in between.
            string pattern = $@"^{ApplicationSettingFileData.FileNameHeader}.*\.{dataFileExtension}$";

            if (!Regex.IsMatch(filename, pattern))
            {
                return null;
            }

            var lines = csvReader.ReadLines(filePath);

            if (lines == null || lines.Count < 1)
            { 
                return null; 
            }

            var data = new ApplicationSettingFileData(Path.GetFileName(filePath));
            // Index 0 is never read as data, so a file with a single line gives an object with
            // empty lists.
            for (int i = 1; i < lines.Count; i++)
            {
                var line = lines[i];
                var items = line.Split(csvSeparator);

                // 不正な行は無視
                if (items.Length != 5)
                {
                    continue;
                }

                // Every field must parse or the whole line is skipped: feature id and alarm
                // classification as invariant integers, the logic as an enum member name, warning
                // and critical as invariant numbers; e.g. fields 3, 1, sigma, 2.5, 4 become
                // feature 3, classification 1, sigma, warning 2.5 and critical 4.
                if (!int.TryParse(items[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var featureId))
                {
                    continue;
                }

                if (!int.TryParse(items[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var alarmClassificationId))
                {
                    continue;
                }

                // Enum ToString yields the member name, so the text must be exactly "percent" or
                // "sigma", case included.
                if (items[2] != ApplicationSettingFileLogics.percent.ToString() && items[2] != ApplicationSettingFileLogics.sigma.ToString())
                {
                    continue;
                }

                if (!double.TryParse(items[3], NumberStyles.Number, CultureInfo.InvariantCulture, out var warning))
                {
                    continue;
                }

                if (!double.TryParse(items[4], NumberStyles.Number, CultureInfo.InvariantCulture, out var critical))
                {
                    continue;
                }

                // 読み込み
                data.FeaturesIdsSource.Add(featureId);
                // All five lists grow together and only after every check has passed, so entry i
                // of each list comes from the same line and the lists stay equal in length.
                data.AlarmClassificationsSource.Add((AlarmClassifications)alarmClassificationId);
                // The text was already checked to be one of the two names, so anything other than
                // "percent" here is sigma.
                data.ApplicationSettingFileLogicsSource.Add(items[2] == ApplicationSettingFileLogics.percent.ToString() ? ApplicationSettingFileLogics.percent : ApplicationSettingFileLogics.sigma);
                data.WarningValuesSource.Add(warning);
                data.CriticalValuesSource.Add(critical);
            }

            return data;
        }

        /// <summary>
        /// Copies under the same file name into destination, creating the folder if needed and
        /// overwriting any file already there with that name.
        /// </summary>
        void IDataFileService.StoreApplicationSettingFile(string filePath, string destination)
        {
            if (!Directory.Exists(destination))
            {
                Directory.CreateDirectory(destination);
            }

            var fileName = Path.GetFileName(filePath);
            File.Copy(filePath, Path.Combine(destination, fileName), true);
        }


        /// <summary>
        /// Deletes each file whose name starts with the ApplicationSettingFile resource text with
        /// its spaces removed and ends with the data extension; a missing folder makes this a
        /// no-op.
        /// </summary>
        void IDataFileService.DeleteAllApplicationSettingFile(string fileLocation)
        {
            if (!Directory.Exists(fileLocation))
            {
                return;
            }

            var files = Directory.GetFiles(fileLocation, $"{Resources.ApplicationSettingFile.Replace(" ", "")}*.{dataFileExtension}");

            foreach (var file in files)
            {
                DeleteFile(file);
            }
        }

        /// <summary>
        /// K6CM header: timestamp, each parameter's feature name, then the status detail names of
        /// the device's model.
        /// </summary>
        private bool K6cmExportLoggingDataHeaderAsCsv(string filePath, IReadOnlyList<LoggingParameter> parameters, K6cm k6cm)
        {
            // データ出力用
            List<string> output = new List<string>();

            // 出力データ作成
            output.Add(csvSeperatorDefinition);

            // ヘッダ情報
            var commonLoggingDataHeadersArray = new string[] { timeStampHeader };

            // Only CI2, VB and IS get a header row; for any other model the file holds only the
            // separator definition line, and WriteLines' result is still returned.
            if (k6cm.Model == K6cmModels.CI2)
            {
                // K6cm-42
                output.Add(string.Join(csvSeparator, commonLoggingDataHeadersArray
                    .Concat(parameters.Select(p => p.Features.Name))
                    .Concat(CIStatuses.GetStatusDetailNames())));
            }
            else if (k6cm.Model == K6cmModels.VB)
            {
                // K6cm-52
                output.Add(string.Join(csvSeparator, commonLoggingDataHeadersArray
                    .Concat(parameters.Select(p => p.Features.Name))
                    .Concat(VBStatuses.GetStatusDetailNames())));
            }
            else if (k6cm.Model == K6cmModels.IS)
            {
                // K6cm-63
                output.Add(string.Join(csvSeparator, commonLoggingDataHeadersArray
                    .Concat(parameters.Select(p => p.Features.Name))
                    .Concat(ISStatuses.GetStatusDetailNames())));
            }

            return csvWriter.WriteLines(output, filePath);
        }

        /// <summary>
        /// K7DD header: timestamp, feature symbols rather than names, device and measure status
        /// names, then the monitoring status names three times with a channel suffix; e.g. a
        /// monitoring status N gives columns "N (CH1)", "N (CH2)" and "N (CH3)", each channel's
        /// block complete before the next.
        /// </summary>
        private bool ExportK7ddLoggingDataHeaderAsCsv(string filePath, IReadOnlyList<LoggingParameter> parameters)
        {
            // データ出力用
            List<string> output = new List<string>();

            // 出力データ作成
            output.Add(csvSeperatorDefinition);

            // ヘッダ情報
            var commonLoggingDataHeadersArray = new string[] { timeStampHeader };

            output.Add(string.Join(csvSeparator, commonLoggingDataHeadersArray
                .Concat(parameters.Select(p => p.Features.Symbol.GetSymbolText()))
                .Concat(DDTool.Domain.MonitoringDevice.K7DD.DeviceStatus.GetStatusDetailNames())
                .Concat(DDTool.Domain.MonitoringDevice.K7DD.MeasureStatus.GetStatusDetailNames())
                .Concat(DDTool.Domain.MonitoringDevice.K7DD.MonitoringStatus.GetStatusDetailNames().Select(n => n + " (CH1)"))
                .Concat(DDTool.Domain.MonitoringDevice.K7DD.MonitoringStatus.GetStatusDetailNames().Select(n => n + " (CH2)"))
                .Concat(DDTool.Domain.MonitoringDevice.K7DD.MonitoringStatus.GetStatusDetailNames().Select(n => n + " (CH3)"))));

            return csvWriter.WriteLines(output, filePath);
        }

        /// <summary>
        /// K7GE header built as one string: timestamp, the names from GetAllLoggingFeatures(8),
        /// device status names, then the measure status names for i from 1 to 8, each block
        /// followed by a comma.
        /// </summary>
        private bool ExportLoggingDataK7geHeaderAsCsv(string filePath, IReadOnlyList<LoggingParameter> parameters, K7ge k7ge)
        {
            var k7geFeaturesArray = K7geFeaturesSource.GetAllLoggingFeatures(8).ToList();

            // データ出力用
            List<string> output = new List<string>();

            // 出力データ作成
            output.Add(csvSeperatorDefinition);

            // ヘッダ情報
            var commonLoggingDataHeadersArray = new string[] { };

            // commonLoggingDataHeadersArray is empty in this method, so the timestamp enters
            // through this block and the Concat calls on the empty array add nothing.
            var measureNameHeaderBlock = new List<string>();
            measureNameHeaderBlock.Add(timeStampHeader);
            foreach (var m in k7geFeaturesArray)
            {
                measureNameHeaderBlock.Add(m.Name); // 測定情報名がヘッダに表示される部分
            }

            string header = string.Join(csvSeparator,
                    commonLoggingDataHeadersArray
                    .Concat(measureNameHeaderBlock)
                    .Concat(DDTool.Domain.MonitoringDevice.K7GE.DeviceStatus.GetStatusDetailNames()));
            header += ",";

            for (int i = 1; i <= 8; i++)
            {
                // for (int i = 1; i <= 8; i++) の結果として、
                // K7geMeasureStatus.GetStatusDetailNames()メソッドの引数iにはそれぞれ
                // 1 ~ 8の値が代入され、検出器1 ~ 8までの判定・ノーマルバンド幅情報が
                // CSVヘッダ生成対象としてセットアップされている

                header += string.Join(csvSeparator,
                    commonLoggingDataHeadersArray
                    .Concat(DDTool.Domain.MonitoringDevice.K7GE.MeasureStatus.GetStatusDetailNames(i).Select(n => n ?? ""))); // 判定・ノーマルバンド幅情報がヘッダに表示される部分

                header += ",";
            }

            // Drops the comma left after the eighth block so the header does not end with an empty
            // column; null names were already turned into empty fields.
            header = header.Substring(0, header.Length - 1);

            output.Add(header);

            return csvWriter.WriteLines(output, filePath);
        }

        /// <summary>
        /// K7TM header: timestamp, feature names, the device status names once, then for each
        /// channel from 1 to K7tm.MaximumChannel its monitoring, measure and alarm status names, so
        /// all of channel 1's columns precede channel 2's.
        /// </summary>
        private bool ExportLoggingDataK7tmHeaderAsCsv(string filePath, IReadOnlyList<LoggingParameter> parameters, K7tmStatuses k7mtStatuses)
        {

            var deviceStatuses = K7tmDeviceStatus.GetStatusDetailNames();
            var monitoringStatuses = K7tmMonitoringStatus.GetStatusDetailNames();
            var measureStatuses = K7tmMeasureStatus.GetStatusDetailNames();
            var alarmStatuses = K7tmAlarmStatus.GetStatusDetailNames();

            List<string> headers = new List<string>();
            // CH無しの場合
            foreach (var deviceStatus in deviceStatuses)
            {
                headers.Add(deviceStatus.Name);
            }

            // CH付きの場合
            for (var i = 1; i <= K7tm.MaximumChannel; i++)
            {
                foreach (var monitoringStatus in monitoringStatuses)
                {
                    // GetChannelExpression turns a status name and a channel number into that
                    // channel's column name.
                    var monitoringStatusName = K7tmStatuses.GetChannelExpression(monitoringStatus.Name, i);

                    headers.Add(monitoringStatusName);
                }

                foreach (var measureStatus in measureStatuses)
                {
                    var measureStatusName = K7tmStatuses.GetChannelExpression(measureStatus.Name, i);

                    headers.Add(measureStatusName);
                }

                foreach (var alarmStatus in alarmStatuses)
                {
                    var mafarmStatusName = K7tmStatuses.GetChannelExpression(alarmStatus.Name, i);

                    headers.Add(mafarmStatusName);
                }
            }

            // データ出力用
            List<string> output = new List<string>();

            // 出力データ作成
            output.Add(csvSeperatorDefinition);

            // ヘッダ情報
            var commonLoggingDataHeadersArray = new string[] { timeStampHeader };

            output.Add(string.Join(csvSeparator, commonLoggingDataHeadersArray.Concat(parameters.Select(p => p.Features.Name)).Concat(headers)));

            return csvWriter.WriteLines(output, filePath);
        }

        /// <summary>
        /// KM header: timestamp, feature names, then the KmStatus detail names.
        /// </summary>
        private bool ExportKmLoggingDataHeaderAsCsv(string filePath, IReadOnlyList<LoggingParameter> parameters)
        {
            // データ出力用
            List<string> output = new List<string>();

            // 出力データ作成
            output.Add(csvSeperatorDefinition);

            // ヘッダ情報
            var commonLoggingDataHeadersArray = new string[] { timeStampHeader };

            output.Add(string.Join(csvSeparator, commonLoggingDataHeadersArray.Concat(parameters.Select(p => p.Features.Name)).Concat(KmStatus.GetStatusDetailNames())));

            return csvWriter.WriteLines(output, filePath);
        }

        /// <summary>
        /// Header, capture time in dateTimeFormat, then the extension; a null time renders as empty
        /// text, leaving the header right before the extension. The three machine-condition
        /// builders below follow the same scheme with their own headers.
        /// </summary>
        private static string CreateTriggerFeaturesFileName(DateTime? captureDateTime)
        {
            return $"{triggerFeaturesDataFileNameHeader}{captureDateTime?.ToString(dateTimeFormat)}.{dataFileExtension}";
        }

        private static string CreateNormalMachineConditionDataFileName(DateTime? captureDateTime)
        {
            return $"{MachineConditionData.MachineConditionData.NormalFileNameHeader}" +
               $"{captureDateTime?.ToString(dateTimeFormat)}.{dataFileExtension}";
        }

        private static string CreateAbnormalMachineConditionDataFileName(DateTime? captureDateTime)
        {
            return $"{MachineConditionData.MachineConditionData.AbnormalFileNameHeader}" +
               $"{captureDateTime?.ToString(dateTimeFormat)}.{dataFileExtension}";
        }

        private static string CreateCurrentMachineConditionDataFileName(DateTime? captureDateTime)
        {
            return $"{MachineConditionData.MachineConditionData.CurrentFileNameHeader}" +
               $"{captureDateTime?.ToString(dateTimeFormat)}.{dataFileExtension}";
        }

        /// <summary>
        /// Reads the capture time out of a file name: the text after the first underscore, up to
        /// the first period-plus-extension or to the end, must match dateTimeFormat exactly in the
        /// invariant culture; on failure the out value is default(DateTime) and the result false.
        /// </summary>
        private static bool TryGetDateTimeFrom(string fileName, out DateTime captureDateTime)
        {
            // With no underscore IndexOf gives -1, so parsing starts at index 0 and the whole name
            // before the extension is tried; an empty name, or one whose first underscore is its
            // last character, fails here.
            int fileNamebodyIndex = fileName.IndexOf("_");
            if (fileName.Length <= fileNamebodyIndex + 1)
            {
                captureDateTime = new DateTime();
                return false;
            }

            string extension = "." + dataFileExtension;
            int extensionIndex = fileName.IndexOf(extension);
            string dateTimeString;
            if (extensionIndex < 0)
            {
                dateTimeString = fileName.Substring(fileNamebodyIndex + 1);
            }
            else
            {
                dateTimeString = fileName.Substring(fileNamebodyIndex + 1, extensionIndex - (fileNamebodyIndex + 1));
            }

            if (!DateTime.TryParseExact(
                dateTimeString
                , dateTimeFormat
                , CultureInfo.InvariantCulture
                , DateTimeStyles.None
                , out captureDateTime))
            {
                captureDateTime = new DateTime();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the maintenance log at most once: a missing folder or an existing log file ends
        /// the method, so an existing log is never overwritten or extended.
        /// </summary>
        private void ExportMaintenanceLogFile(string fileLocation, DigitalMaintenanceLog.DigitalMaintenanceLog maintenanceLog)
        {
            string fullPath = Path.Combine(fileLocation, $"{digitalMaintenanceLogFileName}.{dataFileExtension}");

            
            // 既に存在している、フォルダが存在しない場合は、処理終了
            if (!Directory.Exists(fileLocation) || File.Exists(fullPath))
            {
                return;
            }

            List<string> output = new List<string>();

            // ヘッダ情報
            output.Add(csvSeperatorDefinition);
            // Header row: the timestamp column, then one change-rate log symbol per column; the
            // next row holds the NormalToAbnormalTValues with "-" in the timestamp column.
            output.Add(timeStampHeader + "," + string.Join(csvSeparator, maintenanceLog.MaintenanceStatistics.ChangeRateLogs.Select(log => log.Features.Symbol.GetSymbolText())));
            output.Add("-" + csvSeparator + string.Join(csvSeparator, maintenanceLog.MaintenanceStatistics.NormalToAbnormalTValues.Select(v => v.ToString(CultureInfo.InvariantCulture))));

            if (maintenanceLog.CaptureDateTimes.Any())
            {
                for (int i = 0; i < maintenanceLog.CaptureDateTimes.Count; i++)
                {
                    // Each data row is the i-th capture time in invariant format, then one field
                    // per log: its i-th change rate, or an empty field when the log has no rates
                    // or too few; e.g. with logs of 3 and 1 rates, the second row is the time, the
                    // first log's second rate and an empty field.
                    var str = maintenanceLog.CaptureDateTimes[i].ToString(CultureInfo.InvariantCulture);
                    foreach (var log in maintenanceLog.MaintenanceStatistics.ChangeRateLogs)
                    {
                        if (log.ChangeRates != null && log.ChangeRates.Count > i)
                        {
                            str = string.Format(CultureInfo.InvariantCulture, "{0},{1}", str, log.ChangeRates[i]);
                        }
                        else
                        {
                            str = $"{str},";
                        }
                    }
                    output.Add(str);
                }
            }

            csvWriter.WriteLines(output, fullPath);
        }

        private static string CreateLoggingDataFileName(DateTime captureDateTime)
        {
            return $"{loggingDataFileNameHeader}" +
               $"{captureDateTime.ToString(dateTimeFormat)}.{dataFileExtension}";
        }

        /// <summary>
        /// Writes new K7DD samples to logging files: GetSeparatedIndexes gives the latest file and
        /// a sequence of (startIndex, count) chunks, and each chunk goes to one file. Returns the
        /// last file name written, recentFileName when there are no chunks, or null when there are
        /// none and no name was given or when a header or append fails; files written before a
        /// failure stay.
        /// </summary>
        private string ExportK7ddLoggingFile(
            string fileLocation,
            string recentFileName,
            IReadOnlyList<DateTime> timeStamps,
            IReadOnlyList<LoggingParameter> loggingData,
            K7ddStatuses k7ddStatuses)
        {
            var (latestFile, separatedIndexes) = GetSeparatedIndexes(timeStamps, fileLocation, recentFileName);

            // 全てのファイルでタイムスタンプよりも前にノデータある場合は、新たにファイルを作成しない
            // ただし、引数でファイル名が指定されていた場合は、指定されていた名前がどれだけ古くても、現在使用中の名前として返す
            if(!separatedIndexes.Any())
            {
                if(recentFileName == null)
                {
                    return null;
                }
                else
                {
                    return recentFileName;
                }
            }


            string fileName = string.Empty;
            // With a latest file only the first chunk may join it, and only when its startIndex is
            // not a multiple of loggingFileMaxDataCount; e.g. a start of 0 or of
            // loggingFileMaxDataCount opens a new file, while loggingFileMaxDataCount + 5 appends.
            if (latestFile != null)
            {
                var tmpIndex = separatedIndexes.First();
                if (tmpIndex.startIndex % loggingFileMaxDataCount == 0)
                {
                    // 新しいファイル名を作成
                    fileName = CreateLoggingDataFileName(DateTime.Now);
                    string newLogFile = Path.Combine(fileLocation, fileName);
                    // The name is rebuilt from DateTime.Now until it names no existing file, so
                    // two files opened within one unit of dateTimeFormat do not share a name; the
                    // loop spins until the clock moves on.
                    while (File.Exists(newLogFile))
                    {
                        fileName = CreateLoggingDataFileName(DateTime.Now);
                        newLogFile = Path.Combine(fileLocation, fileName);
                    }

                    // ヘッダ作成
                    if (!ExportK7ddLoggingDataHeaderAsCsv(newLogFile, loggingData))
                    {
                        // A failed header stops the whole export with null before any data is
                        // written to that file.
                        return null;
                    }

                    // 書き込み
                    if (!AppendK7ddLoggingDataToCsv(newLogFile, timeStamps, loggingData, k7ddStatuses, tmpIndex.startIndex, tmpIndex.count))
                    {
                        return null;
                    }
                }
                else
                {
                    // latestFile already has its header, so only data is appended, and its name
                    // becomes the result unless more chunks follow.
                    if (!AppendK7ddLoggingDataToCsv(latestFile, timeStamps, loggingData, k7ddStatuses, tmpIndex.startIndex, tmpIndex.count))
                    {
                        return null;
                    }
                    fileName = Path.GetFileName(latestFile);
                }

                // Every further chunk opens its own file with a header; fileName ends up holding
                // the last one created.
                if (separatedIndexes.Count() > 1)
                {
                    foreach (var tmp in separatedIndexes.Skip(1))
                    {
                        // 新しいファイル名を作成
                        fileName = CreateLoggingDataFileName(DateTime.Now);
                        string newLogFile = Path.Combine(fileLocation, fileName);
                        while (File.Exists(newLogFile))
                        {
                            fileName = CreateLoggingDataFileName(DateTime.Now);
                            newLogFile = Path.Combine(fileLocation, fileName);
                        }

                        // ヘッダ作成
                        if (!ExportK7ddLoggingDataHeaderAsCsv(newLogFile, loggingData))
                        {
                            return null;
                        }

                        // 書き込み
                        if (!AppendK7ddLoggingDataToCsv(newLogFile, timeStamps, loggingData, k7ddStatuses, tmp.startIndex, tmp.count))
                        {
                            return null;
                        }
                    }
                }


                // When only the first chunk existed and was appended, this is latestFile's name.
                return fileName;
            }
            else
            {
                // Without a latest file every chunk starts a new file, each with its own header.
                foreach (var tmp in separatedIndexes)
                {
                    // 新しいファイル名を作成
                    fileName = CreateLoggingDataFileName(DateTime.Now);
                    string newLogFile = Path.Combine(fileLocation, fileName);
                    while (File.Exists(newLogFile))
                    {
                        fileName = CreateLoggingDataFileName(DateTime.Now);
                        newLogFile = Path.Combine(fileLocation, fileName);
                    }

                    // ヘッダ作成
                    if (!ExportK7ddLoggingDataHeaderAsCsv(newLogFile, loggingData))
                    {
                        return null;
                    }

                    // 書き込み
                    if (!AppendK7ddLoggingDataToCsv(newLogFile, timeStamps, loggingData, k7ddStatuses, tmp.startIndex, tmp.count))
                    {
                        return null;
                    }
                }

                return fileName;
            }
        }
        /// <summary>
        /// Same flow as ExportK7ddLoggingFile with the K7GE header and append methods; the device
        /// goes only to the header builder, the statuses only to the append.
        /// </summary>
        private string ExportK7geLoggingFile(
            string fileLocation,
            string recentFileName,
            IReadOnlyList<DateTime> timeStamps,
            IReadOnlyList<LoggingParameter> loggingData,
            K7geStatuses k7geStatuses,
            K7ge k7ge)
        {
            var (latestFile, separatedIndexes) = GetSeparatedIndexes(timeStamps, fileLocation, recentFileName);

            // 全てのファイルでタイムスタンプよりも前にノデータある場合は、新たにファイルを作成しない
            // ただし、引数でファイル名が指定されていた場合は、指定されていた名前がどれだけ古くても、現在使用中の名前として返す
            if (!separatedIndexes.Any())
            {
                if (recentFileName == null)
                {
                    return null;
                }
                else
                {
                    return recentFileName;
                }
            }

            string fileName = string.Empty;
            if (latestFile != null)
            {
                var tmpIndex = separatedIndexes.First();
                // The same loggingFileMaxDataCount test decides whether the first chunk opens a
                // new file or joins latestFile.
                if (tmpIndex.startIndex % loggingFileMaxDataCount == 0)
                {
                    // 新しいファイル名を作成
                    fileName = CreateLoggingDataFileName(DateTime.Now);
                    string newLogFile = Path.Combine(fileLocation, fileName);
                    while (File.Exists(newLogFile))
                    {
                        fileName = CreateLoggingDataFileName(DateTime.Now);
                        newLogFile = Path.Combine(fileLocation, fileName);
                    }

                    // ヘッダ作成
                    if (!ExportLoggingDataK7geHeaderAsCsv(newLogFile, loggingData, k7ge))
                    {
                        return null;
                    }

                    // 書き込み
                    if (!AppendLoggingDataK7geToCsv(newLogFile, timeStamps, loggingData, k7geStatuses, tmpIndex.startIndex, tmpIndex.count))
                    {
                        return null;
                    }
                }
                else
                {
                    if (!AppendLoggingDataK7geToCsv(latestFile, timeStamps, loggingData, k7geStatuses, tmpIndex.startIndex, tmpIndex.count))
                    {
                        return null;
                    }
                    fileName = Path.GetFileName(latestFile);
                }

                if (separatedIndexes.Count() > 1)
                {
                    foreach (var tmp in separatedIndexes.Skip(1))
                    {
                        // 新しいファイル名を作成
                        fileName = CreateLoggingDataFileName(DateTime.Now);
                        string newLogFile = Path.Combine(fileLocation, fileName);
                        while (File.Exists(newLogFile))
                        {
                            fileName = CreateLoggingDataFileName(DateTime.Now);
                            newLogFile = Path.Combine(fileLocation, fileName);
                        }

                        // ヘッダ作成
                        if (!ExportLoggingDataK7geHeaderAsCsv(newLogFile, loggingData, k7ge))
                        {
                            return null;
                        }

                        // 書き込み
                        if (!AppendLoggingDataK7geToCsv(newLogFile, timeStamps, loggingData, k7geStatuses, tmp.startIndex, tmp.count))
                        {
                            return null;
                        }
                    }
                }


                return fileName;
            }
            else
            {
                foreach (var tmp in separatedIndexes)
                {
                    // 新しいファイル名を作成
                    fileName = CreateLoggingDataFileName(DateTime.Now);
                    string newLogFile = Path.Combine(fileLocation, fileName);
                    while (File.Exists(newLogFile))
                    {
                        fileName = CreateLoggingDataFileName(DateTime.Now);
                        newLogFile = Path.Combine(fileLocation, fileName);
                    }

                    // ヘッダ作成
                    if (!ExportLoggingDataK7geHeaderAsCsv(newLogFile, loggingData, k7ge))
                    {
                        return null;
                    }

                    // 書き込み
                    if (!AppendLoggingDataK7geToCsv(newLogFile, timeStamps, loggingData, k7geStatuses, tmp.startIndex, tmp.count))
                    {
                        return null;
                    }
                }

                // The returned name is that of the file created for the last chunk.
                return fileName;
            }
        }
    }
}
