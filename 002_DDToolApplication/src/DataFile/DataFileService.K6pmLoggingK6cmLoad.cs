/*
 * Reads and writes the K6PM and K6CM logging CSV files. The writer turns rows from startIndex to
 * startIndex + count into CSV lines and appends them to a file. A main-unit row carries 13 status
 * flags. A sensor row carries the sensor's parameter values, 5 status flags and 10 alarm flags.
 * The K6PM load reads the main-unit folder first, which fills the shared timestamp list and the
 * main-unit statuses, and then reads one subfolder per sensor. Sensor rows are linked to that
 * timestamp list only by row index. The K6CM load reads a single folder, and the model decides how
 * the status columns are split.
 */
using DDTool.Application.Common.Interface;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using System.Globalization;

namespace DDTool.Application.DataFile
{
    public partial class DataFileService : IDataFileService, IApplicationService
    {
        /// <summary>
        /// Builds one CSV line per row in [startIndex, startIndex + count) and appends all of them
        /// in a single write at the end. An exception raised while building the lines therefore
        /// leaves the file untouched for this batch. Each line starts with the timestamp. For the
        /// main unit it then holds 13 flag columns. For a sensor it holds parameters.Count value
        /// columns, 5 status columns and 10 alarm columns. Flags are written as numberOne or
        /// numberZero.
        /// </summary>
        private bool AppendK6pmLoggingDataToCsv(string filePath, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> parameters, K6pmStatuses k6pmStatuses, int startIndex, int count, string currentSensorIndex, bool isMainUnit = false)
        {
            try
            {
                // An empty timestamp list counts as success, and no file access happens.
                if (!timeStamps.Any())
                    return true;

                List<string> lines = [];
                // One read cursor per parameter into its TimeStampIndexes/Values lists. A null
                // cursor means the parameter has no more values to give.
                var accessIndexes = GetParameterAccessIndexes(startIndex, parameters);

                for (int row = startIndex; row < startIndex + count; row++)
                {
                    List<string> line = [];

                    // The row index is also the index into the shared timestamp list, so
                    // timeStamps must hold at least startIndex + count entries.
                    line.Add(GetTimeStringAsMillisecondsOrder(timeStamps[row]) ?? "");

                    if (isMainUnit == true)
                    {
                        // When no status was loaded for this row, 13 empty cells keep the
                        // main-unit line at the same width of 1 + 13 columns.
                        if (k6pmStatuses.MainUnitStatuses.Count == 0 || k6pmStatuses.MainUnitStatuses.Count <= row)
                        {
                            for (int i = 0; i < 13; i++)
                                line.Add(string.Empty);
                        }
                        else
                        {
                            // MainUnitStatuses is indexed by the same row number as the
                            // timestamps, because the main-unit load adds exactly one status per
                            // timestamp.
                            line.Add(k6pmStatuses.MainUnitStatuses[row].InternalError ? numberOne : numberZero);
                            line.Add(k6pmStatuses.MainUnitStatuses[row].SensorError ? numberOne : numberZero);
                            line.Add(k6pmStatuses.MainUnitStatuses[row].RunningTimeError ? numberOne : numberZero);
                            line.Add(k6pmStatuses.MainUnitStatuses[row].RunningTimeReaches ? numberOne : numberZero);
                            line.Add(k6pmStatuses.MainUnitStatuses[row].MonitoringMode ? numberOne : numberZero);
                            line.Add(k6pmStatuses.MainUnitStatuses[row].SensorSearchMode ? numberOne : numberZero);
                            line.Add(k6pmStatuses.MainUnitStatuses[row].PositionAdjustmentMode ? numberOne : numberZero);
                            line.Add(k6pmStatuses.MainUnitStatuses[row].InterruptionTemperature ? numberOne : numberZero);
                            line.Add(k6pmStatuses.MainUnitStatuses[row].Threshold1Exceeded ? numberOne : numberZero);
                            line.Add(k6pmStatuses.MainUnitStatuses[row].Threshold2Exceeded ? numberOne : numberZero);
                            line.Add(k6pmStatuses.MainUnitStatuses[row].Tr1OutputState ? numberOne : numberZero);
                            line.Add(k6pmStatuses.MainUnitStatuses[row].Tr2OutputState ? numberOne : numberZero);
                            line.Add(k6pmStatuses.MainUnitStatuses[row].Tr3OutputState ? numberOne : numberZero);
                        }
                    }
                    else
                    {
                        // Sparse values are merged: the cursor moves only when the parameter's
                        // stored row index equals the current row. For example, with
                        // TimeStampIndexes [3, 5], Values [1.5, 2] and the cursor at 0, the rows
                        // give the following. Row 3 writes "1.5" and the cursor becomes 1. Row 4
                        // writes empty, because 5 ≠ 4. Row 5 writes "2" and the cursor becomes 2.
                        // Row 6 finds 2 >= Count, writes empty and sets the cursor to null.
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            if (accessIndexes[i] == null)
                                line.Add(string.Empty);
                            else if (accessIndexes[i] >= parameters[i].TimeStampIndexes?.Count)
                            {
                                line.Add(string.Empty);
                                // Setting the cursor to null sends every later row straight to the
                                // first branch, so the count check is not repeated.
                                accessIndexes[i] = null;
                            }
                            else if (accessIndexes[i] is int currIndex && parameters[i].TimeStampIndexes?.ElementAtOrDefault(currIndex) == row)
                            {
                                // InvariantCulture keeps the decimal point fixed, whatever the
                                // machine's locale, so the file can be parsed back the same way.
                                line.Add(parameters[i].Values?.ElementAtOrDefault(currIndex).ToString(CultureInfo.InvariantCulture) ?? string.Empty);
                                accessIndexes[i] = accessIndexes[i] + 1;
                            }
                            else
                                line.Add(string.Empty);
                        }

                        // The status lists are keyed by the sensor key passed in. The load fills
                        // them under the sensor's symbol body, so the caller must pass the same
                        // key.
                        var statusPerSensor = k6pmStatuses.SensorStatuses[currentSensorIndex];
                        // Five empty cells keep the alarm columns in their fixed positions when
                        // this sensor has no statuses at all.
                        if (!statusPerSensor.Any())
                        {
                            AddEmptyData(ref line, 5);
                        }
                        else
                        {
                            // The search scans the whole list on every row, and the first entry
                            // with a matching row index wins. A row the load skipped because of a
                            // NaN flag finds nothing here and gets empty cells.
                            var status = statusPerSensor.FirstOrDefault(x => x.TimeStampIndexes == row);
                            if (status == null)
                            {
                                AddEmptyData(ref line, 5);
                            }
                            else
                            {
                                line.Add(status.MonitorTarget ? numberOne : numberZero);
                                line.Add(status.IsSensorType32x32 ? numberOne : numberZero);
                                line.Add(status.CommunicationError ? numberOne : numberZero);
                                line.Add(status.AngleDeviation ? numberOne : numberZero);
                                line.Add(status.TemperatureRangeExceeded ? numberOne : numberZero);
                            }
                        }

                        // The 10 alarm columns follow the same rules as the 5 status columns:
                        // empty when the list is empty or has no entry for this row.
                        var alarmStatusPerSensor = k6pmStatuses.AlarmSensorStatuses[currentSensorIndex];
                        if (!alarmStatusPerSensor.Any())
                        {
                            AddEmptyData(ref line, 10);
                        }
                        else
                        {
                            var alarmStatus = alarmStatusPerSensor.FirstOrDefault(x => x.TimeStampIndexes == row);
                            if (alarmStatus == null)
                            {
                                AddEmptyData(ref line, 10);
                            }
                            else
                            {
                                line.Add(alarmStatus.InternalTemperatureThreshold1 ? numberOne : numberZero);
                                line.Add(alarmStatus.InternalTemperatureThreshold2 ? numberOne : numberZero);
                                line.Add(alarmStatus.CurrentTemperatureThreshold1 ? numberOne : numberZero);
                                line.Add(alarmStatus.CurrentTemperatureThreshold2 ? numberOne : numberZero);
                                line.Add(alarmStatus.DifferentialTemperatureThresHold1 ? numberOne : numberZero);
                                line.Add(alarmStatus.DifferentialTemperatureThresHold2 ? numberOne : numberZero);
                                line.Add(alarmStatus.InternalPredictedThreshold1 ? numberOne : numberZero);
                                line.Add(alarmStatus.InternalPredictedThreshold2 ? numberOne : numberZero);
                                line.Add(alarmStatus.PredictedArrivalThreshold1 ? numberOne : numberZero);
                                line.Add(alarmStatus.PredictedArrivalThreshold2 ? numberOne : numberZero);
                            }
                        }
                    }

                    // Cells are joined with csvSeparator. No quoting is applied, so a cell must
                    // not contain the separator itself.
                    lines.Add(string.Join(csvSeparator, line));
                }

                // The third argument is true, which asks the writer to append to the existing file
                // rather than replace it. The writer's result becomes the method's result.
                return csvWriter.WriteLines(lines, filePath, true);
            }
            catch (Exception)
            {
                // Any failure, in building or in writing, is turned into false for the caller.
                return false;
            }
        }

        /// <summary>
        /// Appends parameterCount empty cells so the columns that follow stay aligned. A count of
        /// zero or less adds nothing.
        /// </summary>
        private void AddEmptyData(ref List<string> line, int parameterCount)
        {
            for (int i = 0; i < parameterCount; i++)
                line.Add(string.Empty);
        }

        /// <summary>
        /// Order matters: the main-unit pass fills timeStamps and MainUnitStatuses, and the
        /// per-sensor pass then adds row indexes that refer to those same timestamps.
        /// </summary>
        void IDataFileService.LoadK6pmLoggingFile(string fileLocation, List<DateTime> timeStamps, IEnumerable<LoggingParameter> loggingData, K6pmStatuses k6pmStatuses)
        {
            LoadLoggingFileMainUnit(fileLocation, timeStamps, k6pmStatuses);
            LoadLoggingFilePerSensor(fileLocation, loggingData, k6pmStatuses);
        }

        /// <summary>
        /// Every matching file in the folder is read in path order. Its timestamps are appended to
        /// timeStamps, and one MainUnitStatus is added per row, so both lists keep the same length.
        /// </summary>
        private void LoadLoggingFileMainUnit(string fileLocation, List<DateTime> timeStamps, K6pmStatuses k6pmStatuses)
        {
            // A missing folder loads nothing and raises no error.
            if (!Directory.Exists(fileLocation))
                return;

            var directory = new DirectoryInfo(fileLocation);

            // Files are sorted by full path, so their order follows their names. The files made by
            // CreateK6pmLoggingDataFileName carry their capture time in the name.
            var fileList = directory.GetFiles($"{loggingDataFileNameHeader}*.{dataFileExtension}").Select(f => f.FullName).OrderBy(x => x);

            foreach (var fileName in fileList)
            {
                var values = csvReader.ReadLines(fileName.ToString());
                // An unreadable or empty file is skipped, and the next file is still read.
                if (values == null || values.Count == 0)
                    continue;

                var timeStamp = GetTimeStamps(values);
                // Main-unit status flags start at column 1, straight after the timestamp column,
                // which matches the layout the writer produces.
                var numericalData = ConvertToRowBaseData(GetNumericalData(values, 2, 1));
                // A file whose timestamp count differs from its status-row count is skipped whole.
                // This keeps timeStamps and MainUnitStatuses the same length.
                if (timeStamp.Count == numericalData.Count())
                {
                    // The check needs non-decreasing timestamps; equal neighbours pass, since
                    // OrderBy is stable. A file out of order ends the whole load: earlier files
                    // stay appended and later files are never read.
                    if (!timeStamp.OrderBy(x => x).SequenceEqual(timeStamp))
                        return;

                    timeStamps.AddRange(timeStamp);
                    for (int i = 0; i < numericalData.Count; i++)
                    {
                        var bitValue = numericalData.ElementAt(i);
                        // Only a value exactly equal to 1 gives true. A 0, a NaN or any other
                        // number gives false.
                        k6pmStatuses.MainUnitStatuses.Add(
                            new MainUnitStatus(
                                bitValue[0] == 1,
                                bitValue[1] == 1,
                                bitValue[2] == 1,
                                bitValue[3] == 1,
                                bitValue[4] == 1,
                                bitValue[5] == 1,
                                bitValue[6] == 1,
                                bitValue[7] == 1,
                                bitValue[8] == 1,
                                bitValue[9] == 1,
                                bitValue[10] == 1,
                                bitValue[11] == 1,
                                bitValue[12] == 1
                            )
                        );
                    }
                }


            }
        }



        /// <summary>
        /// Parameters come in fixed blocks of 51 per sensor. Each block is filled from that
        /// sensor's subfolder, and the same subfolder's status and alarm flags are added to the
        /// lists kept under the sensor's key.
        /// </summary>
        private void LoadLoggingFilePerSensor(string fileLocation, IEnumerable<LoggingParameter> loggingData, K6pmStatuses k6pmStatuses)
        {
            if ((loggingData is not null) && loggingData.Count() > 0)
            {
                // Integer division drops any partial block. With 110 parameters, for example, 2
                // sensors are loaded and the last 8 parameters are left untouched.
                var sensorCount = loggingData.Count() / 51;

                for (int param1 = 0; param1 < sensorCount; param1++)
                {
                    IReadOnlyList<LoggingParameter>? currentData = null;
                    // The range takes block param1. For param1 = 1 that is elements 51 through
                    // 101.
                    var firstData = loggingData.Take((param1 * 51)..(param1 * 51 + 51));
                    if (firstData is not null)
                    {
                        currentData = firstData.ToList().AsReadOnly();
                    }
                    if (currentData is not null && currentData.Count() == 51)
                    {
                        // The first parameter of the block names the sensor. That name is used
                        // both for the subfolder name and as the key into the status dictionaries.
                        var currentSensor = currentData.First().Features.Symbol.Body;
                        var subDirectoryPath = Path.Combine(fileLocation, string.Format(formatSensorFolder, currentSensor));

                        // A sensor without a folder is skipped, and the remaining sensors are
                        // still loaded.
                        if (!Directory.Exists(subDirectoryPath))
                            continue;

                        var directory = new DirectoryInfo(subDirectoryPath);
                        var filesArray = directory.GetFiles($"{loggingDataFileNameHeader}*.{dataFileExtension}");
                        // This is the row offset of the current file within the sensor's whole
                        // record. It starts at 0 for each sensor.
                        int currentFileIndex = 0;

                        var fileList = filesArray.Select(f => f.FullName).OrderBy(x => x);

                        foreach (var fileName in fileList)
                        {
                            var values = csvReader.ReadLines(fileName.ToString());
                            if (values == null || values.Count == 0)
                                continue;

                            var timeStamp = GetTimeStamps(values);
                            // Parameter values are read from columns 1 to 51. The parser is given
                            // the same offset that the status rows below add to their row numbers.
                            var parsedData = ParseLoggingValuesTexts(values, 2, 1, 51, currentFileIndex);
                            // Flag columns start at 52, the first column after the timestamp and
                            // the 51 parameter columns.
                            var numericalData = ConvertToRowBaseData(GetNumericalData(values, 2, 52));
                            // A file is used only when its timestamp and flag row counts agree and
                            // the parser returned exactly 51 index lists and 51 value lists.
                            if (timeStamp.Count == numericalData.Count() && parsedData is not null && parsedData.Value.Item1.Count == 51 && parsedData.Value.Item2.Count == 51)
                            {
                                // An out-of-order file returns from the method, not just the loop.
                                // The sensors after this one are then not loaded either.
                                if (!timeStamp.OrderBy(x => x).SequenceEqual(timeStamp))
                                    return;

                                for (int i = 0; i < 51; i++)
                                {
                                    LoggingParameter parameter = loggingData.ElementAt(param1 * 51 + i);
                                    // A missing list is created before the append, so data from
                                    // every file builds up across the files.
                                    parameter.TimeStampIndexes ??= [];
                                    parameter.Values ??= [];
                                    // A missing entry in the parsed result adds nothing instead of
                                    // throwing.
                                    parameter.TimeStampIndexes.AddRange(parsedData.Value.Item1.ElementAtOrDefault(i) ?? []);
                                    parameter.Values.AddRange(parsedData.Value.Item2.ElementAtOrDefault(i) ?? []);
                                }

                                var statusPerSensor = k6pmStatuses.SensorStatuses[currentSensor];
                                for (int row = 0; row < numericalData.Count; row++)
                                {
                                    int column = 0;
                                    var bitValue = numericalData.ElementAt(row);
                                    // A NaN in the first flag column marks a row with no status
                                    // data. Neither a status nor an alarm entry is added for it,
                                    // and the writer later fills those cells with empties.
                                    if (!double.IsNaN(bitValue[column]))
                                    {
                                        statusPerSensor.Add(
                                            new StatusPerSensor(
                                                bitValue[column] == 1,
                                                bitValue[column + 1] == 1,
                                                bitValue[column + 2] == 1,
                                                bitValue[column + 3] == 1,
                                                bitValue[column + 4] == 1,
                                                row + currentFileIndex
                                            )
                                        );
                                        // The alarm flags sit in the 10 columns that follow the 5
                                        // status flags, at offsets 5 to 14 of the flag part of the
                                        // row.
                                        column += 5;
                                        k6pmStatuses.AlarmSensorStatuses[currentSensor].Add(
                                            new AlarmStatusPerSensor(
                                                bitValue[column] == 1,
                                                bitValue[column + 1] == 1,
                                                bitValue[column + 2] == 1,
                                                bitValue[column + 3] == 1,
                                                bitValue[column + 4] == 1,
                                                bitValue[column + 5] == 1,
                                                bitValue[column + 6] == 1,
                                                bitValue[column + 7] == 1,
                                                bitValue[column + 8] == 1,
                                                bitValue[column + 9] == 1,
                                                row + currentFileIndex
                                            )
                                        );
                                    }
                                }

                                // The offset moves only after a file holding exactly
                                // loggingFileMaxDataCount rows. With a limit of 1000, a full first
                                // file gives rows 0–999 and the next file starts at 1000.
                                if (timeStamp.Count == loggingFileMaxDataCount)
                                    currentFileIndex += loggingFileMaxDataCount;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds header + subName + "_" + formatted capture time + "." + extension. The result
        /// matches the header*.extension pattern that the loaders search for.
        /// </summary>
        private static string CreateK6pmLoggingDataFileName(DateTime captureDateTime, string subName)
        {
            return $"{loggingDataFileNameHeader}{subName}_{captureDateTime.ToString(dateTimeFormat)}.{dataFileExtension}";
        }

        /// <summary>
        /// Reads every matching file in a single folder. It appends the timestamps, adds the parsed
        /// values to each parameter and adds status objects whose column split depends on the
        /// model.
        /// </summary>
        void IDataFileService.K6cmLoadLoggingFile(string fileLocation, List<DateTime> timeStamps, IEnumerable<LoggingParameter> loggingData, K6cmStatuses k6cmStatuses, K6cmModels model)
        {
            if (!Directory.Exists(fileLocation))
                return;

            var directory = new DirectoryInfo(fileLocation);
            var filesArray = directory.GetFiles($"{loggingDataFileNameHeader}*.{dataFileExtension}");
            // The number of parameters fixes the layout: value columns run from 1 to
            // parameterCount, and flag columns start right after them.
            var parameterCount = loggingData.Count();

            var fileList = filesArray.Select(f => f.FullName).OrderBy(x => x);

            foreach (var fileName in fileList)
            {
                var values = csvReader.ReadLines(fileName.ToString());
                if (values == null || values.Count == 0)
                    continue;

                var timeStamp = GetTimeStamps(values);
                // The offset is the timestamp count before this file is appended, so row indexes
                // continue across files. If the first file has 300 rows, the second file's rows
                // start at 300.
                var parsedData = ParseLoggingValuesTexts(values, 2, 1, parameterCount, timeStamps.Count);
                var numericalData = ConvertToRowBaseData(GetNumericalData(values, 2, 1 + parameterCount));
                // A file is used only when its row counts agree and the parser returned one index
                // list and one value list per parameter.
                if (timeStamp.Count == numericalData.Count() && parsedData is not null && parsedData.Value.Item1.Count == parameterCount && parsedData.Value.Item2.Count == parameterCount)
                {
                    // Out-of-order timestamps stop the whole load. Files already read stay in the
                    // lists.
                    if (!timeStamp.OrderBy(x => x).SequenceEqual(timeStamp))
                        return;

                    // The timestamps are appended only after the checks pass, so the offset used
                    // for the next file stays correct.
                    timeStamps.AddRange(timeStamp);
                    for (int i = 0; i < parameterCount; i++)
                    {
                        LoggingParameter parameter = loggingData.ElementAt(i);
                        // The null-conditional appends mean a parameter whose lists are null
                        // receives nothing. The K6PM sensor load creates such lists instead.
                        parameter.TimeStampIndexes?.AddRange(parsedData.Value.Item1.ElementAtOrDefault(i) ?? []);
                        parameter.Values?.AddRange(parsedData.Value.Item2.ElementAtOrDefault(i) ?? []);
                    }

                    // CI2 uses 34 flag columns: 10 for the main body, then three groups of 8 for
                    // current, degradation level 1 and degradation level 2. Any model not handled
                    // here still gets its timestamps and values loaded, but no statuses.
                    if (model == K6cmModels.CI2)
                    {
                        for (int i = 0; i < numericalData.Count; i++)
                        {
                            var bitValue = numericalData.ElementAt(i);
                            k6cmStatuses.MainBodyStatuses.Add(
                                new MainBodyStatus(
                                    bitValue[0] == 1,
                                    bitValue[1] == 1,
                                    bitValue[2] == 1,
                                    bitValue[3] == 1,
                                    bitValue[4] == 1,
                                    bitValue[5] == 1,
                                    bitValue[6] == 1,
                                    bitValue[7] == 1,
                                    bitValue[8] == 1,
                                    bitValue[9] == 1
                                )
                            );
                            k6cmStatuses.CurrentStatuses.Add(
                                new CurrentStatus(
                                    bitValue[10] == 1,
                                    bitValue[11] == 1,
                                    bitValue[12] == 1,
                                    bitValue[13] == 1,
                                    bitValue[14] == 1,
                                    bitValue[15] == 1,
                                    bitValue[16] == 1,
                                    bitValue[17] == 1
                                )
                            );
                            k6cmStatuses.DegradationLevel1Statuses.Add(
                                new DegradationLevel1Status(
                                    bitValue[18] == 1,
                                    bitValue[19] == 1,
                                    bitValue[20] == 1,
                                    bitValue[21] == 1,
                                    bitValue[22] == 1,
                                    bitValue[23] == 1,
                                    bitValue[24] == 1,
                                    bitValue[25] == 1
                                )
                            );
                            k6cmStatuses.DegradationLevel2Statuses.Add(
                                new DegradationLevel2Status(
                                    bitValue[26] == 1,
                                    bitValue[27] == 1,
                                    bitValue[28] == 1,
                                    bitValue[29] == 1,
                                    bitValue[30] == 1,
                                    bitValue[31] == 1,
                                    bitValue[32] == 1,
                                    bitValue[33] == 1
                                )
                            );
                        }
                    }
                    else if (model == K6cmModels.VB)
                    {
                        // VB uses 42 flag columns: 10 for the main body, then four groups of 8 for
                        // acceleration, velocity, motor temperature and temperature gap.
                        for (int i = 0; i < numericalData.Count; i++)
                        {
                            var bitValue = numericalData.ElementAt(i);
                            k6cmStatuses.MainBodyStatuses.Add(
                                new MainBodyStatus(
                                    bitValue[0] == 1,
                                    bitValue[1] == 1,
                                    bitValue[2] == 1,
                                    bitValue[3] == 1,
                                    bitValue[4] == 1,
                                    bitValue[5] == 1,
                                    bitValue[6] == 1,
                                    bitValue[7] == 1,
                                    bitValue[8] == 1,
                                    bitValue[9] == 1

                                )
                            );
                            k6cmStatuses.AccelerationStatuses.Add(
                                new AccelerationStatus(
                                    bitValue[10] == 1,
                                    bitValue[11] == 1,
                                    bitValue[12] == 1,
                                    bitValue[13] == 1,
                                    bitValue[14] == 1,
                                    bitValue[15] == 1,
                                    bitValue[16] == 1,
                                    bitValue[17] == 1
                                )
                            );
                            k6cmStatuses.VelocityStatuses.Add(
                                new VelocityStatus(
                                    bitValue[18] == 1,
                                    bitValue[19] == 1,
                                    bitValue[20] == 1,
                                    bitValue[21] == 1,
                                    bitValue[22] == 1,
                                    bitValue[23] == 1,
                                    bitValue[24] == 1,
                                    bitValue[25] == 1
                                )
                            );
                            k6cmStatuses.MotorTemperatureStatuses.Add(
                                new MotorTemperatureStatus(
                                    bitValue[26] == 1,
                                    bitValue[27] == 1,
                                    bitValue[28] == 1,
                                    bitValue[29] == 1,
                                    bitValue[30] == 1,
                                    bitValue[31] == 1,
                                    bitValue[32] == 1,
                                    bitValue[33] == 1
                                )
                            );
                            k6cmStatuses.TemperatureGapStatuses.Add(
                                new TemperatureGapStatus(
                                    bitValue[34] == 1,
                                    bitValue[35] == 1,
                                    bitValue[36] == 1,
                                    bitValue[37] == 1,
                                    bitValue[38] == 1,
                                    bitValue[39] == 1,
                                    bitValue[40] == 1,
                                    bitValue[41] == 1
                                )
                            );
                        }
                    }
                    else if (model == K6cmModels.IS)
                    {
                        // IS uses 26 flag columns: 10 for the main body, 8 for insulation
                        // resistance, 6 for I0r and 2 for I0c. Each row adds one entry to each of
                        // these four lists.
                        for (int i = 0; i < numericalData.Count; i++)
                        {
                            var bitValue = numericalData.ElementAt(i);
                            k6cmStatuses.MainBodyStatuses.Add(
                                new MainBodyStatus(
                                    bitValue[0] == 1,
                                    bitValue[1] == 1,
                                    bitValue[2] == 1,
                                    bitValue[3] == 1,
                                    bitValue[4] == 1,
                                    bitValue[5] == 1,
                                    bitValue[6] == 1,
                                    bitValue[7] == 1,
                                    bitValue[8] == 1,
                                    bitValue[9] == 1
                                )
                            );
                            k6cmStatuses.InsulationResistanceStatuses.Add(
                                new InsulationResistanceStatus(
                                    bitValue[10] == 1,
                                    bitValue[11] == 1,
                                    bitValue[12] == 1,
                                    bitValue[13] == 1,
                                    bitValue[14] == 1,
                                    bitValue[15] == 1,
                                    bitValue[16] == 1,
                                    bitValue[17] == 1
                                )
                            );
                            k6cmStatuses.I0rStatuses.Add(
                                new I0rStatus(
                                    bitValue[18] == 1,
                                    bitValue[19] == 1,
                                    bitValue[20] == 1,
                                    bitValue[21] == 1,
                                    bitValue[22] == 1,
                                    bitValue[23] == 1
                                )
                            );
                            k6cmStatuses.I0cStatuses.Add(
                                new I0cStatus(
                                    bitValue[24] == 1,
                                    bitValue[25] == 1
                                )
                            );
                        }
                    }
                }
            }
        }

    }
}
