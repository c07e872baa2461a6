/*
 * Appends logging rows for two monitoring device families to a CSV file. Each append method walks
 * samples startIndex through startIndex+count-1 and builds one row per sample: a timestamp cell,
 * then one cell per logging parameter, then a fixed block of "1"/"0" status flags. Parameter cells
 * come from a merge: each parameter keeps its own cursor into its TimeStampIndexes, starting where
 * GetParameterAccessIndexes puts it, and a value is written only on the row whose sample number
 * matches that cursor. All rows are gathered first and passed to csvWriter.WriteLines in append
 * mode, whose result is returned.
 */
using DDTool.Application.Common.Interface;
using DDTool.Domain;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K7DD;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Principal;

namespace DDTool.Application.DataFile
{
    /// <summary>
    /// CSVファイルの入出力サービスを実装するクラス
    /// </summary>
    public partial class DataFileService : IDataFileService, IApplicationService
    {
        /// <summary>
        /// 引数で与えられたファイルパスにあるCSVファイルに計測データを追記する。
        /// </summary>
        /// <param name="filePath">対象のファイルパス</param>
        /// <param name="timeStamps">ロギングデータの時刻情報リスト</param>
        /// <param name="parameters">計測データのリスト</param>
        /// <param name="k7ddStatuses">ロギングデータのステータス情報</param>
        /// <param name="startIndex">書き込みを開始するロギングデータ番目</param>
        /// <param name="count">書き込むロギングデータ数</param>
        private bool AppendK7ddLoggingDataToCsv(
            string filePath,
            IReadOnlyList<DateTime> timeStamps,
            IReadOnlyList<LoggingParameter> parameters,
            K7ddStatuses k7ddStatuses,
            int startIndex,
            int count
        )
        {
            // An empty timestamp list writes nothing and reports success, so the file is not
            // touched.
            if (timeStamps.Any() == false)
            {
                return true;
            }

            // Rows are collected here so the whole range goes out in a single append call instead
            // of one write per sample.
            List<string> csvLines = new List<string>();

            // Holds one nullable cursor per parameter, in the same order as parameters. A cursor
            // points into that parameter's TimeStampIndexes and Values, and null means the
            // parameter has nothing left to write. Example: TimeStampIndexes [2,5], startIndex 2,
            // count 4, cursor 0 gives a value on row 2 (cursor becomes 1), blanks on rows 3 and 4,
            // and a value on row 5 (cursor becomes 2).
            List<int?> indexes = GetParameterAccessIndexes(startIndex, parameters);

            // i is the absolute sample number, not a row counter. timeStamps and every status list
            // are indexed by it, so each needs at least startIndex+count entries.
            for (int i = startIndex; i < startIndex + count; i++)
            {
                //ロギングデータのうち、index番目のデータの格納リスト
                List<string> oneLine = new List<string>();
                // The timestamp is always the first column and comes before any parameter cells.
                oneLine.Add(GetTimeStringAsMillisecondsOrder(timeStamps[i]));

                for (int j = 0; j < parameters.Count; j++)
                {
                    // Once a cursor is null, this parameter gets a blank cell on every remaining
                    // row of this call.
                    if (indexes[j] is null)
                    {
                        oneLine.Add(string.Empty);
                    }
                    // index が配列長より大きければ、空欄を入れる
                    else if (indexes[j] >= (parameters[j].TimeStampIndexes?.Count))
                    {
                        // The cursor has run past the last recorded sample, so a blank is written
                        // and the cursor is nulled so later rows take the cheaper branch above. If
                        // TimeStampIndexes is null, the lifted comparison with a null Count is
                        // false, and the parameter falls through to blanks in the branches below.
                        oneLine.Add(string.Empty);
                        indexes[j] = null;
                    }
                    //現在注目しているロギングデータ番目が、アクセスしているデータと同一の場合
                    else if (
                        indexes[j] is not null
                        && parameters[j].TimeStampIndexes?.ElementAtOrDefault((int)indexes[j]!) == i
                    )
                    {
                        // Values and TimeStampIndexes are read at the same cursor, so they are
                        // treated as parallel lists. A null Values list yields an empty cell
                        // through the ?? fallback. Formatting with the invariant culture keeps the
                        // number text the same on any machine locale.
                        oneLine.Add(parameters[j].Values?.ElementAtOrDefault((int)indexes[j]!).ToString(CultureInfo.InvariantCulture) ?? string.Empty);
                        // The cursor moves forward only when its value is consumed, so the next
                        // row looks for the parameter's next recorded sample.
                        indexes[j] = indexes[j] + 1;
                    }
                    else
                    {
                        // The cursor's sample number is not this row, so this parameter has no
                        // reading here. The cursor stays put and is checked again on the next row.
                        oneLine.Add(string.Empty);
                    }
                }

                // The status block is 17 columns in a fixed order: six device flags, five
                // measurement flags, then warning and critical for channels 1 to 3. Because rows
                // are appended to an existing file, changing this order would misalign new rows
                // with rows already written.
                oneLine.Add(k7ddStatuses.DeviceStatuses[i].IntegratedDeteriorationWarningAlarmOccured ? "1" : "0");
                oneLine.Add(k7ddStatuses.DeviceStatuses[i].IntegratedDeteriorationCriticalAlarmOccured ? "1" : "0");
                oneLine.Add(k7ddStatuses.DeviceStatuses[i].IsOnOperation ? "1" : "0");
                oneLine.Add(k7ddStatuses.DeviceStatuses[i].IsOnOperationStop ? "1" : "0");
                oneLine.Add(k7ddStatuses.DeviceStatuses[i].IsDeviceError ? "1" : "0");
                oneLine.Add(k7ddStatuses.DeviceStatuses[i].IsInputCircuitError ? "1" : "0");

                // These five measurement-status flags come from MeasureStatuses at the same sample
                // index i.
                oneLine.Add(k7ddStatuses.MeasureStatuses[i].IsFrequencyOutOfRangeError ? "1" : "0");
                oneLine.Add(k7ddStatuses.MeasureStatuses[i].IsVoltageOutOfRangeError ? "1" : "0");
                oneLine.Add(k7ddStatuses.MeasureStatuses[i].IsCurrentValueOutOfRangeError ? "1" : "0");
                oneLine.Add(k7ddStatuses.MeasureStatuses[i].IsMeasurementValueHolding ? "1" : "0");
                oneLine.Add(k7ddStatuses.MeasureStatuses[i].IsNormalDataAcquisitionStatus ? "1" : "0");
                
                // Each of the three channels contributes a warning column followed by a critical
                // column.
                oneLine.Add(k7ddStatuses.Ch1MonitoringStatuses[i].DeteriorationWarningAlarmOccured ? "1" : "0");
                oneLine.Add(k7ddStatuses.Ch1MonitoringStatuses[i].DeteriorationCriticalAlarmOccured ? "1" : "0");
                oneLine.Add(k7ddStatuses.Ch2MonitoringStatuses[i].DeteriorationWarningAlarmOccured ? "1" : "0");
                oneLine.Add(k7ddStatuses.Ch2MonitoringStatuses[i].DeteriorationCriticalAlarmOccured ? "1" : "0");
                oneLine.Add(k7ddStatuses.Ch3MonitoringStatuses[i].DeteriorationWarningAlarmOccured ? "1" : "0");
                oneLine.Add(k7ddStatuses.Ch3MonitoringStatuses[i].DeteriorationCriticalAlarmOccured ? "1" : "0");


                // Cells are joined as-is with the shared separator. No quoting is added here.
                csvLines.Add(string.Join(csvSeparator, oneLine));
            }

            // The third argument asks the writer to append. The method's result is whatever the
            // writer reports.
            return csvWriter.WriteLines(csvLines, filePath, true);
        }

        /// <summary>
        /// K6CM variant of the K7DD append. The timestamp and parameter merge logic is the same,
        /// but after ten main-body flags the rest of the status block depends on k6cm.Model, so row
        /// width differs by model.
        /// </summary>
        private bool AppendLoggingK6cmDataToCsv(
            string filePath,
            IReadOnlyList<DateTime> timeStamps,
            IReadOnlyList<LoggingParameter> parameters,
            K6cmStatuses k6cmStatuses,
            int startIndex,
            int count,
            K6cm k6cm
        )
        {
            // As in the K7DD method, an empty timestamp list returns true without writing
            // anything.
            if (timeStamps.Any() == false)
            {
                return true;
            }

            List<string> csvLines = new List<string>();

            // Per-parameter cursors follow the same null and advance rules as in the K7DD method
            // above.
            List<int?> indexes = GetParameterAccessIndexes(startIndex, parameters);

            for (int i = startIndex; i < startIndex + count; i++)
            {
                //ロギングデータのうち、index番目のデータの格納リスト
                List<string> oneLine = new List<string>();
                // The ?? "" guard means the first cell is never null when the list is joined.
                oneLine.Add(GetTimeStringAsMillisecondsOrder(timeStamps[i])??"");

                for (int j = 0; j < parameters.Count; j++)
                {
                    if (indexes[j] is null)
                    {
                        oneLine.Add(string.Empty);
                    }
                    // index が配列長より大きければ、空欄を入れる
                    else if (indexes[j] >= (parameters[j].TimeStampIndexes?.Count))
                    {
                        oneLine.Add(string.Empty);
                        indexes[j] = null;
                    }
                    //現在注目しているロギングデータ番目が、アクセスしているデータと同一の場合
                    else if (
                        indexes[j] is not null
                        && parameters[j].TimeStampIndexes?.ElementAtOrDefault((int)indexes[j]!) == i
                    )
                    {
                        // Value and timestamp index share the cursor here too. A null Values list
                        // gives an empty cell.
                        oneLine.Add(parameters[j].Values?.ElementAtOrDefault((int)indexes[j]!).ToString(CultureInfo.InvariantCulture) ?? string.Empty);
                        indexes[j] = indexes[j] + 1;
                    }
                    else
                    {
                        oneLine.Add(string.Empty);
                    }
                }

                // These ten main-body flags are written for every model, including models that
                // none of the branches below match.
                oneLine.Add(k6cmStatuses.MainBodyStatuses[i].MesCpuError ? "1" : "0");
                oneLine.Add(k6cmStatuses.MainBodyStatuses[i].MesCpuDataFlashError ? "1" : "0");
                oneLine.Add(k6cmStatuses.MainBodyStatuses[i].MainCpuError ? "1" : "0");
                oneLine.Add(k6cmStatuses.MainBodyStatuses[i].MainCpuDataFlashError ? "1" : "0");
                oneLine.Add(k6cmStatuses.MainBodyStatuses[i].RunningTimeStatus ? "1" : "0");
                oneLine.Add(k6cmStatuses.MainBodyStatuses[i].MonitoringCondition ? "1" : "0");
                oneLine.Add(k6cmStatuses.MainBodyStatuses[i].TriggerInput ? "1" : "0");
                oneLine.Add(k6cmStatuses.MainBodyStatuses[i].Tr1 ? "1" : "0");
                oneLine.Add(k6cmStatuses.MainBodyStatuses[i].Tr2 ? "1" : "0");
                oneLine.Add(k6cmStatuses.MainBodyStatuses[i].Tr3 ? "1" : "0");

                // Model selects the measurement-status block. CI2 writes 24 columns (current,
                // degradation level 1, degradation level 2, eight flags each), VB writes 32, and
                // IS writes 16. Any other model adds nothing, leaving just the ten main-body
                // flags. For CI2 with 3 parameters, a row has 1 + 3 + 10 + 24 = 38 cells.
                if(k6cm.Model == K6cmModels.CI2)
                {
                    // Each element is cast to MeasurementStatus before reading its flags. An
                    // element of another type throws InvalidCastException at this point. Every
                    // group lists present, maximum and minimum values (unmeasured, then input
                    // error), followed by the warning and critical alarm results.
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.CurrentStatuses[i]).PresentValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.CurrentStatuses[i]).PresentValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.CurrentStatuses[i]).MaximumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.CurrentStatuses[i]).MaximumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.CurrentStatuses[i]).MinimumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.CurrentStatuses[i]).MinimumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.CurrentStatuses[i]).IndividualAlarmResultWarning ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.CurrentStatuses[i]).IndividualAlarmResultCritical ? "1" : "0");
                    // Degradation level 1 repeats the same eight-flag layout as the current group,
                    // read at the same sample index.
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel1Statuses[i]).PresentValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel1Statuses[i]).PresentValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel1Statuses[i]).MaximumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel1Statuses[i]).MaximumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel1Statuses[i]).MinimumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel1Statuses[i]).MinimumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel1Statuses[i]).IndividualAlarmResultWarning ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel1Statuses[i]).IndividualAlarmResultCritical ? "1" : "0");
                    // Degradation level 2 completes the CI2 block with the same eight flags.
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel2Statuses[i]).PresentValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel2Statuses[i]).PresentValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel2Statuses[i]).MaximumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel2Statuses[i]).MaximumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel2Statuses[i]).MinimumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel2Statuses[i]).MinimumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel2Statuses[i]).IndividualAlarmResultWarning ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.DegradationLevel2Statuses[i]).IndividualAlarmResultCritical ? "1" : "0");
                }else if(k6cm.Model == K6cmModels.VB)
                {
                    // The VB block has four groups of eight flags each: acceleration, velocity,
                    // motor temperature and temperature gap, in that order.
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.AccelerationStatuses[i]).PresentValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.AccelerationStatuses[i]).PresentValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.AccelerationStatuses[i]).MaximumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.AccelerationStatuses[i]).MaximumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.AccelerationStatuses[i]).MinimumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.AccelerationStatuses[i]).MinimumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.AccelerationStatuses[i]).IndividualAlarmResultWarning ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.AccelerationStatuses[i]).IndividualAlarmResultCritical ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.VelocityStatuses[i]).PresentValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.VelocityStatuses[i]).PresentValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.VelocityStatuses[i]).MaximumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.VelocityStatuses[i]).MaximumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.VelocityStatuses[i]).MinimumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.VelocityStatuses[i]).MinimumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.VelocityStatuses[i]).IndividualAlarmResultWarning ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.VelocityStatuses[i]).IndividualAlarmResultCritical ? "1" : "0");
                    // The motor temperature group follows the same flag order as acceleration and
                    // velocity.
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.MotorTemperatureStatuses[i]).PresentValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.MotorTemperatureStatuses[i]).PresentValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.MotorTemperatureStatuses[i]).MaximumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.MotorTemperatureStatuses[i]).MaximumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.MotorTemperatureStatuses[i]).MinimumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.MotorTemperatureStatuses[i]).MinimumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.MotorTemperatureStatuses[i]).IndividualAlarmResultWarning ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.MotorTemperatureStatuses[i]).IndividualAlarmResultCritical ? "1" : "0");
                    // The temperature gap group is the last of the four VB groups.
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.TemperatureGapStatuses[i]).PresentValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.TemperatureGapStatuses[i]).PresentValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.TemperatureGapStatuses[i]).MaximumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.TemperatureGapStatuses[i]).MaximumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.TemperatureGapStatuses[i]).MinimumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.TemperatureGapStatuses[i]).MinimumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.TemperatureGapStatuses[i]).IndividualAlarmResultWarning ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.TemperatureGapStatuses[i]).IndividualAlarmResultCritical ? "1" : "0");

                }else if(k6cm.Model == K6cmModels.IS)
                {
                    // The IS block is uneven. Insulation resistance writes all eight flags, I0r
                    // writes six without the alarm results, and I0c writes only its two
                    // present-value flags, for 16 columns in total.
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.InsulationResistanceStatuses[i]).PresentValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.InsulationResistanceStatuses[i]).PresentValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.InsulationResistanceStatuses[i]).MaximumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.InsulationResistanceStatuses[i]).MaximumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.InsulationResistanceStatuses[i]).MinimumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.InsulationResistanceStatuses[i]).MinimumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.InsulationResistanceStatuses[i]).IndividualAlarmResultWarning ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.InsulationResistanceStatuses[i]).IndividualAlarmResultCritical ? "1" : "0");
                    // I0r stops after the minimum-value flags, so no warning or critical columns
                    // are written for it.
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.I0rStatuses[i]).PresentValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.I0rStatuses[i]).PresentValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.I0rStatuses[i]).MaximumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.I0rStatuses[i]).MaximumValueInputError ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.I0rStatuses[i]).MinimumValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.I0rStatuses[i]).MinimumValueInputError ? "1" : "0");
                    // Only the present-value unmeasured and input-error flags are written for I0c.
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.I0cStatuses[i]).PresentValueUnmeasuredState ? "1" : "0");
                    oneLine.Add(((MeasurementStatus)k6cmStatuses.I0cStatuses[i]).PresentValueInputError ? "1" : "0");

                }
                   

                // Each finished row is joined with the same separator used by the K7DD method.
                csvLines.Add(string.Join(csvSeparator, oneLine));
            }

            // All collected rows are appended in one call, and the writer's success flag is
            // returned.
            return csvWriter.WriteLines(csvLines, filePath, true);
        }
    }
}
