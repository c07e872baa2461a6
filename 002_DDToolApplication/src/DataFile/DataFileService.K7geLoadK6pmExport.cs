/*
 * Reads K7GE logging CSV files from a directory into collections the caller supplies, and writes
 * K6PM logging data to CSV files for the main unit and for each sensor in its own folder. Loading
 * goes through the matching files in name order and checks each file's shape. It then appends
 * timestamps, per-channel feature values and device and per-channel measure statuses, and each
 * measure status index continues from the last stored entry. Exporting runs SaveK6pmLogFile first
 * for the main unit, then for each full block of 51 parameters. SaveK6pmLogFile splits rows into
 * ranges and either appends to the latest file or starts new files, each headed by
 * ExportK6pmLoggingDataHeaderAsCsv before rows are added.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7GE.Settings;
using DDTool.Application.Common.Interface;
using System.Linq.Expressions;

namespace DDTool.Application.DataFile
{
    public partial class DataFileService : IDataFileService, IApplicationService
    {
        /// <summary>
        /// Appends to every passed collection rather than replacing it, so entries already in
        /// timeStamps, in the parameters or in the status lists stay ahead of what is read. Each
        /// file provides a timestamp column, one feature column per entry of loggingData, and a
        /// status block that starts at CSV column 9.
        /// </summary>
        void IDataFileService.LoadLoggingFile(string fileLocation, List<DateTime> timeStamps, IEnumerable<LoggingParameter> loggingData, K7geStatuses k7geStatuses, K7ge k7ge)
        {
            // A missing directory is not an error: the method returns and nothing is appended.
            if (!Directory.Exists(fileLocation))
            {
                return;
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(fileLocation);
            // Only names that start with loggingDataFileNameHeader and end in dataFileExtension
            // match. The full paths are sorted below, so files are processed in name order, and
            // the index continuation for measure statuses depends on that order.
            FileInfo[] logFiles = directoryInfo.GetFiles($@"{loggingDataFileNameHeader}*.{dataFileExtension}");
            // The number of parameters serves as the number of feature columns, and also as the
            // channel count that the parsed result must match.
            int cHCount = loggingData.Count();
            foreach (string file in logFiles.Select(f => f.FullName).OrderBy(x => x))
            {
                // Get existing logging data.
                List<string> lines = csvReader.ReadLines(file.ToString());

                if (lines == null || lines.Count <= 0)
                {
                    // An unreadable or empty file is skipped and the next file is tried.
                    continue;
                }

                // Times come from column 0. The parser receives timeStamps.Count before this
                // file's times are appended, so that count covers only earlier files.
                List<DateTime> localLoggingTimeStamps = GetTimeStamps(lines, targetColumnIndex: 0);
                (List<List<int>>, List<List<double>>)? warningAlarmData = ParseLoggingValuesTexts(lines, headerRow: 2, headerColumn: 1, cHCount, timeStamps.Count);
                // Status columns always start at CSV column 1 + 8 = 9, because lack fills the gap
                // left by absent feature columns. Example: with 3 channels, lack is 5 and the
                // header width passed below is 1 + 3 + 5 = 9.
                int lack = 8 - cHCount;
                // takeColumnCount is null, so every column to the right of the feature area is
                // read, and blank cells become NaN. Each inner list of the result is one CSV row.
                List<List<double>> localDeviceStatusData = ConvertToRowBaseData(GetNumericalData(lines, headerRow: 2, headerColumn: 1 + cHCount + lack, null));
                // The file is skipped when its status rows don't match its timestamps, or when
                // parsing failed or produced lists for a different channel count. A status row
                // count mismatch also occurs when GetNumericalData returned no rows because some
                // row's field count differs from the last row's.
                if (localLoggingTimeStamps.Count != localDeviceStatusData.Count() || !warningAlarmData.HasValue || warningAlarmData.Value.Item1.Count != cHCount || warningAlarmData.Value.Item2.Count != cHCount)
                {
                    continue;
                }

                // Timestamps out of ascending order end loading for this file and every later one,
                // while data from earlier files stays appended. Equal adjacent times still pass,
                // because sorting leaves them in place.
                if (!localLoggingTimeStamps.OrderBy(x => x).SequenceEqual(localLoggingTimeStamps))
                {
                    break;
                }

                timeStamps.AddRange(localLoggingTimeStamps);

                // Channel i of the parsed result goes to the i-th parameter. A parameter whose
                // TimeStampIndexes or Values is null is passed over without error, and a missing
                // inner list adds nothing.
                for (int iChLocalData = 0; iChLocalData < cHCount; iChLocalData++)
                {
                    LoggingParameter chParameter = loggingData.ElementAt(iChLocalData);
                    chParameter.TimeStampIndexes?.AddRange(warningAlarmData.Value.Item1.ElementAtOrDefault(iChLocalData) ?? new List<int>());
                    chParameter.Values?.AddRange(warningAlarmData.Value.Item2.ElementAtOrDefault(iChLocalData) ?? new List<double>());
                }

                // One device status is stored per row, plus one measure status for each enabled
                // channel unless a NaN cell cuts the row short, as described below.
                for (int iTimeStampLocalData = 0; iTimeStampLocalData < localDeviceStatusData.Count; iTimeStampLocalData++)
                {
                    var rowData = localDeviceStatusData.ElementAt(iTimeStampLocalData);

                    // These are status columns 0 to 6. A flag is true only when the cell is
                    // exactly 1, so a blank (NaN) or any other number reads as false.
                    k7geStatuses.DeviceStatuses.Add(new DeviceStatus(
                        rowData[0] == 1,
                        rowData[1] == 1,
                        rowData[2] == 1,
                        rowData[3] == 1,
                        rowData[4] == 1,
                        rowData[5] == 1,
                        rowData[6] == 1));

                    // Channels up to k7ge.MaximumCH are read, relying on the enum order of
                    // MaximumCH. Channel n uses five status columns starting at 7 + 5 × (n − 1),
                    // so CH1 uses 7–11 and CH8 uses 42–46.
                    if (k7ge.MaximumCH >= MaximumCH.MaximumCH1)
                    {
                        var lastLog = k7geStatuses.CH1MeasureStatuses.LastOrDefault();
                        // The status index continues from the last stored one, in blocks of
                        // loggingFileMaxDataCount, and an empty list starts at 0. Example with a
                        // block size of 1000: a last index of 999 gives (999 + 1) / 1000 = 1, so
                        // row 0 gets 1000. On the next row the last index is 1000, floor(1001 /
                        // 1000) is still 1, and row 1 gets 1001.
                        int ch1LogFileNo = lastLog == null ? 0 : (int)Math.Floor((double)(k7geStatuses.CH1MeasureStatuses.Last().TimeStampIndex + 1) / loggingFileMaxDataCount);
                        k7geStatuses.CH1MeasureStatuses.Add(new MeasureStatus(
                            rowData[7] == 1,
                            rowData[8] == 1,
                            rowData[9] == 1,
                            rowData[10] == 1,
                            rowData[11] == 1,
                            timeStampIndex: iTimeStampLocalData + (ch1LogFileNo * loggingFileMaxDataCount)));
                    }

                    if (k7ge.MaximumCH >= MaximumCH.MaximumCH2)
                    {
                        // A NaN in the first CH2 cell makes continue move on to the next row. No
                        // measure status is added for CH2 or any higher channel on this row, while
                        // its device status and CH1 entry are already stored.
                        if (double.NaN.CompareTo(rowData[12]) == 0)
                        {
                            continue;
                        }

                        var lastLog = k7geStatuses.CH2MeasureStatuses.LastOrDefault();
                        int ch2LogFileNo = lastLog == null ? 0 : (int)Math.Floor((double)(k7geStatuses.CH2MeasureStatuses.Last().TimeStampIndex + 1) / loggingFileMaxDataCount);
                        k7geStatuses.CH2MeasureStatuses.Add(new MeasureStatus(
                            rowData[12] == 1,
                            rowData[13] == 1,
                            rowData[14] == 1,
                            rowData[15] == 1,
                            rowData[16] == 1,
                            timeStampIndex: iTimeStampLocalData + (ch2LogFileNo * loggingFileMaxDataCount)));
                    }

                    if (k7ge.MaximumCH >= MaximumCH.MaximumCH3)
                    {
                        // The same rule applies to CH3, so CH4 and above get no entry for this row
                        // either.
                        if (double.NaN.CompareTo(rowData[17]) == 0)
                        {
                            continue;
                        }

                        var lastLog = k7geStatuses.CH3MeasureStatuses.LastOrDefault();
                        int ch3LogFileNo = lastLog == null ? 0 : (int)Math.Floor((double)(k7geStatuses.CH3MeasureStatuses.Last().TimeStampIndex + 1) / loggingFileMaxDataCount);
                        k7geStatuses.CH3MeasureStatuses.Add(new MeasureStatus(
                            rowData[17] == 1,
                            rowData[18] == 1,
                            rowData[19] == 1,
                            rowData[20] == 1,
                            rowData[21] == 1,
                            timeStampIndex: iTimeStampLocalData + (ch3LogFileNo * loggingFileMaxDataCount)));
                    }

                    if (k7ge.MaximumCH >= MaximumCH.MaximumCH4)
                    {
                        if (double.NaN.CompareTo(rowData[22]) == 0)
                        {
                            continue;
                        }

                        var lastLog = k7geStatuses.CH4MeasureStatuses.LastOrDefault();
                        int ch4LogFileNo = lastLog == null ? 0 : (int)Math.Floor((double)(k7geStatuses.CH4MeasureStatuses.Last().TimeStampIndex + 1) / loggingFileMaxDataCount);
                        k7geStatuses.CH4MeasureStatuses.Add(new MeasureStatus(
                            rowData[22] == 1,
                            rowData[23] == 1,
                            rowData[24] == 1,
                            rowData[25] == 1,
                            rowData[26] == 1,
                            timeStampIndex: iTimeStampLocalData + (ch4LogFileNo * loggingFileMaxDataCount)));
                    }

                    if (k7ge.MaximumCH >= MaximumCH.MaximumCH5)
                    {
                        if (double.NaN.CompareTo(rowData[27]) == 0)
                        {
                            continue;
                        }

                        var lastLog = k7geStatuses.CH5MeasureStatuses.LastOrDefault();
                        int ch5LogFileNo = lastLog == null ? 0 : (int)Math.Floor((double)(k7geStatuses.CH5MeasureStatuses.Last().TimeStampIndex + 1) / loggingFileMaxDataCount);
                        k7geStatuses.CH5MeasureStatuses.Add(new MeasureStatus(
                            rowData[27] == 1,
                            rowData[28] == 1,
                            rowData[29] == 1,
                            rowData[30] == 1,
                            rowData[31] == 1,
                            timeStampIndex: iTimeStampLocalData + (ch5LogFileNo * loggingFileMaxDataCount)));
                    }

                    if (k7ge.MaximumCH >= MaximumCH.MaximumCH6)
                    {
                        if (double.NaN.CompareTo(rowData[32]) == 0)
                        {
                            continue;
                        }

                        var lastLog = k7geStatuses.CH6MeasureStatuses.LastOrDefault();
                        int ch6LogFileNo = lastLog == null ? 0 : (int)Math.Floor((double)(k7geStatuses.CH6MeasureStatuses.Last().TimeStampIndex + 1) / loggingFileMaxDataCount);
                        k7geStatuses.CH6MeasureStatuses.Add(new MeasureStatus(
                            rowData[32] == 1,
                            rowData[33] == 1,
                            rowData[34] == 1,
                            rowData[35] == 1,
                            rowData[36] == 1,
                            timeStampIndex: iTimeStampLocalData + (ch6LogFileNo * loggingFileMaxDataCount)));
                    }

                    if (k7ge.MaximumCH >= MaximumCH.MaximumCH7)
                    {
                        if (double.NaN.CompareTo(rowData[37]) == 0)
                        {
                            continue;
                        }

                        var lastLog = k7geStatuses.CH7MeasureStatuses.LastOrDefault();
                        int ch7LogFileNo = lastLog == null ? 0 : (int)Math.Floor((double)(k7geStatuses.CH7MeasureStatuses.Last().TimeStampIndex + 1) / loggingFileMaxDataCount);
                        k7geStatuses.CH7MeasureStatuses.Add(new MeasureStatus(
                            rowData[37] == 1,
                            rowData[38] == 1,
                            rowData[39] == 1,
                            rowData[40] == 1,
                            rowData[41] == 1,
                            timeStampIndex: iTimeStampLocalData + (ch7LogFileNo * loggingFileMaxDataCount)));
                    }

                    // CH8 is the last channel, so a plain if has the same effect as the continue
                    // used for the lower channels.
                    if (k7ge.MaximumCH >= MaximumCH.MaximumCH8)
                    {
                        if (double.NaN.CompareTo(rowData[42]) != 0)
                        {
                            var lastLog = k7geStatuses.CH8MeasureStatuses.LastOrDefault();
                            int ch8LogFileNo = lastLog == null ? 0 : (int)Math.Floor((double)(k7geStatuses.CH8MeasureStatuses.Last().TimeStampIndex + 1) / loggingFileMaxDataCount);
                            k7geStatuses.CH8MeasureStatuses.Add(new MeasureStatus(
                                rowData[42] == 1,
                                rowData[43] == 1,
                                rowData[44] == 1,
                                rowData[45] == 1,
                                rowData[46] == 1,
                                timeStampIndex: iTimeStampLocalData + (ch8LogFileNo * loggingFileMaxDataCount)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the main unit file first and returns its file name; the sensor files written
        /// afterwards don't change the return value. loggingData is split into blocks of 51
        /// parameters per sensor, and integer division drops a trailing partial block. Example: 110
        /// parameters give 2 blocks, 0–50 and 51–101, and the last 8 are not written.
        /// </summary>
        private string ExportK6pmLoggingFile(string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K6pmStatuses k6pmStatuses)
        {
            // The main unit pass gets an empty currentSensorIndex and isMainUnit true, which
            // selects the header made of main unit status names.
            string mainUnitLoggingFileName = SaveK6pmLogFile(fileLocation, recentFileName, timeStamps, loggingData, k6pmStatuses, string.Empty, true);

            if (loggingData != null && loggingData.Count > 0)
            {
                int sensorLoggingFilesCount = loggingData.Count / 51;

                for (int iSensorLoggingFile = 0; iSensorLoggingFile < sensorLoggingFilesCount; iSensorLoggingFile++)
                {
                    // The range end is exclusive, so block k covers indexes 51k to 51k + 50.
                    IReadOnlyList<LoggingParameter>? parameters = loggingData.Take(new Range(iSensorLoggingFile * 51, (iSensorLoggingFile * 51) + 51)).ToList().AsReadOnly();

                    if (parameters != null && parameters.Count() == 51)
                    {
                        // The first parameter's symbol names the sensor folder and is the key into
                        // both status dictionaries below.
                        string? symbol = parameters.First().Features.Symbol.Body;
                        string folderPath = Path.Combine(fileLocation, string.Format(formatSensorFolder, symbol));

                        if (!Directory.Exists(folderPath))
                        {
                            Directory.CreateDirectory(folderPath);
                        }

                        var existLoggingFiles = Directory.GetFiles(folderPath, @"*.csv");
                        string recentFileNameLocalData = string.Empty;

                        if (existLoggingFiles != null && existLoggingFiles.Length > 0)
                        {
                            // The name that sorts last among the folder's CSV files is passed on
                            // as the latest file. If the folder has none, an empty name is passed.
                            recentFileNameLocalData = Path.GetFileName(existLoggingFiles.OrderBy(x => x).Last());
                        }

                        var statusesPerSensor = k6pmStatuses.SensorStatuses[symbol];
                        var alarmsPerSensor = k6pmStatuses.AlarmSensorStatuses[symbol];

                        // A new K6pmStatuses that holds only this sensor's entries keeps other
                        // sensors' status columns out of this sensor's header.
                        K6pmStatuses tempK6pmStatuses = new K6pmStatuses();
                        tempK6pmStatuses.SensorStatuses[symbol] = statusesPerSensor;
                        tempK6pmStatuses.AlarmSensorStatuses[symbol] = alarmsPerSensor;

                        // The returned name is discarded, so a failed write for one sensor doesn't
                        // stop the remaining sensors.
                        SaveK6pmLogFile(folderPath, recentFileNameLocalData, timeStamps, parameters, tempK6pmStatuses, symbol);
                    }
                }
            }

            return mainUnitLoggingFileName;
        }

        /// <summary>
        /// Returns one of three things: the file name (not the full path) of the last file written;
        /// recentFileName unchanged when there is nothing to write; or null when a header or row
        /// write fails, in which case files already written stay on disk. Item1 of the split result
        /// is the existing file to continue, or null. Item2 holds a start and end row index for
        /// each file-sized range.
        /// </summary>
        private string SaveK6pmLogFile(string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K6pmStatuses k6pmStatuses, string currentSensorIndex, bool isMainUnit = false)
        {
            var separatedDataIndexes = GetSeparatedIndexes(timeStamps, fileLocation, recentFileName);

            if (!separatedDataIndexes.Item2.Any())
            {
                return recentFileName;
            }

            string result = string.Empty;
            // Main unit files use subNameMainUnit. Sensor files reuse the formatted folder name
            // built from the first parameter's symbol.
            string subName = isMainUnit ? subNameMainUnit : string.Format(formatSensorFolder, loggingData.First().Features.Symbol.Body);
            string? recentLoggingDataFileName = separatedDataIndexes.Item1;

            if (recentLoggingDataFileName != null)
            {
                // Example with loggingFileMaxDataCount 1000: a first range starting at 2000 begins
                // a new file, while one starting at 2345 is appended to the existing file.
                var startEndIndex = separatedDataIndexes.Item2.First();

                // In case of extracting separated index of this result in that separated index can be able to split last existing logging file.
                if (startEndIndex.Item1 % loggingFileMaxDataCount == 0)
                {
                    // Create new logging file.
                    result = CreateK6pmLoggingDataFileName(DateTime.Now, subName);

                    // Prevent duplicated logging file name.
                    string fullFileName = Path.Combine(fileLocation, result);
                    // A new name is built from the current time until no file with that name
                    // exists in the folder.
                    while (File.Exists(fullFileName))
                    {
                        result = CreateK6pmLoggingDataFileName(DateTime.Now, subName);
                        fullFileName = Path.Combine(fileLocation, result);
                    }

                    // Rows are appended only after the header write, in overwrite mode, succeeds.
                    if (!ExportK6pmLoggingDataHeaderAsCsv(fullFileName, loggingData, k6pmStatuses, isMainUnit))
                    {
                        return default;
                    }

                    // Add logging data to exporting logging file.
                    if (!AppendK6pmLoggingDataToCsv(fullFileName, timeStamps, loggingData, k6pmStatuses, startEndIndex.Item1, startEndIndex.Item2, currentSensorIndex, isMainUnit))
                    {
                        return default;
                    }
                }
                else
                {
                    // Append logging data to recent exporting logging file.
                    if (!AppendK6pmLoggingDataToCsv(recentLoggingDataFileName, timeStamps, loggingData, k6pmStatuses, startEndIndex.Item1, startEndIndex.Item2, currentSensorIndex, isMainUnit))
                    {
                        return default;
                    }
                    // Only the file name is kept, the same form the new-file branches return.
                    result = Path.GetFileName(recentLoggingDataFileName);
                }

                // Every range after the first goes into a new file.
                if (separatedDataIndexes.Item2.Count() > 1)
                {
                    foreach (var startEndPosAdditionally in separatedDataIndexes.Item2.Skip(1))
                    {
                        result = CreateK6pmLoggingDataFileName(DateTime.Now, subName);

                        // Prevent duplicated logging file name.
                        string fullFileName = Path.Combine(fileLocation, result);
                        while (File.Exists(fullFileName))
                        {
                            result = CreateK6pmLoggingDataFileName(DateTime.Now, subName);
                            fullFileName = Path.Combine(fileLocation, result);
                        }

                        if (!ExportK6pmLoggingDataHeaderAsCsv(fullFileName, loggingData, k6pmStatuses, isMainUnit))
                        {
                            return default;
                        }

                        // Add logging data to exporting logging file.
                        if (!AppendK6pmLoggingDataToCsv(fullFileName, timeStamps, loggingData, k6pmStatuses, startEndPosAdditionally.Item1, startEndPosAdditionally.Item2, currentSensorIndex, isMainUnit))
                        {
                            return default;
                        }
                    }
                }

                return result;
            }
            else
            {
                // With no existing file to continue, each range starts a new file, and result ends
                // as the name of the last one.
                foreach (var startEndPos in separatedDataIndexes.Item2)
                {
                    result = CreateK6pmLoggingDataFileName(DateTime.Now, subName);

                    // Prevent duplicated logging file name.
                    string fullFileName = Path.Combine(fileLocation, result);
                    while (File.Exists(fullFileName))
                    {
                        result = CreateK6pmLoggingDataFileName(DateTime.Now, subName);
                        fullFileName = Path.Combine(fileLocation, result);
                    }

                    if (!ExportK6pmLoggingDataHeaderAsCsv(fullFileName, loggingData, k6pmStatuses, isMainUnit))
                    {
                        return default;
                    }

                    // Add logging data to exporting logging file.
                    if (!AppendK6pmLoggingDataToCsv(fullFileName, timeStamps, loggingData, k6pmStatuses, startEndPos.Item1, startEndPos.Item2, currentSensorIndex, isMainUnit))
                    {
                        return default;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Writes two lines in overwrite mode, csvSeperatorDefinition and then the header, and
        /// returns the writer's result. The main unit header lists the timestamp column and the
        /// main unit status names. A sensor header lists the parameter names, then status names for
        /// each sensor entry that has items, then alarm status names.
        /// </summary>
        private bool ExportK6pmLoggingDataHeaderAsCsv(string filePath, IReadOnlyList<LoggingParameter> parameters, K6pmStatuses k6pmStatuses, bool isMainUnit = false)
        {
            List<string> lines = new List<string>();

            lines.Add(csvSeperatorDefinition);

            // The empty array only seeds Concat and adds no columns.
            string[] defaultArrayForLogging = new string[] { };
            string headerLine = string.Empty;
            // A literal comma follows the timestamp header, while the other columns are joined
            // with csvSeparator.
            headerLine += timeStampHeader + ",";

            if (isMainUnit)
            {
                headerLine += string.Join(csvSeparator, defaultArrayForLogging.Concat(MainUnitStatus.GetStatusDetailNames()));
            }
            else
            {
                headerLine += string.Join(csvSeparator, defaultArrayForLogging.Concat(parameters.Select(p => p.Features.Name)));

                // Separates the last parameter name from the first status name.
                headerLine += csvSeparator;

                foreach (var keyValue in k6pmStatuses.SensorStatuses)
                {
                    if (keyValue.Value.Count > 0)
                    {
                        // Sensor keys must be integer text, because int.Parse throws
                        // FormatException otherwise and nothing here catches it. Each status group
                        // ends with a separator, so the alarm names follow directly.
                        headerLine += string.Join(csvSeparator, defaultArrayForLogging.Concat(StatusPerSensor.GetStatusDetailNames(int.Parse(keyValue.Key))));
                        headerLine += csvSeparator;
                    }
                }

                foreach (var keyValue in k6pmStatuses.AlarmSensorStatuses)
                {
                    if (keyValue.Value.Count > 0)
                    {
                        // Alarm groups are joined without a trailing separator.
                        headerLine += string.Join(csvSeparator, defaultArrayForLogging.Concat(AlarmStatusPerSensor.GetStatusDetailNames(int.Parse(keyValue.Key))));
                    }
                }
            }

            lines.Add(headerLine);

            return csvWriter.WriteLines(lines, filePath, isAppend: false);
        }
    }
}
