/*
 * Writes K6CM, K7TM and KM logging exports as CSV files of at most loggingFileMaxDataCount rows
 * each, and builds K7GE rows. Each export first asks GetSeparatedIndexes where the previous file
 * stopped. That method reads the file's last timestamp and finds the matching row in the new
 * timestamps at millisecond accuracy. It then cuts the remaining rows into chunks that never cross
 * a multiple of loggingFileMaxDataCount. The first chunk is appended to the previous file unless
 * it starts on such a multiple; every other chunk goes to a newly named file that gets a header
 * first. The name of the last file written is returned, and null reports a failed write.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DDTool.Application.Common.ExtensionMethod;
using DDTool.Application.Common.Interface;
using DDTool.Domain;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
namespace DDTool.Application.DataFile
{
    public partial class DataFileService : IDataFileService, IApplicationService
    {
        /// <summary>
        /// Returns the last file name written. It returns recentFileName unchanged when there is
        /// nothing to write, and null when a header or row write fails. Files completed before a
        /// failure stay on disk. The returned name has the same form as the recentFileName
        /// argument, relative to fileLocation.
        /// </summary>
        private string? ExportK6cmLoggingFile(string fileLocation, string? recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K6cmStatuses k6cmStatuses, K6cm k6cm)
        {
            (var recentFilePath, var indexes) = GetSeparatedIndexes(timeStamps, fileLocation, recentFileName);
            // No chunks means the rows are already in the previous file, or there are no rows, so
            // nothing is written.
            if (!indexes.Any()) return recentFileName;

            var filename = string.Empty;
            // A non-null path means the previous file exists, so the first chunk may continue it.
            if (recentFilePath != null)
            {
                var firstIndex = indexes.First();
                // A first chunk starting on a multiple of loggingFileMaxDataCount begins a new
                // file, because chunking cuts exactly there. This also covers the case where the
                // last stored time was not found and chunking restarted at 0: the rows go to a new
                // file instead of after the old ones.
                if (firstIndex.startIndex % loggingFileMaxDataCount == 0)
                {
                    filename = CreateLoggingDataFileName(DateTime.Now);
                    var filePath = Path.Combine(fileLocation, filename);
                    // The name is regenerated with a fresh DateTime.Now until no file with that
                    // path exists, so an existing file is not reused.
                    while (File.Exists(filePath))
                    {
                        filename = CreateLoggingDataFileName(DateTime.Now);
                        filePath = Path.Combine(fileLocation, filename);
                    }
                    // The header is written before any rows; a failure at either step makes the
                    // export return null.
                    if (!K6cmExportLoggingDataHeaderAsCsv(filePath, loggingData, k6cm)) return null;
                    if (!AppendLoggingK6cmDataToCsv(filePath, timeStamps, loggingData, k6cmStatuses, firstIndex.startIndex, firstIndex.count, k6cm)) return null;
                }
                else
                {
                    // Continuing the previous file appends rows only, with no second header, and
                    // keeps that file's name as the result.
                    if (!AppendLoggingK6cmDataToCsv(recentFilePath, timeStamps, loggingData, k6cmStatuses, firstIndex.startIndex, firstIndex.count, k6cm)) return null;
                    filename = Path.GetFileName(recentFilePath);
                }

                // Every chunk after the first starts on a multiple of loggingFileMaxDataCount, so
                // each gets its own new file, and filename ends as the last one created.
                if (indexes.Count() > 1)
                {
                    foreach (var index in indexes.Skip(1))
                    {
                        filename = CreateLoggingDataFileName(DateTime.Now);
                        var filePath = Path.Combine(fileLocation, filename);
                        while (File.Exists(filePath))
                        {
                            filename = CreateLoggingDataFileName(DateTime.Now);
                            filePath = Path.Combine(fileLocation, filename);
                        }
                        if (!K6cmExportLoggingDataHeaderAsCsv(filePath, loggingData, k6cm)) return null;
                        if (!AppendLoggingK6cmDataToCsv(filePath, timeStamps, loggingData, k6cmStatuses, index.startIndex, index.count, k6cm)) return null;
                    }
                }
            }
            else
            {
                // Without a previous file, every chunk, the first included, starts a new file with
                // a header.
                foreach ((var startIndex, var count) in indexes)
                {
                    filename = CreateLoggingDataFileName(DateTime.Now);
                    var filePath = Path.Combine(fileLocation, filename);
                    while (File.Exists(filePath))
                    {
                        filename = CreateLoggingDataFileName(DateTime.Now);
                        filePath = Path.Combine(fileLocation, filename);
                    }
                    if (!K6cmExportLoggingDataHeaderAsCsv(filePath, loggingData, k6cm)) return null;
                    if (!AppendLoggingK6cmDataToCsv(filePath, timeStamps, loggingData, k6cmStatuses, startIndex, count, k6cm)) return null;
                }
            }

            return filename;
        }
        /// <summary>
        /// Follows the same resume-or-new-file flow as the K6CM export, but headers and rows are
        /// built from K7tmStatuses.
        /// </summary>
        private string? ExportK7tmLoggingFile(string fileLocation, string? recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K7tmStatuses k7mtStatuses)
        {
            (var recentFilePath, var indexes) = GetSeparatedIndexes(timeStamps, fileLocation, recentFileName);
            if (!indexes.Any()) return recentFileName;

            var filename = string.Empty;
            if (recentFilePath != null)
            {
                var firstIndex = indexes.First();
                // Example: with 25000 timestamps and the previous file ending at row 12344, the
                // chunks are (12345, 7655) and (20000, 5000). 12345 is not a multiple of 10000, so
                // the first chunk is appended to the previous file and the second opens a new one.
                if (firstIndex.startIndex % loggingFileMaxDataCount == 0)
                {
                    filename = CreateLoggingDataFileName(DateTime.Now);
                    var filePath = Path.Combine(fileLocation, filename);
                    while (File.Exists(filePath))
                    {
                        filename = CreateLoggingDataFileName(DateTime.Now);
                        filePath = Path.Combine(fileLocation, filename);
                    }
                    if (!ExportLoggingDataK7tmHeaderAsCsv(filePath, loggingData, k7mtStatuses)) return null;
                    if (!AppendLoggingDataK7tmToCsv(filePath, timeStamps, loggingData, k7mtStatuses, firstIndex.startIndex, firstIndex.count)) return null;
                }
                else
                {
                    if (!AppendLoggingDataK7tmToCsv(recentFilePath, timeStamps, loggingData, k7mtStatuses, firstIndex.startIndex, firstIndex.count)) return null;
                    filename = Path.GetFileName(recentFilePath);
                }

                if (indexes.Count() > 1)
                {
                    foreach (var index in indexes.Skip(1))
                    {
                        filename = CreateLoggingDataFileName(DateTime.Now);
                        var filePath = Path.Combine(fileLocation, filename);
                        while (File.Exists(filePath))
                        {
                            filename = CreateLoggingDataFileName(DateTime.Now);
                            filePath = Path.Combine(fileLocation, filename);
                        }
                        if (!ExportLoggingDataK7tmHeaderAsCsv(filePath, loggingData, k7mtStatuses)) return null;
                        if (!AppendLoggingDataK7tmToCsv(filePath, timeStamps, loggingData, k7mtStatuses, index.startIndex, index.count)) return null;
                    }
                }
            }
            else
            {
                foreach ((var startIndex, var count) in indexes)
                {
                    filename = CreateLoggingDataFileName(DateTime.Now);
                    var filePath = Path.Combine(fileLocation, filename);
                    while (File.Exists(filePath))
                    {
                        filename = CreateLoggingDataFileName(DateTime.Now);
                        filePath = Path.Combine(fileLocation, filename);
                    }
                    if (!ExportLoggingDataK7tmHeaderAsCsv(filePath, loggingData, k7mtStatuses)) return null;
                    if (!AppendLoggingDataK7tmToCsv(filePath, timeStamps, loggingData, k7mtStatuses, startIndex, count)) return null;
                }
            }

            return filename;
        }
        /// <summary>
        /// Follows the same flow with the KM header and row builder. That builder indexes
        /// kmStatuses.Statuses by row, so the list must cover every exported timestamp.
        /// </summary>
        private string? ExportKmLoggingFile(string fileLocation, string? recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, KmStatuses kmStatuses)
        {
            (var recentFilePath, var indexes) = GetSeparatedIndexes(timeStamps, fileLocation, recentFileName);
            if (!indexes.Any()) return recentFileName;

            var filename = string.Empty;
            if (recentFilePath != null)
            {
                var firstIndex = indexes.First();
                if (firstIndex.startIndex % loggingFileMaxDataCount == 0)
                {
                    filename = CreateLoggingDataFileName(DateTime.Now);
                    var filePath = Path.Combine(fileLocation, filename);
                    while (File.Exists(filePath))
                    {
                        filename = CreateLoggingDataFileName(DateTime.Now);
                        filePath = Path.Combine(fileLocation, filename);
                    }
                    if (!ExportKmLoggingDataHeaderAsCsv(filePath, loggingData)) return null;
                    if (!AppendKmLoggingDataToCsv(filePath, timeStamps, loggingData, kmStatuses, firstIndex.startIndex, firstIndex.count)) return null;
                }
                else
                {
                    if (!AppendKmLoggingDataToCsv(recentFilePath, timeStamps, loggingData, kmStatuses, firstIndex.startIndex, firstIndex.count)) return null;
                    filename = Path.GetFileName(recentFilePath);
                }

                if (indexes.Count() > 1)
                {
                    foreach (var index in indexes.Skip(1))
                    {
                        filename = CreateLoggingDataFileName(DateTime.Now);
                        var filePath = Path.Combine(fileLocation, filename);
                        while (File.Exists(filePath))
                        {
                            filename = CreateLoggingDataFileName(DateTime.Now);
                            filePath = Path.Combine(fileLocation, filename);
                        }
                        if (!ExportKmLoggingDataHeaderAsCsv(filePath, loggingData)) return null;
                        if (!AppendKmLoggingDataToCsv(filePath, timeStamps, loggingData, kmStatuses, index.startIndex, index.count)) return null;
                    }
                }
            }
            else
            {
                foreach ((var startIndex, var count) in indexes)
                {
                    filename = CreateLoggingDataFileName(DateTime.Now);
                    var filePath = Path.Combine(fileLocation, filename);
                    while (File.Exists(filePath))
                    {
                        filename = CreateLoggingDataFileName(DateTime.Now);
                        filePath = Path.Combine(fileLocation, filename);
                    }
                    if (!ExportKmLoggingDataHeaderAsCsv(filePath, loggingData)) return null;
                    if (!AppendKmLoggingDataToCsv(filePath, timeStamps, loggingData, kmStatuses, startIndex, count)) return null;
                }
            }

            return filename;
        }
        /// <summary>
        /// Without a previous name, or when that file is gone, the path is null and chunking starts
        /// at row 0. Otherwise the previous path is returned and chunking starts just after the row
        /// matching the file's last timestamp. When the file gives no timestamp or no row matches,
        /// chunking starts at 0.
        /// </summary>
        private (string? recentFilePath, IEnumerable<(int startIndex, int count)> indexes) GetSeparatedIndexes(
            IReadOnlyList<DateTime> timeStamps, string fileLocation, string? recentFileName)
        {
            if (string.IsNullOrEmpty(recentFileName))
                return (null, GetSeparatedIndexesWithEveryMaxCount(timeStamps, startIndex: 0));

            var recentFilePath = Path.Combine(fileLocation, recentFileName);
            if (!File.Exists(recentFilePath))
                return (null, GetSeparatedIndexesWithEveryMaxCount(timeStamps, startIndex: 0));

            var lastTimeStamp = GetLastTimeStamp(recentFilePath);
            if(lastTimeStamp is DateTime lastDataTime)
            {
                // Only a non-negative index is taken as a match; millisecond accuracy depends on
                // the fff suffix that GetTimeStringAsMillisecondsOrder writes.
                var index = DateTimeHelper.IndexOfSameDateTime(timeStamps, lastDataTime, timeAccuracy: DateTimeHelper.TimeAccuracy.MilliSecond);
                if (index >= 0)
                {
                    // Starting at index + 1 skips rows the file already holds. If index is the
                    // last row, no chunks are produced and the exporter writes nothing.
                    return (recentFilePath, GetSeparatedIndexesWithEveryMaxCount(timeStamps, index + 1));
                }
            }
            // The previous path is still returned, but chunks start at 0, so the exporters send
            // the first chunk to a new file.
            return (recentFilePath, GetSeparatedIndexesWithEveryMaxCount(timeStamps, startIndex: 0));
        }

        /// <summary>
        /// CSVファイルの最後のDateTimeを取得
        /// </summary>
        private DateTime? GetLastTimeStamp(string recentFilePath)
        {
            // The whole file is read through csvReader, but only its last line is used; a null or
            // empty result gives null.
            var lines = csvReader.ReadLines(recentFilePath);
            if (lines == null || !lines.Any())
                return null;
            // The time is the first field, before the first separator. A line with no separator,
            // or a first field that is not a date such as a header line, gives null.
            if (lines.Last().IndexOf(csvSeparator) < 0)
                return null;
            if (DateTime.TryParse(lines.Last().Substring(0, lines.Last().IndexOf(csvSeparator)),
                CultureInfo.InvariantCulture, DateTimeStyles.None, out var timeStamp))
            {
                return timeStamp;
            }
            return null;
        }
        /// <summary>
        /// ロギングファイル最大データ数ごとに、startIndexからcountの組み合わせを取得する
        /// </summary>
        private static IEnumerable<(int startIndex, int count)> GetSeparatedIndexesWithEveryMaxCount<T>(IReadOnlyList<T> data, int startIndex)
        {
            // Example: with 10003 items and startIndex 9998, count is 5 and mod 9998, which would
            // cross 10000, so the result is (9998, 2) and (10000, 3). With 25000 items and
            // startIndex 0, the result is (0, 10000), (10000, 10000) and (20000, 5000).
            var list = new List<(int startIndex, int count)>();
            // Empty data or a start at or past the end produces no chunks.
            if (!data.Any() || startIndex >= data.Count) return list;

            var count = data.Count - startIndex;
            // Even when the remaining rows fit in one file's worth, they split in two if they
            // cross a multiple of loggingFileMaxDataCount.
            if (count <= loggingFileMaxDataCount)
            {
                var mod = startIndex % loggingFileMaxDataCount;
                if (mod + count > loggingFileMaxDataCount)
                {
                    var length = loggingFileMaxDataCount - mod;
                    list.Add((startIndex, length));
                    startIndex += length;
                    count -= length;
                }
                list.Add((startIndex, count));
                return list;
            }
            else
            {
                // Each pass runs up to the next multiple of loggingFileMaxDataCount, so only the
                // first chunk can be short because of an unaligned start. The remainder becomes
                // the last chunk as soon as it fits.
                while (count > loggingFileMaxDataCount)
                {
                    var mod = startIndex % loggingFileMaxDataCount;
                    var length = loggingFileMaxDataCount - mod;
                    list.Add((startIndex, length));
                    startIndex += length;
                    count -= length;
                    if (count <= loggingFileMaxDataCount)
                    {
                        list.Add((startIndex, count));
                        break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Builds K7GE rows for startIndex to startIndex+count-1 and appends them in one
        /// csvWriter.WriteLines call, returning its result directly. Each line holds the
        /// millisecond timestamp and parameter cells merged through the same cursor walk as the
        /// K7TM and KM builders. It is padded to 8 parameter columns, followed by 7 device-status
        /// flags and 5 flags for each of 8 channels.
        /// </summary>
        private bool AppendLoggingDataK7geToCsv(string filePath, IReadOnlyList<DateTime> timeStamps,
            IReadOnlyList<LoggingParameter> parameters, K7geStatuses k7geStatuses, int startIndex, int count)
        {
            if (!timeStamps.Any()) return true;

            var writeLines = new List<string>();
            var parameterAccessIndInLoggingParameter = GetParameterAccessIndexes(startIndex, parameters);
            for (int row = startIndex; row < startIndex + count; row++)
            {
                var lineItems = new List<string>();

                lineItems.Add(GetTimeStringAsMillisecondsOrder(timeStamps[row]) ?? ""); //DeviceTime

                for (int c = 0; c < parameters.Count; c++)
                {
                    var nextAccessInd = parameterAccessIndInLoggingParameter[c];
                    if (nextAccessInd == null)
                    {
                        lineItems.Add(string.Empty);
                    }
                    else if (nextAccessInd >= parameters[c].TimeStampIndexes?.Count)
                    {
                        lineItems.Add(string.Empty);
                        parameterAccessIndInLoggingParameter[c] = null;
                    }
                    else
                    {
                        // The pattern match unwraps the cursor and confirms the stored row index
                        // equals this row before the value is read.
                        if (nextAccessInd is int accessInd &&
                            parameters[c].TimeStampIndexes?.ElementAtOrDefault(accessInd) == row)
                        {
                            lineItems.Add(parameters[c].Values?.ElementAtOrDefault(accessInd).ToString(CultureInfo.InvariantCulture) ?? string.Empty);
                            parameterAccessIndInLoggingParameter[c] = parameterAccessIndInLoggingParameter[c] + 1;
                        }
                        else
                        {
                            lineItems.Add(string.Empty);
                        }
                    }
                }

                // Pads to 8 parameter columns so the status columns stay in place. With 5
                // parameters, 3 blanks are added. With 8 or more, the count is zero or negative
                // and the loop adds nothing.
                var fillCount = 8 - parameters.Count;
                if (fillCount != 0)
                {
                    for (int i = 1; i <= fillCount; i++)
                    {
                        lineItems.Add(string.Empty);
                    }
                }

                // Device statuses are matched by position; rows past the end of the list get 7
                // blanks, one per flag.
                if(row< k7geStatuses.DeviceStatuses.Count)
                {
                    // Literal 1 and 0 are the same texts as numberOne and numberZero.
                    lineItems.Add(k7geStatuses.DeviceStatuses[row].ComprehensiveAlarm1 ? "1" : "0");
                    lineItems.Add(k7geStatuses.DeviceStatuses[row].ComprehensiveAlarm2 ? "1" : "0");
                    lineItems.Add(k7geStatuses.DeviceStatuses[row].OperationLevel ? "1" : "0");
                    lineItems.Add(k7geStatuses.DeviceStatuses[row].ManualMeasurement ? "1" : "0");
                    lineItems.Add(k7geStatuses.DeviceStatuses[row].AutomaticMeasurementInProgress ? "1" : "0");
                    lineItems.Add(k7geStatuses.DeviceStatuses[row].RunningTime ? "1" : "0");
                    lineItems.Add(k7geStatuses.DeviceStatuses[row].TriggerInputContacts ? "1" : "0");
                }
                else
                {
                    for (int i = 0; i < 7; i++) lineItems.Add(string.Empty);
                }

                // Each channel list is sparse and searched for the entry whose TimeStampIndex
                // equals the row. An empty list or no match adds 5 blank cells, so the following
                // channels stay aligned.
                if(k7geStatuses.CH1MeasureStatuses.Count > 0)
                {
                    var ch1MeasureStatus = k7geStatuses.CH1MeasureStatuses.Where(x => x.TimeStampIndex == row).FirstOrDefault();
                    if(ch1MeasureStatus is not null)
                    {
                        lineItems.Add(ch1MeasureStatus.CHAlarm1 ? "1" : "0");
                        lineItems.Add(ch1MeasureStatus.CHAlarm2 ? "1" : "0");
                        lineItems.Add(ch1MeasureStatus.CHAutomaticMeasurement ? "1" : "0");
                        lineItems.Add(ch1MeasureStatus.CHMeasurementFailed ? "1" : "0");
                        lineItems.Add(ch1MeasureStatus.CHAutomaticMeasurementStopped ? "1" : "0");
                    }
                    else
                    {
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                    }
                }
                else
                {
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                }


                // Channels 2 to 8 repeat the channel 1 block with their own lists, in fixed order,
                // each adding exactly 5 cells.
                if (k7geStatuses.CH2MeasureStatuses.Count > 0)
                {
                    var ch2MeasureStatus = k7geStatuses.CH2MeasureStatuses.Where(x => x.TimeStampIndex == row).FirstOrDefault();
                    if (ch2MeasureStatus is not null)
                    {
                        lineItems.Add(ch2MeasureStatus.CHAlarm1 ? "1" : "0");
                        lineItems.Add(ch2MeasureStatus.CHAlarm2 ? "1" : "0");
                        lineItems.Add(ch2MeasureStatus.CHAutomaticMeasurement ? "1" : "0");
                        lineItems.Add(ch2MeasureStatus.CHMeasurementFailed ? "1" : "0");
                        lineItems.Add(ch2MeasureStatus.CHAutomaticMeasurementStopped ? "1" : "0");
                    }
                    else
                    {
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                    }
                }
                else
                {
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                }

                if (k7geStatuses.CH3MeasureStatuses.Count > 0)
                {
                    var ch3MeasureStatus = k7geStatuses.CH3MeasureStatuses.Where(x => x.TimeStampIndex == row).FirstOrDefault();
                    if (ch3MeasureStatus is not null)
                    {
                        lineItems.Add(ch3MeasureStatus.CHAlarm1 ? "1" : "0");
                        lineItems.Add(ch3MeasureStatus.CHAlarm2 ? "1" : "0");
                        lineItems.Add(ch3MeasureStatus.CHAutomaticMeasurement ? "1" : "0");
                        lineItems.Add(ch3MeasureStatus.CHMeasurementFailed ? "1" : "0");
                        lineItems.Add(ch3MeasureStatus.CHAutomaticMeasurementStopped ? "1" : "0");
                    }
                    else
                    {
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                    }
                }
                else
                {
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                }

                if (k7geStatuses.CH4MeasureStatuses.Count > 0)
                {
                    var ch4MeasureStatus = k7geStatuses.CH4MeasureStatuses.Where(x => x.TimeStampIndex == row).FirstOrDefault();
                    if (ch4MeasureStatus is not null)
                    {
                        lineItems.Add(ch4MeasureStatus.CHAlarm1 ? "1" : "0");
                        lineItems.Add(ch4MeasureStatus.CHAlarm2 ? "1" : "0");
                        lineItems.Add(ch4MeasureStatus.CHAutomaticMeasurement ? "1" : "0");
                        lineItems.Add(ch4MeasureStatus.CHMeasurementFailed ? "1" : "0");
                        lineItems.Add(ch4MeasureStatus.CHAutomaticMeasurementStopped ? "1" : "0");
                    }
                    else
                    {
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                    }
                }
                else
                {
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                }

                if (k7geStatuses.CH5MeasureStatuses.Count > 0)
                {
                    var ch5MeasureStatus = k7geStatuses.CH5MeasureStatuses.Where(x => x.TimeStampIndex == row).FirstOrDefault();
                    if (ch5MeasureStatus is not null)
                    {
                        lineItems.Add(ch5MeasureStatus.CHAlarm1 ? "1" : "0");
                        lineItems.Add(ch5MeasureStatus.CHAlarm2 ? "1" : "0");
                        lineItems.Add(ch5MeasureStatus.CHAutomaticMeasurement ? "1" : "0");
                        lineItems.Add(ch5MeasureStatus.CHMeasurementFailed ? "1" : "0");
                        lineItems.Add(ch5MeasureStatus.CHAutomaticMeasurementStopped ? "1" : "0");
                    }
                    else
                    {
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                    }
                }
                else
                {
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                }

                if (k7geStatuses.CH6MeasureStatuses.Count > 0)
                {
                    var ch6MesureStatus = k7geStatuses.CH6MeasureStatuses.Where(x => x.TimeStampIndex == row).FirstOrDefault();
                    if (ch6MesureStatus is not null)
                    {
                        lineItems.Add(ch6MesureStatus.CHAlarm1 ? "1" : "0");
                        lineItems.Add(ch6MesureStatus.CHAlarm2 ? "1" : "0");
                        lineItems.Add(ch6MesureStatus.CHAutomaticMeasurement ? "1" : "0");
                        lineItems.Add(ch6MesureStatus.CHMeasurementFailed ? "1" : "0");
                        lineItems.Add(ch6MesureStatus.CHAutomaticMeasurementStopped ? "1" : "0");
                    }
                    else
                    {
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                    }
                }
                else
                {
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                }

                if (k7geStatuses.CH7MeasureStatuses.Count > 0)
                {
                    var ch7MeasureStatus = k7geStatuses.CH7MeasureStatuses.Where(x => x.TimeStampIndex == row).FirstOrDefault();
                    if (ch7MeasureStatus is not null)
                    {
                        lineItems.Add(ch7MeasureStatus.CHAlarm1 ? "1" : "0");
                        lineItems.Add(ch7MeasureStatus.CHAlarm2 ? "1" : "0");
                        lineItems.Add(ch7MeasureStatus.CHAutomaticMeasurement ? "1" : "0");
                        lineItems.Add(ch7MeasureStatus.CHMeasurementFailed ? "1" : "0");
                        lineItems.Add(ch7MeasureStatus.CHAutomaticMeasurementStopped ? "1" : "0");
                    }
                    else
                    {
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                    }
                }
                else
                {
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                }

                // Channel 8 is the last block, so its flags end every line.
                if (k7geStatuses.CH8MeasureStatuses.Count > 0)
                {
                    var ch8MeasureStatus = k7geStatuses.CH8MeasureStatuses.Where(x => x.TimeStampIndex == row).FirstOrDefault();
                    if (ch8MeasureStatus is not null)
                    {
                        lineItems.Add(ch8MeasureStatus.CHAlarm1 ? "1" : "0");
                        lineItems.Add(ch8MeasureStatus.CHAlarm2 ? "1" : "0");
                        lineItems.Add(ch8MeasureStatus.CHAutomaticMeasurement ? "1" : "0");
                        lineItems.Add(ch8MeasureStatus.CHMeasurementFailed ? "1" : "0");
                        lineItems.Add(ch8MeasureStatus.CHAutomaticMeasurementStopped ? "1" : "0");
                    }
                    else
                    {
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                        lineItems.Add(string.Empty);
                    }
                }
                else
                {
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                    lineItems.Add(string.Empty);
                }

                // With up to 8 parameters, every line has 1 + 8 + 7 + 40 = 56 cells; more
                // parameters widen only the parameter section.
                writeLines.Add(string.Join(csvSeparator, lineItems));
            }

            // A false result from csvWriter is passed straight back to the caller.
            return csvWriter.WriteLines(writeLines, filePath, true);
        }
    }
}
