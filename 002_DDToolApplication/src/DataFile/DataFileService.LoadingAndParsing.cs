/*
 * Loads K7TM and KM logging CSV files into collections the caller supplies. It also writes and
 * reads CSV files of millisecond timestamps with feature values, writes K7TM per-channel log data,
 * and provides the CSV parsing helpers these use. Both loaders sort the matching files by path and
 * read each one through csvReader. They check that timestamps, parsed features and the status
 * block agree in row count, then append times, feature values and status flags. GetNumericalData
 * turns the text rows below the header into a numeric block, and ConvertToRowBaseData or
 * ConvertToColumnBaseData copies that block into nested lists by row or by column.
 */
using DDTool.Application.Common.Interface;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Application.MachineConditionData;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Domain.MonitoringDevice;
using System.Globalization;

namespace DDTool.Application.DataFile
{
    /// <summary>
    /// データファイルを扱うサービスクラス
    /// </summary>
    public partial class DataFileService : IDataFileService, IApplicationService
    {
        /// <summary>
        /// 入力ディレクトリに存在する直近ロギングファイルを読み込む
        /// </summary>
        /// <param name="fileLocation">ロギングファイルが存在するディレクトリ</param>
        /// <param name="timeStamps">読み取った計測時刻時系列データ格納用リスト</param>
        /// <param name="loggingData">読み取ったロギングデータ格納用リスト</param>
        /// <param name="k7tmStatuses">振幅とスペクトルのK7TMステータスデータ格納用リスト</param>
        void IDataFileService.LoadLoggingFile(
            string fileLocation, List<DateTime> timeStamps,
            IEnumerable<LoggingParameter> loggingData, K7tmStatuses k7tmStatuses
            )
        {
            // ディレクトリが存在しなければ終了
            if (!Directory.Exists(fileLocation))
            {
                // Nothing is appended when the directory is missing.
                return;
            }

            DirectoryInfo directory = new DirectoryInfo(fileLocation);
            // ロギングファイルを名前でソートして取得
            //※ファイル名の規則は「loggingDataFileNameHeader + yyyyMMddHHmmssfff」
            FileInfo[] loggingFiles = directory.GetFiles(
                                            loggingDataFileNameHeader + "*." + dataFileExtension);
            // The status block starts right after the feature columns, at CSV column 1 +
            // numberOfFeatures, without the padding to a fixed start column used by the K7GE
            // loader.
            int numberOfFeatures = loggingData.Count();
            // Sorting full paths gives name order, so with the timestamp naming rule the files
            // load oldest first.
            foreach (string filepath in loggingFiles.Select(f => f.FullName).OrderBy(x => x))
            {
                List<string> lines = csvReader.ReadLines(filepath);    //CSVファイル読み出し
                if (lines == null || lines.Count == 0) { continue; }    //読み込み失敗したら、次のファイルへ

                List<DateTime> timeStampsInThisFile = GetTimeStamps(lines);     // 読み込んだロギングファイルの計測時刻を取得
                (List<List<int>> indexesList, List<List<double>> valuesList)? ParsedLoggingValues
                    = ParseLoggingValuesTexts(lines, 2, 1, numberOfFeatures, timeStamps.Count);     // 特徴量のインデックス・数値取得
                // If any row has a different field count from the last row, the block is empty and
                // fails the row count check below.
                double[,] numericalDataBlock = GetNumericalData(lines, 2, 1 + numberOfFeatures);   // ヘッダ除く数値　（時系列×[ステータス数]ch）
                List<List<double>> columnBaseRowData = ConvertToRowBaseData(numericalDataBlock);    // 数値を列基準（＝行）で取得


                //
                //////////////////////////////////////////////////////////////////////
                // ロギングファイルが正しいデータで構成されているか検査 /////////////
                ////////////////////////////////////////////////////////////////////

                if (timeStampsInThisFile.Count != columnBaseRowData.Count
                    || !ParsedLoggingValues.HasValue
                    || ParsedLoggingValues.Value.indexesList.Count != numberOfFeatures
                    || ParsedLoggingValues.Value.valuesList.Count != numberOfFeatures)
                {
                    // A malformed file is skipped, and later files are still read.
                    continue;
                }
                //計測時刻が重複していた場合は読み込みを終了する（重複気づいてへんかっただけで作りが甘い。本質的な対応ではない）
                if (!timeStampsInThisFile.OrderBy(x => x).SequenceEqual(timeStampsInThisFile))
                {
                    // Out-of-order times end the whole load, not just this file, and data from
                    // earlier files stays appended. Equal times that are already in order pass,
                    // because the stable sort leaves them in place.
                    return;
                }


                //
                /////////////////////////////////////////////////
                // K7TM以外のデータを格納 ///////////////////////
                ///////////////////////////////////////////////
                //
                //時刻格納
                timeStamps.AddRange(timeStampsInThisFile);
                //特徴量格納
                for (int featureIndex = 0; featureIndex < numberOfFeatures; featureIndex++)
                {
                    // Features map to parameters by position. A null TimeStampIndexes or Values
                    // list is passed over, and a missing parsed list adds nothing.
                    LoggingParameter loggingDatum = loggingData.ElementAt(featureIndex);
                    // 時刻格納場所のインデックス情報
                    loggingDatum.TimeStampIndexes?.AddRange(
                        ParsedLoggingValues.Value.indexesList.ElementAtOrDefault(featureIndex) ?? new List<int>());
                    // 特徴量
                    loggingDatum.Values?.AddRange(
                        ParsedLoggingValues.Value.valuesList.ElementAtOrDefault(featureIndex) ?? new List<double>());
                }


                //
                /////////////////////////////////////////////////
                // K7TMステータス格納 /////////////////////////
                ///////////////////////////////////////////////
                //

                //ロギングファイル名に含まれているインデックスを取得
                int amplitudeFileIndex = k7tmStatuses.MonitoringStatuses[0].LastOrDefault() == null ?
                    0 : (int)Math.Floor((double)(k7tmStatuses.MonitoringStatuses[0].Last().TimeStampIndex + 1) / loggingFileMaxDataCount);
                // These bases are computed once per file from the last stored entry, so this
                // file's rows get consecutive indexes starting at base × loggingFileMaxDataCount.
                // Amplitude lists use Floor and spectrum lists use Ceiling. With a block size of
                // 1000, a last index of 999 gives 1 either way, but 499 gives 0 with Floor and 1
                // with Ceiling.
                int spectrumFileIndex = k7tmStatuses.MonitoringStatuses[1].LastOrDefault() == null ?
                    0 : (int)Math.Ceiling((double)(k7tmStatuses.MonitoringStatuses[1].Last().TimeStampIndex + 1) / loggingFileMaxDataCount);

                int amplitudeMeasureFileIndex = k7tmStatuses.MeasureStatuses[0].LastOrDefault() == null ?
                    0 : (int)Math.Floor((double)(k7tmStatuses.MeasureStatuses[0].Last().TimeStampIndex + 1) / loggingFileMaxDataCount);
                int spectrumMeasureFileIndex = k7tmStatuses.MeasureStatuses[1].LastOrDefault() == null ?
                    0 : (int)Math.Ceiling((double)(k7tmStatuses.MeasureStatuses[1].Last().TimeStampIndex + 1) / loggingFileMaxDataCount);

                int amplitudeAlarmFileIndex = k7tmStatuses.AlarmStatus[0].LastOrDefault() == null ?
                    0 : (int)Math.Floor((double)(k7tmStatuses.AlarmStatus[0].Last().TimeStampIndex + 1) / loggingFileMaxDataCount);
                int spectrumAlarmFileIndex = k7tmStatuses.AlarmStatus[1].LastOrDefault() == null ?
                    0 : (int)Math.Ceiling((double)(k7tmStatuses.AlarmStatus[1].Last().TimeStampIndex + 1) / loggingFileMaxDataCount);

                //振幅・スペクトルそれぞれのデータ数が異なるため、それぞれでステータス用のリストに格納する
                for (int i = 0; i < columnBaseRowData.Count; i++)
                {
                    // Status columns, counted from the start of the block: 0–8 device, 9–16
                    // amplitude monitoring, 17–22 amplitude measure, 23–26 amplitude alarm, 27–34
                    // spectrum monitoring, 35–40 spectrum measure, 41–44 spectrum alarm. A row
                    // with fewer than 45 status columns throws here, and this method doesn't catch
                    // it. A flag is true only when its cell is exactly 1.
                    List<double> rowData = columnBaseRowData.ElementAt(i);
                    //デバイスステータス用のリストにステータス格納
                    k7tmStatuses.DeviceStatuses.Add(new K7tmDeviceStatus(
                        rowData[0] == 1, rowData[1] == 1, rowData[2] == 1, rowData[3] == 1, rowData[4] == 1,
                        rowData[5] == 1, rowData[6] == 1, rowData[7] == 1, rowData[8] == 1
                        ));
                    //モニタリングステータス用のリストに格納
                    k7tmStatuses.MonitoringStatuses[0].Add(new K7tmMonitoringStatus(
                        rowData[9] == 1, rowData[10] == 1, rowData[11] == 1, rowData[12] == 1,
                        rowData[13] == 1, rowData[14] == 1, rowData[15] == 1, rowData[16] == 1,
                        i + amplitudeFileIndex * loggingFileMaxDataCount
                        ));
                    // A spectrum entry is added only when the first cell of its group is finite.
                    // Blank cells were read as NaN, so rows without spectrum data leave the
                    // spectrum lists shorter than the amplitude lists, with indexes that skip
                    // those rows.
                    if (!double.IsNaN(rowData[27]) && !double.IsInfinity((rowData[27])))
                    {
                        k7tmStatuses.MonitoringStatuses[1].Add(new K7tmMonitoringStatus(
                            rowData[27] == 1, rowData[28] == 1, rowData[29] == 1, rowData[30] == 1,
                            rowData[31] == 1, rowData[32] == 1, rowData[33] == 1, rowData[34] == 1,
                            i + spectrumFileIndex * loggingFileMaxDataCount
                            ));
                    }
                    //測定アラームステータス用のリストに格納
                    k7tmStatuses.MeasureStatuses[0].Add(new K7tmMeasureStatus(
                        rowData[17] == 1, rowData[18] == 1, rowData[19] == 1, rowData[20] == 1,
                        rowData[21] == 1, rowData[22] == 1,
                        i + amplitudeMeasureFileIndex * loggingFileMaxDataCount
                        ));
                    // The same finiteness test is applied to the first spectrum measure cell.
                    if (!double.IsNaN(rowData[35]) && !double.IsInfinity((rowData[35])))
                    {
                        k7tmStatuses.MeasureStatuses[1].Add(new K7tmMeasureStatus(
                            rowData[35] == 1, rowData[36] == 1, rowData[37] == 1, rowData[38] == 1,
                            rowData[39] == 1, rowData[40] == 1,
                            i + spectrumMeasureFileIndex * loggingFileMaxDataCount
                            ));
                    }
                    //アラームステータス用のリストに格納
                    k7tmStatuses.AlarmStatus[0].Add(new K7tmAlarmStatus(
                        rowData[23] == 1, rowData[24] == 1, rowData[25] == 1, rowData[26] == 1,
                        i + amplitudeAlarmFileIndex * loggingFileMaxDataCount
                        ));
                    // The same test is applied to the first spectrum alarm cell.
                    if (!double.IsNaN(rowData[41]) && !double.IsInfinity((rowData[41])))
                    {
                        k7tmStatuses.AlarmStatus[1].Add(new K7tmAlarmStatus(
                            rowData[41] == 1, rowData[42] == 1, rowData[43] == 1, rowData[44] == 1,
                            i + spectrumAlarmFileIndex * loggingFileMaxDataCount
                            ));
                    }
                }
            }
        }

        /// <summary>
        /// 入力ディレクトリに存在する直近kmロギングファイルを読み込む
        /// </summary>
        /// <param name="fileLocation">ロギングファイルが存在するディレクトリ</param>
        /// <param name="timeStamps">読み取った計測時刻時系列データ格納用リスト</param>
        /// <param name="loggingData">読み取ったロギングデータ格納用リスト</param>
        /// <param name="kmStatuses">kmステータスデータ格納用リスト</param>
        void IDataFileService.LoadKmLoggingFile(string fileLocation, List<DateTime> timeStamps,
            IEnumerable<LoggingParameter> loggingData, KmStatuses kmStatuses)
        {
            // ディレクトリが存在しなければ終了
            if (!Directory.Exists(fileLocation))
            {
                // A missing directory leaves every collection unchanged.
                return;
            }

            DirectoryInfo directory = new DirectoryInfo(fileLocation);
            // ロギングファイルを名前でソートして取得
            //※ファイル名の規則は「loggingDataFileNameHeader + yyyyMMddHHmmssfff」
            FileInfo[] loggingFiles = directory.GetFiles(
                                            loggingDataFileNameHeader + "*." + dataFileExtension);
            // The KM status block also starts right after the feature columns.
            int numberOfFeatures = loggingData.Count();
            foreach (string filepath in loggingFiles.Select(f => f.FullName).OrderBy(x => x))
            {
                List<string> lines = csvReader.ReadLines(filepath);    //CSVファイル読み出し
                if (lines == null || lines.Count == 0) { continue; }    //読み込み失敗したら、次のファイルへ

                List<DateTime> timeStampsInThisFile = GetTimeStamps(lines);     // 読み込んだロギングファイルの計測時刻を取得
                (List<List<int>> indexesList, List<List<double>> valuesList)? ParsedLoggingValues
                    = ParseLoggingValuesTexts(lines, 2, 1, numberOfFeatures, timeStamps.Count);     // 特徴量のインデックス・数値取得
                double[,] numericalDataBlock = GetNumericalData(lines, 2, 1 + numberOfFeatures);   // ヘッダ除く数値　（時系列×[ステータス数]ch）
                List<List<double>> columnBaseRowData = ConvertToRowBaseData(numericalDataBlock);    // 数値を列基準（＝行）で取得
                
                //
                //////////////////////////////////////////////////////////////////////
                // ロギングファイルが正しいデータで構成されているか検査 /////////////
                ////////////////////////////////////////////////////////////////////

                if (timeStampsInThisFile.Count != columnBaseRowData.Count
                    || !ParsedLoggingValues.HasValue
                    || ParsedLoggingValues.Value.indexesList.Count != numberOfFeatures
                    || ParsedLoggingValues.Value.valuesList.Count != numberOfFeatures)
                {
                    // A malformed file is skipped, and later files are still read.
                    continue;
                }
                //計測時刻が重複していた場合は読み込みを終了する（重複気づいてへんかっただけで作りが甘い。本質的な対応ではない）
                if (!timeStampsInThisFile.OrderBy(x => x).SequenceEqual(timeStampsInThisFile))
                {
                    // Out-of-order times stop the load, and data from files already read is kept.
                    return;
                }


                //
                /////////////////////////////////////////////////
                // K7TM以外のデータを格納 ///////////////////////
                ///////////////////////////////////////////////
                //
                //時刻格納
                timeStamps.AddRange(timeStampsInThisFile);
                //特徴量格納
                for (int featureIndex = 0; featureIndex < numberOfFeatures; featureIndex++)
                {
                    LoggingParameter loggingDatum = loggingData.ElementAt(featureIndex);
                    // 時刻格納場所のインデックス情報
                    loggingDatum.TimeStampIndexes?.AddRange(
                        ParsedLoggingValues.Value.indexesList.ElementAtOrDefault(featureIndex) ?? new List<int>());
                    // 特徴量
                    loggingDatum.Values?.AddRange(
                        ParsedLoggingValues.Value.valuesList.ElementAtOrDefault(featureIndex) ?? new List<double>());
                }


                //
                /////////////////////////////////////////////////
                // kmステータス格納 /////////////////////////
                ///////////////////////////////////////////////
                //
                for (int i = 0; i < columnBaseRowData.Count; i++)
                {
                    // Status columns 0–10 give the eleven KmStatus flags, each true only for a
                    // cell equal to 1. Unlike the K7TM statuses, no timestamp index is stored.
                    List<double> rowData = columnBaseRowData.ElementAt(i);
                    //kmステータスのリストに格納
                    kmStatuses.Statuses.Add(new KmStatus(
                        rowData[0] == 1, rowData[1] == 1, rowData[2] == 1, rowData[3] == 1, rowData[4] == 1,
                        rowData[5] == 1, rowData[6] == 1, rowData[7] == 1, rowData[8] == 1, rowData[9] == 1, rowData[10] == 1
                        ));
                }
            }
        }

        /// <summary>
        /// ミリ秒表記のタイムスタンプと計測値を、CSVファイルに書き込む
        /// </summary>
        /// <param name="filePath">出力ファイルフルパス</param>
        /// <param name="timeStamps">計測時刻</param>
        /// <param name="loggingData">ロギングデータ</param>
        void IDataFileService.ExportMillisecondsOrderTimeStampsAndFeaturesValues(
            string filePath, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData)
        {
            // ファイル出力する計測データがなければ終了
            if (!timeStamps.Any()) { return; }

            // ファイル保存先のフォルダがなければ作成
            string? filedirectory = Path.GetDirectoryName(filePath);
            if (!(filedirectory is null))
            {
                if (!Directory.Exists(filedirectory))
                {
                    // The folder is created only when the path names a directory that doesn't
                    // exist yet.
                    Directory.CreateDirectory(filedirectory);
                }
            }

            //同名のファイルが存在していれば削除する
            DeleteFile(filePath);

            // ファイル内容を作成
            List<string> lines = new List<string>{
                csvSeperatorDefinition,     // 1行目
                timeStampHeader   + "," + string.Join(      // 2行目（ヘッダ）
                csvSeparator, loggingData.Select(d => d.Features.Symbol.GetSymbolText()))
            };
            // Rows follow timeStamps. A parameter with fewer values than timestamps gets empty
            // cells in the extra rows, and values beyond the timestamp count are not written.
            for (int rowIndex = 0; rowIndex < timeStamps.Count; rowIndex++)             // 3行目以後
            {
                List<string> lineContent = new();
                lineContent.Add(GetTimeStringAsMillisecondsOrder(timeStamps[rowIndex]));
                foreach (LoggingParameter parameter in loggingData)
                {
                    // Casting to double? makes ElementAtOrDefault return null past the end instead
                    // of 0, so a missing value becomes an empty cell rather than a zero, and a
                    // null Values list also gives null. Example: with 3 values, rowIndex 5 yields
                    // null and an empty cell.
                    double? value = parameter.Values?.Select(v => (double?)v).ElementAtOrDefault(rowIndex);
                    if (value.HasValue)
                    {
                        // Invariant culture keeps a period as the decimal mark whatever the system
                        // locale.
                        lineContent.Add(value.GetValueOrDefault().ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        lineContent.Add(string.Empty);
                    }
                }
                lines.Add(string.Join(csvSeparator, lineContent));
            }

            // CSVファイル作成
            csvWriter.WriteLines(lines, filePath, false);
        }

        /// <summary>
        /// ミリ秒表記のタイムスタンプと、時系列のロギングデータの値が記録されたCSVファイルを読み込む
        /// </summary>
        /// <param name="filePath">入力ファイルフルパス</param>
        /// <param name="numberOfFeatures">読み込む特徴量の種類数</param>
        /// <returns></returns>
        (List<DateTime> timeStamps, List<List<int>> indexesList, List<List<double>> valuesList)
            IDataFileService.ImportMillisecondsOrderTimeStampsAndValues(string filePath, int numberOfFeatures)
        {
            // 読み取りに失敗した時に返す空データ
            var errorResult = (new List<DateTime>(), new List<List<int>>(), new List<List<double>>());

            // ファイルが存在しなければ終了
            if (!File.Exists(filePath)) { return errorResult; }

            // CSV読み取り
            List<string> lines = csvReader.ReadLines(filePath);    // CSVファイル読み出し
            // An unreadable or empty file returns the same empty result as a missing one, so every
            // failure case gives callers three empty lists.
            if (lines == null || lines.Count == 0) { return errorResult; }    // 読み込み失敗したら、終了ファイルへ
            // Times and feature lists come from the same lines. Features sit below two header rows
            // and right of one time column, the layout the export above writes.
            List<DateTime> timeStamps = GetTimeStamps(lines);     // 読み込んだロギングファイルの計測時刻を取得
            (List<List<int>> indexesList, List<List<double>> valuesList)? ParsedLoggingValues
                = ParseLoggingValuesTexts(lines, 2, 1, numberOfFeatures);     // 特徴量のインデックス・数値取得

            // データ検査
            if (timeStamps == null
                || !ParsedLoggingValues.HasValue
                || ParsedLoggingValues.Value.indexesList.Count != numberOfFeatures
                || ParsedLoggingValues.Value.valuesList.Count != numberOfFeatures)
            {
                return errorResult;
            }
            //計測時刻が重複していた場合は読み込みを終了する（重複気づいてへんかっただけで作りが甘い。本質的な対応ではない）
            if (!timeStamps.OrderBy(x => x).SequenceEqual(timeStamps))
            {
                // Times out of order reject the whole file.
                return errorResult;
            }

            // 読み取ったデータを返す
            return (timeStamps, ParsedLoggingValues.Value.indexesList, ParsedLoggingValues.Value.valuesList);
        }

        /// <summary>
        /// ロギングファイル削除
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        void IDataFileService.DeleteFile(string filePath)
        {
            // Entry point on the interface for the private DeleteFile used elsewhere in this
            // class.
            DeleteFile(filePath);
        }

        /// <summary>
        /// K7TM用ファイル名作成
        /// </summary>
        /// <returns>K7TM用ファイル名</returns>
        string IDataFileService.CreateK7tmEvaluationFeaturesDataFileName(int channelIndex)
        {
            // channelIndex is zero-based, so index 0 gives the CH1 name.
            return $"{k7tmEvaluationFeaturesDataFileNameHeader}CH{channelIndex+1}.{dataFileExtension}";
        }

        /// <summary>
        ///  K7TMログデータファイル出力
        /// </summary>
        /// <param name="fileLocation">出力先ディレクトリ</param>
        /// <param name="channelParameters">K7TMチャネル毎のパラメータ</param>
        /// <returns>出力したファイルパス</returns>
        string? IDataFileService.ExportK7tmLogDataFile(string fileLocation, IEnumerable<K7tmChannelParameter> channelParameters)
        {
            // Any exception during directory creation, data access or writing makes the method
            // return null instead of a path.
            try
            {
                // 出力先ディレクトリが存在しなければ作成
                if (!Directory.Exists(fileLocation))
                {
                    Directory.CreateDirectory(fileLocation);
                }
                //データファイル名
                string fileName = k7tmLogDataFileNameHeader + DateTime.Now.ToString(dateTimeFormat) + "." + dataFileExtension;
                // The name is built from the current time formatted with dateTimeFormat.
                string outputPath = Path.Combine(fileLocation, fileName);

                DeleteFile(outputPath);

                List<string> lines = new List<string>{  // 1行目
                    csvSeperatorDefinition
                };

                // The header has four columns per channel, each name prefixed with a one-based
                // channel label such as CH1.
                List<string> contents = new();    // 2行目（ヘッダ）
                // channelParameters is enumerated again by Count, ElementAt and foreach, and the
                // header order matches the foreach order used for the rows.
                var channelCount = channelParameters.Count();
                for (int i = 0; i < channelCount; i++)
                {
                    contents.Add($"CH{i + 1} " + $"{channelParameters.ElementAt(i).NameOfRecordTime}");
                    contents.Add($"CH{i + 1} " + $"{channelParameters.ElementAt(i).NameOfReferenceResistanceValueChangeRate}");
                    contents.Add($"CH{i + 1} " + $"{channelParameters.ElementAt(i).NameOfVoltageValue}");
                    contents.Add($"CH{i + 1} " + $"{channelParameters.ElementAt(i).NameOfCurrentValue}");
                }
                lines.Add(string.Join(csvSeparator, contents));

                // Exactly LogDataCount data rows are written, whatever each channel holds.
                for (int i = 0; i < K7tmChannelParameter.LogDataCount; i++)
                {
                    contents = new();
                    foreach (K7tmChannelParameter param in channelParameters)
                    {
                        // A channel whose record-time list is shorter than LogDataCount writes
                        // dashes in all four of its columns on every row. Otherwise its other
                        // three lists must also hold LogDataCount items, or the indexer throws and
                        // the method returns null.
                        if (param.LogOfRecordTimes.Count < K7tmChannelParameter.LogDataCount)
                        {
                            contents.Add("-");
                            contents.Add("-");
                            contents.Add("-");
                            contents.Add("-");
                        }
                        else
                        {
                            // These calls use the default ToString, so formatting follows the
                            // current culture, unlike the invariant culture used in the other
                            // exports.
                            contents.Add(param.LogOfRecordTimes[i].ToString());
                            contents.Add(param.LogOfReferenceResistanceValueChangeRates[i].ToString());
                            contents.Add(param.LogOfVoltageValues[i].ToString());
                            contents.Add(param.LogOfCurrentValues[i].ToString());
                        }

                    }
                    lines.Add(string.Join(csvSeparator, contents));
                }

                // CSVファイル作成
                csvWriter.WriteLines(lines, outputPath, false);

                // The full path of the written file is returned.
                return outputPath;
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// read,write,executeの３つの操作権限を持っているか
        /// </summary>
        /// <returns>３つの権限を持っているかどうか</returns>
        private bool CanOperate()
        {
            // Always returns true; no permission is inspected.
            return true;
        }


        /// <summary>
        /// ファイル名から異常対象の日時情報を割り出し、取得できればtrueを返す
        /// 失敗すればfalseを返す
        /// </summary>
        /// <returns>成功か失敗か</returns>
        private static bool TryParseMachineConditionDataFileName(
            string filePath, out DateTime captureDateTime)
        {
            // ファイル名の接頭語を抜き出す
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            // The prefix compared below runs up to and including the first underscore. With no
            // underscore, IndexOf returns -1 and the prefix is empty.
            int underscoreIndex = fileName.IndexOf("_");
            if (!IsValidMachineConditionDataFileNameHeader(
                    fileName.Substring(0, underscoreIndex + 1)))
            {
                // On a header mismatch the out value is default(DateTime).
                captureDateTime = default;
                return false;
            }

            // 日時情報の取得を試みる
            if (TryGetDateTimeFrom(fileName, out captureDateTime))
            {
                return true;
            }
            // On failure the out value is whatever TryGetDateTimeFrom left in it.
            return false;
        }


        /// <summary>
        /// 発生源推定の特徴量、正常記録データ、異常記録データ、電流波形計測データのいづれかの
        /// ファイル名のヘッダであるか判定する
        /// </summary>
        /// <returns></returns>
        private static bool IsValidMachineConditionDataFileNameHeader(string fileNameHeader)
        {
            // Uses exact, case-sensitive string equality against four known headers.
            return fileNameHeader == triggerFeaturesDataFileNameHeader
                || fileNameHeader == MachineConditionData.MachineConditionData.NormalFileNameHeader
                || fileNameHeader == MachineConditionData.MachineConditionData.AbnormalFileNameHeader
                || fileNameHeader == MachineConditionData.MachineConditionData.CurrentFileNameHeader;
        }



        /// <summary>
        /// csvファイルから読み込んだ行たちから数値の２次元配列を作成する
        /// </summary>
        /// <param name="lines">csvファイルから読み込んだ行たち</param>        
        /// <param name="headerRow">数値のブロックより上にあるヘッダ情報の行数</param>
        /// <param name="headerColumn">数値のブロックより左にあるヘッダ情報の列数</param>
        /// <param name="takeColumnCount">取得する列数</param>
        /// <returns>数値の２次元配列</returns>
        private static double[,] GetNumericalData(List<string> lines, int headerRow, int headerColumn = 0, int? takeColumnCount = null)
        {
            // 何も行がなければ空配列を返す
            if (!lines.Any()) { return new double[0, 0]; }

            // Any exception gives an empty 0 × 0 array instead. Examples: headerRow larger than
            // the line count makes rowCount negative, and a takeColumnCount beyond the available
            // fields overruns items.
            try
            {
                // 簡易プロパティ
                // カラム数はデータの最終行を基準とする
                int rowCount = lines.Count - headerRow;
                // The column count comes from the last line. Example: a last line "t,1,2,3" with
                // headerColumn 1 gives 3 columns.
                int columnCount
                    = lines.Last().Split(',').Length - headerColumn;

                // 数値カラムを格納するための２次元配列の宣言と初期化を行う
                double[,] block = new double[rowCount, takeColumnCount ?? columnCount];

                // 一行ずつ走査して数値を取得する
                for (int i = 0; i < rowCount; i++)
                {

                    // 数値以外の要素として、ヘッダ情報を記録した行をスキップする
                    string[] items = lines[i + headerRow].Split(',');

                    // この行が持つべきサイズのブロックが確保されていない場合は空配列を返す
                    if (items.Length - headerColumn != columnCount)
                    {
                        // One row with a different field count discards the whole block, not just
                        // that row. Callers then see zero rows and reject the file.
                        return new double[0, 0];
                    }

                    // カラムを走査する
                    for (int j = 0; j < (takeColumnCount ?? columnCount); j++)
                    {
                        string source = items[j + headerColumn];
                        // 空欄ならNaN、それ以外で数値に変換できなかったら0を格納する
                        if (double.TryParse(source, NumberStyles.Number, CultureInfo.InvariantCulture, out double result))
                        {
                            // NumberStyles.Number allows a sign, a decimal point and thousands
                            // separators but no exponent, so text such as 1E-5 fails to parse and
                            // takes the zero branch.
                            block[i, j] = result;
                        }
                        else if (source == string.Empty)
                        {
                            block[i, j] = double.NaN;
                        }
                        else
                        {
                            block[i, j] = 0;
                        }
                    }
                }
                return block;
            }
            catch (Exception)
            {
                return new double[0, 0];
            }
        }


        /// <summary>
        /// 2次元配列を列基準方向で取得する
        /// </summary> 
        /// <param name="source">行列の順番が適切な２次元配列</param>
        /// <returns>列基準で取得した２次元配列</returns>
        private static List<List<double>> ConvertToColumnBaseData(double[,] source)
        {
            List<List<double>> columnBaseData = new List<List<double>>();

            try
            {
                // 簡易プロパティ
                int columnCount = source.GetLength(1);
                int rowCount = source.GetLength(0);

                // Each inner list is one column of source, read top to bottom, so a 3 × 2 block
                // gives 2 lists of 3 values.
                for (int i = 0; i < columnCount; i++)
                {
                    List<double> columnItems = new List<double>();
                    for (int j = 0; j < rowCount; j++)
                    {
                        columnItems.Add(source[j, i]);
                    }
                    columnBaseData.Add(columnItems);
                }
            }
            catch (Exception)
            {
                return new List<List<double>>();
            }
            return columnBaseData;
        }

        /// <summary>
        /// 2次元配列を行基準方向で取得する
        /// </summary> 
        /// <param name="source">行列の順番が適切な２次元配列</param>
        /// <returns>行基準方向で取得した２次元配列</returns>
        private static List<List<double>> ConvertToRowBaseData(double[,] source)
        {
            List<List<double>> rowBaseData = new List<List<double>>();

            try
            {
                // 簡易プロパティ
                int columnCount = source.GetLength(1);
                int rowCount = source.GetLength(0);

                // Each inner list is one row, so a 3 × 2 block gives 3 lists of 2 values, and an
                // empty block gives an empty list.
                for (int i = 0; i < rowCount; i++)
                {
                    List<double> rowItems = new List<double>();
                    for (int j = 0; j < columnCount; j++)
                    {
                        rowItems.Add(source[i, j]);
                    }
                    rowBaseData.Add(rowItems);
                }
            }
            catch (Exception)
            {
                return new List<List<double>>();
            }
            return rowBaseData;
        }



        /// <summary>
        /// Outer Trigger(同期信号)の信号とその事象発生前後に取得した
        /// 全特徴量をCSV形式で出力する
        /// </summary>
        /// <param name="filePath">出力先のファイルパス</param>
        /// <param name="outerTriggerSignal">Outer Trigger(同期信号)の信号</param>
        private void ExportTriggerDataAsCsv(
            string filePath, IReadOnlyList<int> outerTriggerSignal,
            IReadOnlyList<LoggingParameter> parameters)
        {
            // Writes in overwrite mode: the separator line, a header of Signal plus each
            // parameter's symbol text, then one row per value of the first parameter. If the first
            // parameter's Values is null, the loop condition compares with null and is false, so
            // only the two header lines are written.
            List<string> lines = new List<string>();

            // 1行目
            lines.Add(csvSeperatorDefinition);

            // 2行目（ヘッダ）
            List<string> items = new List<string>();
            items.Add("Signal");
            items.AddRange(parameters.Select(p => p.Features.Symbol.GetSymbolText()));
            lines.Add(string.Join(csvSeparator, items));

            // 3行目以後
            for (int i = 0; i < parameters[0].Values?.Count; i++)
            {
                // Each row has its own try, so a row that throws is left out and later rows are
                // still tried. This happens, for instance, when outerTriggerSignal or another
                // parameter's Values is shorter than the first parameter's list.
                try
                {
                    List<string> contents = new List<string>();
                    contents.Add(outerTriggerSignal[i].ToString());

                    foreach (LoggingParameter parameter in parameters)
                    {
                        // ロギングデータを取得できなかった場合は空白行とする
                        if (parameter.Values == null)
                        {
                            // A null Values list gives an empty cell, which keeps the columns
                            // aligned with the header.
                            contents.Add(string.Empty);
                        }
                        else
                        {
                            // Invariant culture keeps a period as the decimal mark in every
                            // locale.
                            contents.Add(parameter.Values[i].ToString(CultureInfo.InvariantCulture));
                        }

                    }
                    lines.Add(string.Join(csvSeparator, contents));
                }
                catch (Exception)
                { }
            }

            // CSVファイル作成
            csvWriter.WriteLines(lines, filePath, false);
        }
    }
}
