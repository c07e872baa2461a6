/*
 * Turns K7TM and KM logging data into comma-separated text lines and appends them to a CSV file
 * through csvWriter. It also holds helpers that read CSV lines back into timestamps and sparse
 * per-feature index/value lists, a recycle-bin file delete, and the class's constant names and
 * limits. Each append method walks rows startIndex to startIndex+count-1 of the timestamp list.
 * Sparse parameter series are merged in through cursors from GetParameterAccessIndexes, so a value
 * lands only on the row its stored row index names. Status flags follow as 1 or 0, or as blank
 * cells when no status exists for that row, so every line keeps the same column count.
 */
using DDTool.Application.Common.ExtensionMethod;
using DDTool.Application.Common.Interface;
using DDTool.Domain.Common.Interface;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using KM = DDTool.Domain.MonitoringDevice.KM;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;

namespace DDTool.Application.DataFile
{
    #region Interface
    #endregion

    #region Implement
    /// <summary>
    /// データファイルに関するアプリケーションサービスを提供する
    /// </summary>
    public partial class DataFileService : IDataFileService, IApplicationService
    {
        #region methods
        /// <summary>
        /// Builds one CSV line per row and appends them all in a single csvWriter.WriteLines call,
        /// returning its result. Each line holds the millisecond timestamp and one cell per
        /// parameter. Then come 9 device-status cells and, for each of the K7tm.MaximumChannel
        /// channels, 8 monitoring, 6 measure and 4 alarm cells. timeStamps must reach index
        /// startIndex+count-1. MonitoringStatuses, MeasureStatuses and AlarmStatus must each hold
        /// one list per channel.
        /// </summary>
        private bool AppendLoggingDataK7tmToCsv(string filePath, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> parameters, K7tmStatuses k7tmStatuses, int startIndex, int count)
        {
            // An empty timestamp list writes nothing and still counts as success.
            if (!timeStamps.Any())
            {
                return true;
            }

            List<string> content = new List<string>();
            // One cursor per parameter into its TimeStampIndexes/Values pair. The loop advances a
            // cursor only when the stored row index equals the current row, which relies on each
            // TimeStampIndexes list being in ascending order.
            List<int?> parameterAccessIndexes = GetParameterAccessIndexes(startIndex, parameters);

            for (int row = startIndex; row < startIndex + count; row++)
            {
                List<string> rowString = new List<string>();
                rowString.Add(GetTimeStringAsMillisecondsOrder(timeStamps[row]) ?? "");

                for (int index = 0; index < parameters.Count; index++)
                {
                    // A null cursor means the parameter has no data, or no stored row at or after
                    // the rows still to write, so the cell stays blank.
                    if (parameterAccessIndexes[index] == null)
                    {
                        rowString.Add(string.Empty);//全て取り終わっていたら飛ばす
                        continue;
                    }

                    //パラメータの最終インデックス以上の場合、以降は取得しない
                    if (parameterAccessIndexes[index] >= parameters[index].TimeStampIndexes?.Count)
                    {
                        // Setting the cursor to null sends later rows to the cheaper null branch
                        // above.
                        rowString.Add(string.Empty);
                        parameterAccessIndexes[index] = null;
                        continue;
                    }

                    //タイミングが行の日にち以前かどうか判断するため、配列を触る
                    if (parameterAccessIndexes[index] != null && parameters[index].TimeStampIndexes?.ElementAtOrDefault((int)parameterAccessIndexes[index]) == row)
                    {
                        // Example: TimeStampIndexes [2, 5, 9] with startIndex 4 gives cursor 1.
                        // Row 4 is blank, row 5 writes Values[1] and moves the cursor to 2, rows 6
                        // to 8 are blank, and row 9 writes Values[2]. If Values is null, the
                        // null-conditional chain yields null and the cell is blank.
                        rowString.Add(parameters[index].Values?.ElementAtOrDefault((int)parameterAccessIndexes[index]).ToString(CultureInfo.InvariantCulture) ?? string.Empty);
                        parameterAccessIndexes[index]++;//インデックスを進める。
                        continue;
                    }
                    // The next stored row index lies after this row, so the cell is blank and the
                    // cursor stays where it is.
                    rowString.Add(string.Empty);
                }
                // Device statuses are matched by position, so entry row belongs to timestamp row.
                // Rows past the end of the list get blank cells instead of flags.
                if (k7tmStatuses.DeviceStatuses.Count > 0 && row < k7tmStatuses.DeviceStatuses.Count)
                {
                    rowString.Add(k7tmStatuses.DeviceStatuses[row].HeaterDeteriorationAlarmWarning ? numberOne : numberZero);
                    rowString.Add(k7tmStatuses.DeviceStatuses[row].HeaterDeteriorationAlarmCritical ? numberOne : numberZero);
                    rowString.Add(k7tmStatuses.DeviceStatuses[row].LastResistanceValueChangeRateAlarm ? numberOne : numberZero);
                    rowString.Add(k7tmStatuses.DeviceStatuses[row].HeaterBurnoutAlarm ? numberOne : numberZero);
                    rowString.Add(k7tmStatuses.DeviceStatuses[row].IsOnOperation ? numberOne : numberZero);
                    rowString.Add(k7tmStatuses.DeviceStatuses[row].IsOnOperationStopped ? numberOne : numberZero);
                    rowString.Add(k7tmStatuses.DeviceStatuses[row].IsDeviceError ? numberOne : numberZero);
                    rowString.Add(k7tmStatuses.DeviceStatuses[row].IsRunningTimeMeasurementError ? numberOne : numberZero);
                    rowString.Add(k7tmStatuses.DeviceStatuses[row].RunningTime ? numberOne : numberZero);
                }
                else
                {
                    // This 9 must equal the number of device-status cells above, or every channel
                    // column after it shifts.
                    rowString.AddRange(Enumerable.Repeat(string.Empty, 9));
                }

                // Channel status lists are sparse: each is searched for the entry whose
                // TimeStampIndex equals the row, and the first match wins if there are several.
                for (int channel = 0; channel < K7tm.MaximumChannel; channel++)
                {
                    K7tmMonitoringStatus monitoringStatus = k7tmStatuses.MonitoringStatuses[channel].FirstOrDefault(x => x.TimeStampIndex == row);
                    if(monitoringStatus != null)
                    {
                        rowString.Add(monitoringStatus.ReferenceResistanceValueEvaluationState ? numberOne : numberZero);
                        rowString.Add(monitoringStatus.IsReferenceResistanceValueRegistrationSucceeded ? numberOne : numberZero);
                        rowString.Add(monitoringStatus.IsReferenceResistanceValueTemporarilyRegistered ? numberOne : numberZero);
                        rowString.Add(monitoringStatus.IsReferenceResistanceValueRegistered ? numberOne : numberZero);
                        rowString.Add(monitoringStatus.StabilizedState ? numberOne : numberZero);
                        rowString.Add(monitoringStatus.StabilizationConditionPowerTemperature ? numberOne : numberZero);
                        rowString.Add(monitoringStatus.StabilizationConditionResistanceValue ? numberOne : numberZero);
                        rowString.Add(monitoringStatus.IsInputPresent ? numberOne : numberZero);
                    }
                    else
                    {
                        // The blank counts 8, 6 and 4 equal the flag counts of their groups, so
                        // each channel block is always 18 cells wide.
                        rowString.AddRange(Enumerable.Repeat(string.Empty, 8));
                    }
                    K7tmMeasureStatus measureStatus = k7tmStatuses.MeasureStatuses[channel].FirstOrDefault(x => x.TimeStampIndex == row);
                    if(measureStatus != null)
                    {
                        rowString.Add(measureStatus.IsResistanceValueOutOfRangeError ? numberOne : numberZero);
                        rowString.Add(measureStatus.IsVoltageValueOutOfRangeError ? numberOne : numberZero);
                        rowString.Add(measureStatus.IsCurrentValueOutOfRangeError ? numberOne : numberZero);
                        rowString.Add(measureStatus.IsTemperatureDataNotRefreshedError ? numberOne : numberZero);
                        rowString.Add(measureStatus.IsNotStabilizedError ? numberOne : numberZero);
                        rowString.Add(measureStatus.IsADError ? numberOne : numberZero);
                    }
                    else
                    {
                        rowString.AddRange(Enumerable.Repeat(string.Empty, 6));
                    }
                    K7tmAlarmStatus alarmStatus = k7tmStatuses.AlarmStatus[channel].FirstOrDefault(x => x.TimeStampIndex == row);
                    if(alarmStatus != null)
                    {
                        //アラームログデータの内容を出力
                        rowString.Add(alarmStatus.HeaterDeteriorationAlarmWarning ? numberOne : numberZero);
                        rowString.Add(alarmStatus.HeaterDeteriorationAlarmCritical ? numberOne : numberZero);
                        rowString.Add(alarmStatus.LastResistanceValueChangeRateAlarm ? numberOne : numberZero);
                        rowString.Add(alarmStatus.HeaterBurnoutAlarm ? numberOne : numberZero);
                    }
                    else
                    {
                        rowString.AddRange(Enumerable.Repeat(string.Empty, 4));
                    }
                }

                // Values are formatted with the invariant culture, so decimals use a period and
                // cannot clash with the comma separator.
                content.Add(string.Join(csvSeparator, rowString));
            }
            
            if (!csvWriter.WriteLines(content, filePath, true)) { return false; }
            return true;
        }

        /// <summary>
        /// Uses the same timestamp and parameter layout as the K7TM builder, followed by 11 flags
        /// from kmStatuses.Statuses. The status list is indexed by row with no bounds check, so it
        /// must hold an entry for every row up to startIndex+count-1.
        /// </summary>
        private bool AppendKmLoggingDataToCsv(string filePath, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> parameters, KM.KmStatuses kmStatuses, int startIndex, int count)
        {
            if (!timeStamps.Any())
            {
                return true;
            }

            List<string> content = new List<string>();
            List<int?> parameterAccessIndexes = GetParameterAccessIndexes(startIndex, parameters);

            for (int row = startIndex; row < startIndex + count; row++)
            {
                List<string> rowString = new List<string>();
                rowString.Add(GetTimeStringAsMillisecondsOrder(timeStamps[row]));

                for (int index = 0; index < parameters.Count; index++)
                {
                    if (parameterAccessIndexes[index] == null)
                    {
                        rowString.Add(string.Empty);//全て取り終わっていたら飛ばす
                        continue;
                    }
                    
                    //パラメータの最終インデックス以上の場合、以降は取得しない
                    if (parameterAccessIndexes[index] >= parameters[index].TimeStampIndexes?.Count)
                    {
                        rowString.Add(string.Empty);
                        parameterAccessIndexes[index] = null;
                        continue;
                    }

                    //タイミングが行の日にち以前かどうか判断するため、配列を触る
                    if (parameterAccessIndexes[index] != null && parameters[index].TimeStampIndexes?.ElementAtOrDefault((int)parameterAccessIndexes[index]) == row)
                    {
                        rowString.Add(parameters[index].Values?.ElementAtOrDefault((int)parameterAccessIndexes[index]).ToString(CultureInfo.InvariantCulture) ?? string.Empty);
                        parameterAccessIndexes[index]++;//インデックスを進める。
                        continue;
                    }
                    rowString.Add(string.Empty);
                }

                //ステータスログデータの内容を出力
                rowString.Add(kmStatuses.Statuses[row].MemoryError ? numberOne : numberZero);
                rowString.Add(kmStatuses.Statuses[row].VrOpenPhaseWarning ? numberOne : numberZero);
                rowString.Add(kmStatuses.Statuses[row].VsOpenPhaseWarning ? numberOne : numberZero);
                rowString.Add(kmStatuses.Statuses[row].VtOpenPhaseWarning ? numberOne : numberZero);
                rowString.Add(kmStatuses.Statuses[row].InputFrequencyWarning ? numberOne : numberZero);
                rowString.Add(kmStatuses.Statuses[row].PhaseSequeceWarning ? numberOne : numberZero);
                rowString.Add(kmStatuses.Statuses[row].NegativeActivePowerWarning ? numberOne : numberZero);
                rowString.Add(kmStatuses.Statuses[row].OperatingCondition ? numberOne : numberZero);
                rowString.Add(kmStatuses.Statuses[row].SettingMode ? numberOne : numberZero);
                rowString.Add(kmStatuses.Statuses[row].InternalCommunicationError ? numberOne : numberZero);
                rowString.Add(kmStatuses.Statuses[row].SettingLock ? numberOne : numberZero);

                content.Add(string.Join(csvSeparator, rowString));
            }

            if (!csvWriter.WriteLines(content, filePath, true)) { return false; }
            return true;
        }

        /// <summary>
        /// For each parameter, finds by linear scan the position in TimeStampIndexes of the first
        /// stored row index at or above startIndex. The result is null when Values or
        /// TimeStampIndexes is null or empty, or when every stored index is below startIndex. There
        /// is exactly one entry per parameter, in parameter order. Example: indexes [0, 3, 7] give
        /// 2 for startIndex 4 and null for startIndex 8.
        /// </summary>
        private static List<int?> GetParameterAccessIndexes(int startIndex, IReadOnlyList<LoggingParameter> parameters)
        {
            List<int?> parameterAccessIndexes = new List<int?>();
            for (int index = 0; index < parameters.Count; index++)
            {
                if (parameters[index].Values == null || parameters[index].Values?.Count == 0 ||
                    parameters[index].TimeStampIndexes == null || parameters[index].TimeStampIndexes?.Count == 0)
                {
                    parameterAccessIndexes.Add(null);
                    continue;
                }
                bool isFind = false;
                for (int idx = 0; idx < parameters[index].TimeStampIndexes?.Count; idx++)
                {
                    if (parameters[index].TimeStampIndexes?.ElementAtOrDefault(idx) >= startIndex)
                    {
                        parameterAccessIndexes.Add(idx);
                        isFind = true;
                        break;
                    }
                }
                // Every stored index is below startIndex, so this parameter has nothing to write
                // in the requested range.
                if (!isFind)
                {
                    parameterAccessIndexes.Add(null);
                }
            }
            return parameterAccessIndexes;
        }

        /// <summary>
        /// Reads column targetColumnIndex of each line and keeps the values that parse as DateTime
        /// under the invariant culture. Lines whose column is missing, empty or not a date, such as
        /// a header line, are skipped without error. The result can therefore be shorter than
        /// lines, and its positions need not match line positions. Any exception ends the scan and
        /// returns the times gathered so far.
        /// </summary>
        private static List<DateTime> GetTimeStamps(List<string> lines, int targetColumnIndex = 0)
        {
            List<DateTime> data = new List<DateTime>();
            if (!lines.Any())
            {
                return data;
            }
            try
            {
                //line毎に先頭のString配列を取る。）
                foreach (var line in lines)
                {
                    string[] strArray = line.Split(',');
                    if (!strArray?.Any() ?? true)
                    {
                        continue;
                    }
                    //指定列のデータは実行時刻
                    string resultTimeString = strArray?.ElementAtOrDefault(targetColumnIndex);
                    if (resultTimeString == null || resultTimeString == string.Empty)
                    {
                        continue;
                    }
                    if (DateTime.TryParse(resultTimeString, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime value))
                    {
                        //時刻のみCsv毎にListで保管する（それ以外を保存するメリットない。）
                        data.Add(value);
                    }

                }

            }
            catch (Exception)//例外があったらリターンする。
            {
                return data;
            }
            return data;
        }

        /// <summary>
        /// Splits each data line below headerRow and takes column j+headerColumn for feature j. For
        /// each number that parses, the row's position i from the first data row plus indexOffset
        /// goes into timeStampIndexes[j], and the number into values[j]. Empty and unparseable
        /// cells are skipped, so a feature's two lists stay equal in length but can be shorter than
        /// the row count. Returns null for empty input, fewer than numberOfFeatures data columns, a
        /// row with a different column count, or any exception.
        /// </summary>
        private static (List<List<int>> timeStampIndexes, List<List<double>> values)? ParseLoggingValuesTexts(List<string> lines, int headerRow, int headerColumn, int numberOfFeatures, int indexOffset = 0)
        {
            if (!lines.Any())
            {
                return null;
            }
            try
            {
                List<List<int>> timeStampIndexes = new List<List<int>>();
                List<List<double>> values = new List<List<double>>();
                int rows = lines.Count - headerRow;//ヘッダーを除いた行数

                // The expected width comes from the last line. Header rows are never checked
                // against it, but every data row must match it exactly.
                int columns = lines.Last().Split(',').Length - headerColumn;
                if (columns < numberOfFeatures)
                {
                    return null;
                }

                for (int j = 0; j < numberOfFeatures; j++)
                {
                    timeStampIndexes.Add(new List<int>());
                    values.Add(new List<double>());
                }

                for (int i = 0; i < rows; i++)
                {
                    string[] strArray = lines[i + headerRow].Split(',');
                    //各行の列数が違った場合にはエラーを返す。
                    if (strArray.Length - headerColumn != columns)
                    {
                        return null;
                    }

                    for (int j = 0; j < numberOfFeatures; j++)
                    {
                        string value = strArray[j + headerColumn];

                        if (value == string.Empty)
                        {
                            continue;
                        }
                        // Example: with headerColumn 1, a row t,1.5,,3 at i = 0 and indexOffset
                        // 100 records (100, 1.5) for feature 0, nothing for feature 1 and (100, 3)
                        // for feature 2.
                        if (double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out double parsedValue))
                        {
                            timeStampIndexes[j].Add(i + indexOffset);
                            values[j].Add(parsedValue);
                        }
                    }
                }
                
                return (timeStampIndexes, values);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes only an existing file, moving it to the recycle bin through the Visual Basic
        /// FileSystem API; OnlyErrorDialogs shows a dialog for errors but not for progress.
        /// </summary>
        private static void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                FileSystem.DeleteFile(filePath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
            }
        }

        /// <summary>
        /// The invariant culture's default pattern, MM/dd/yyyy HH:mm:ss, drops fractions of a
        /// second, so a period and the three-digit millisecond are appended. A time 45 ms past the
        /// second ends in .045. Keeping the milliseconds lets the millisecond match in
        /// GetSeparatedIndexes find the exact row again.
        /// </summary>
        private static string GetTimeStringAsMillisecondsOrder(DateTime time)
        {
            return time.ToString(CultureInfo.InvariantCulture) + "." + time.ToString("fff");
        }
        #endregion

        #region values

        #region public
        /// <summary>
        /// データファイルの拡張子
        /// </summary>
        public static readonly string dataFileExtension = "csv";
        #endregion

        #region private
        private static readonly string triggerFeaturesDataFileNameHeader = "Trigger_";
        private static readonly string loggingDataFileNameHeader = "Logging_";
        private static readonly string subNameMainUnit = "MainUnit";
        private static readonly string formatSensorFolder = "Sensor{0}";
        private static readonly string numberZero = "0";
        private static readonly string numberOne = "1";
        private static readonly string dateTimeFormat = "yyyy-MMdd-HHmmss";
        public static readonly string minMaxValuesFileName = "MinMax";
        public static readonly string digitalMaintenanceLogFileName = "DigitalMaintenanceLog";
        private static readonly string k7tmEvaluationFeaturesDataFileNameHeader = "Evaluation_";
        private static readonly string k7tmLogDataFileNameHeader = "K7tmLog_";
        
        private static readonly string csvSeparator = ",";
        /// <summary>
        /// Text sep=, which Excel reads as a delimiter declaration when it is the first line of a
        /// file.
        /// </summary>
        private static readonly string csvSeperatorDefinition = $"sep={csvSeparator}";
        private static readonly string timeStampHeader = "Time";
        /// <summary>
        /// Maximum data rows per logging file. GetSeparatedIndexesWithEveryMaxCount cuts rows at
        /// every multiple of this value, and a chunk that starts on a multiple makes the exporters
        /// open a new file.
        /// </summary>
        private static readonly int loggingFileMaxDataCount = 10000;
        #endregion

        #endregion
    }
    #endregion
}
