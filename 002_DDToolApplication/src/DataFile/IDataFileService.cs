using DDTool.Application.Common.Interface;
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.MachineConditionData;
using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;

namespace DDTool.Application.DataFile
{
    /// <summary>
    /// データファイルサービスクラスのインタフェース
    /// </summary>
    public interface IDataFileService : IApplicationService
    {
        /// <summary>
        /// 指定のパスでWindowsのエクスプローラを開く
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="withSelection">指定のパスを選択状態にして開くかどうか</param>
        void OpenFileOnWindowsExplorer(string path, bool withSelection);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込んでトリガー特徴量期間設定で指定する日時分の特徴量値一覧に変換して返却する
        /// </summary>
        /// <param name="filePath">トリガー特徴量データファイルのファイルパス</param>
        /// <returns>トリガー期間設定条件で指定する日時分の特徴量値一覧</returns>
        internal (DateTime CaptureDateTime, List<int> Channels, List<List<double>> Features) ImportTriggerFeatureValues(string filePath);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込んでトリガー特徴量期間設定で指定する日時分の特徴量値一覧に変換して返却する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械のフォルダ名(GUID)の絶対パス</param>
        /// <param name="captureDateTime">収集した日時</param>
        /// <param name="outerTriggerSignal">外部トリガー信号</param>
        /// <param name="parameters">収集値一覧(計測器の規格から取得)</param>
        internal void ExportTriggerFeaturesFile(string fileLocation, DateTime? captureDateTime, IReadOnlyList<int> outerTriggerSignal, IReadOnlyList<LoggingParameter> parameters);

        /// <summary>
        /// 指定のパスに配置されているトリガー特徴量データファイルを読み込む
        /// </summary>
        /// <param name="filePath">機械異常データファイル(通常)</param>
        /// <returns>それぞれ特徴量数分のトリガー信号と値のリスト</returns>
        internal (List<int> Channels, List<List<double>> Features) LoadTriggerFeaturesValues(string filePath);

        /// <summary>
        /// トリガー特徴量のファイルを削除する
        /// </summary>
        /// <param name="machineFolderPath">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)のフォルダ名(GUID)までの絶対フォルダパス</param>
        internal void DeleteTriggerFeaturesFiles(string machineFolderPath);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込んで、ホストと計測器の時刻判定を行う特徴量加工に用いられる特徴量値のリストに変換して返却する
        /// </summary>
        /// <param name="filePath">機械異常データファイル</param>
        /// <returns>特徴量値リスト</returns>
        internal (DateTime CaptureDateTime, List<List<double>> Features) ImportFeatureValues(string filePath);

        /// <summary>
        /// 機械異常データファイルを作成する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)のフォルダ(GUID)までの絶対フォルダパス</param>
        /// <param name="machineConditionData">機械異常データクラスの情報</param>
        /// <param name="dataClassifications">機械異常データの分類</param>
        internal void ExportMachineConditionDataFile(string fileLocation, MachineConditionData.MachineConditionData machineConditionData, MachineConditionDataClassifications dataClassifications);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込んで、機械異常データクラスの情報を更新する
        /// </summary>
        /// <param name="filePath">機械異常データファイル(機械異常データファイル)</param>
        /// <param name="machineConditionData">機械異常データクラスの情報</param>
        internal void LoadMachineConditionDataFile(string filePath, MachineConditionData.MachineConditionData machineConditionData);

        /// <summary>
        /// 最小値最大値ファイルを作成する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)の異常フォルダ(GUID)の絶対パス</param>
        /// <param name="minValues">特徴量毎の最小値のデータ一覧</param>
        /// <param name="maxValues">特徴量毎の最大値のデータ一覧</param>
        /// <param name="featuresInfos">特徴量情報一覧</param>
        internal void ExportMinMaxValuesFile(string fileLocation, List<double> minValues, List<double> maxValues, IEnumerable<IFeatures> featuresInfos);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込む
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)の異常フォルダ(GUID)の絶対パス</param>
        /// <returns>特徴量毎の最小値と最大値のデータ一覧</returns>
        internal (List<double> MinValues, List<double> MaxValues) LoadMinMaxValuesFile(string fileLocation);

        /// <summary>
        /// 最小値最大値ファイルを削除する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)の異常フォルダ(GUID)の絶対パス</param>
        internal void DeleteMinMaxValuesFile(string fileLocation);

        /// <summary>
        /// 最小値最大値ファイルの名称を作成する
        /// </summary>
        /// <returns>最小値最大値ファイルのファイル名</returns>
        internal string CreateMinMaxValuesFileName();

        /// <summary>
        /// 指定のパスに配置されているファイルを読み込んで、特徴量分析設定ファイルデータの情報に変換して返却する
        /// </summary>
        /// <param name="filePath">分析設定ファイルの保存先ファイルパス</param>
        /// <returns>特徴量分析設定ファイルのデータ</returns>
        internal ApplicationSettingFileData ImportApplicationSettingFile(string filePath);

        /// <summary>
        /// 指定したファイルを特徴量分析設定ファイルを保存するフォルダにコピーする
        /// </summary>
        /// <param name="filePath">コピー元ファイルパス</param>
        /// <param name="destination">分析設定ファイルの保存先ファイルパス</param>
        internal void StoreApplicationSettingFile(string filePath, string destination);

        /// <summary>
        /// 特徴量分析設定ファイルを削除する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械のフォルダの絶対パス</param>
        internal void DeleteAllApplicationSettingFile(string fileLocation);

        /// <summary>
        /// トリガー特徴量のCSVファイルの名称を作成する
        /// </summary>
        /// <param name="captureDateTime">収集した日時</param>
        /// <returns>トリガー特徴量のCSVファイル名</returns>
        internal string CreateTriggerFeaturesFileName(DateTime? captureDateTime);

        /// <summary>
        /// 機械異常データ(一定周期)ファイルの名称を作成する
        /// </summary>
        /// <param name="captureDateTime">異常/機械異常データ(一定周期)を収集した日時(計測器とホストPC両方を記載可能とするために、使用する関数によってnullが入る場合がある)</param>
        /// <returns>機械異常データ(一定周期)ファイル名</returns>
        internal string CreateNormalMachineConditionDataFileName(DateTime? captureDateTime);

        /// <summary>
        /// 異常データ(一定周期)ファイルの名称を作成する
        /// </summary>
        /// <param name="captureDateTime">収集した日時</param>
        /// <returns>異常データ(一定周期)ファイル名</returns>
        internal string CreateAbnormalMachineConditionDataFileName(DateTime? captureDateTime);

        /// <summary>
        /// 機械異常データ(一定周期)(基準名)ファイルの名称を作成する
        /// </summary>
        /// <param name="captureDateTime">収集した日時</param>
        /// <returns>機械異常データ(一定周期)(基準名)ファイル名</returns>
        internal string CreateCurrentMachineConditionDataFileName(DateTime? captureDateTime);

        /// <summary>
        /// 保全履歴データファイルを作成する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)のフォルダ(GUID)までの絶対パス</param>
        /// <param name="maintenanceLog">保全ログの情報クラス</param>
        internal void ExportMaintenanceLogFile(string fileLocation, DigitalMaintenanceLog.DigitalMaintenanceLog maintenanceLog);

        /// <summary>
        /// 保全履歴デジタルログファイルに最終データを追加する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)のフォルダ(GUID)までの絶対パス</param>
        /// <param name="maintenanceLog">保全ログの情報クラス</param>
        internal void AppendLastDataToMaintenanceLogFile(string fileLocation, DigitalMaintenanceLog.DigitalMaintenanceLog maintenanceLog);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込んで、保全ログの情報クラスを更新する
        /// </summary>
        /// <param name="fileLocation">機械異常データファイル</param>
        /// <param name="maintenanceLog">保全ログの情報クラス</param>
        internal void LoadMaintenanceLogFile(string fileLocation, DigitalMaintenanceLog.DigitalMaintenanceLog maintenanceLog);

        /// <summary>
        /// データロギングファイルを作成する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)のフォルダ(GUID)までの絶対パス</param>
        /// <param name="recentFileName">最新のファイル名</param>
        /// <param name="timeStamps">それぞれのデータが登録された時刻を時刻の数分作成されたリスト</param>
        /// <param name="loggingData">項目説明と収集値一覧</param>
        /// <param name="k7ddStatuses">状態監視器(K7DD)の製品状態</param>
        /// <returns>ファイル名</returns>
        internal string ExportK7ddLoggingFile(string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K7ddStatuses k7ddStatuses);

        /// <summary>
        /// データロギングファイルを作成する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)のフォルダ(GUID)までの絶対パス</param>
        /// <param name="recentFileName">最新のファイル名</param>
        /// <param name="timeStamps">それぞれのデータが登録された時刻を時刻の数分作成されたリスト</param>
        /// <param name="loggingData">項目説明と収集値一覧</param>
        /// <param name="k7geStatuses">状態監視器(K7GE)の製品状態</param>
        /// <param name="k7ge">状態監視機(K7GE)</param>
        /// <returns>ファイル名</returns>
        internal string ExportK7geLoggingFile(string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K7geStatuses k7geStatuses, K7ge k7ge);

        /// <summary>
        /// データロギングファイルを作成する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)のフォルダ(GUID)までの絶対パス</param>
        /// <param name="recentFileName">最新のファイル名</param>
        /// <param name="timeStamps">それぞれのデータが登録された時刻を時刻の数分作成されたリスト</param>
        /// <param name="loggingData">項目説明と収集値一覧</param>
        /// <param name="k6cmStatuses">状態監視器(K6CM)の製品状態</param>
        /// <param name="k6cm">状態監視機(K6CM)</param>
        /// <returns>ファイル名</returns>
        internal string ExportK6cmLoggingFile(string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K6cmStatuses k6cmStatuses, K6cm k6cm);

        /// <summary>
        /// データロギングファイルを作成する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)のフォルダ(GUID)までの絶対パス</param>
        /// <param name="recentFileName">最新のファイル名</param>
        /// <param name="timeStamps">それぞれのデータが登録された時刻を時刻の数分作成されたリスト</param>
        /// <param name="loggingData">項目説明と収集値一覧</param>
        /// <param name="k6pmStatuses">状態監視器(K6PM)の製品状態</param>
        /// <returns>ファイル名</returns>
        internal string ExportK6pmLoggingFile(string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K6pmStatuses k6pmStatuses);

        /// <summary>
        /// データロギングファイルを作成する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)のフォルダ(GUID)までの絶対パス</param>
        /// <param name="recentFileName">最新のファイル名</param>
        /// <param name="timeStamps">それぞれのデータが登録された時刻を時刻の数分作成されたリスト</param>
        /// <param name="loggingData">項目説明と収集値一覧</param>
        /// <param name="k7tmStatuses">状態監視器(K7TM)の製品状態</param>
        /// <returns>ファイル名</returns>
        internal string ExportK7tmLoggingFile(string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, K7tmStatuses k7tmStatuses);

        /// <summary>
        /// データロギングファイルを作成する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)のフォルダ(GUID)までの絶対パス</param>
        /// <param name="recentFileName">最新のファイル名</param>
        /// <param name="timeStamps">それぞれのデータが登録された時刻を時刻の数分作成されたリスト</param>
        /// <param name="loggingData">項目説明と収集値一覧</param>
        /// <param name="kmStatuses">状態監視器(KM)の製品状態</param>
        /// <returns>ファイル名</returns>
        internal string ExportKmLoggingFile(string fileLocation, string recentFileName, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData, KmStatuses kmStatuses);

        /// <summary>
        /// 指定のパスに配置されているファイルを削除する
        /// </summary>
        /// <param name="fileLocation">作業領域の機械と計測器のフォルダ群で相対する機械(状態監視機)のフォルダ(GUID)までの絶対パス</param>
        internal void DeleteLoggingFile(string fileLocation);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込んで、それぞれの情報クラスを更新する
        /// </summary>
        /// <param name="fileLocation">データロギングファイル</param>
        /// <param name="timeStamps">収集した時刻(時刻の数分作成されたリスト)</param>
        /// <param name="loggingData">収集値一覧(項目数分作成されたリスト)</param>
        /// <param name="k7ddStatuses">状態監視器(K7DD)の製品状態</param>
        internal void LoadK7ddLoggingFile(string fileLocation, List<DateTime> timeStamps, IEnumerable<LoggingParameter> loggingData, K7ddStatuses k7ddStatuses);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込んで、それぞれの情報クラスを更新する
        /// </summary>
        /// <param name="fileLocation">データロギングファイル</param>
        /// <param name="timeStamps">収集した時刻(時刻の数分作成されたリスト)</param>
        /// <param name="loggingData">収集値一覧(項目数分作成されたリスト)</param>
        /// <param name="k7geStatuses">状態監視器(K7GE)の製品状態</param>
        /// <param name="k7ge">状態監視機(K7GE)</param>
        internal void LoadLoggingFile(string fileLocation, List<DateTime> timeStamps, IEnumerable<LoggingParameter> loggingData, K7geStatuses k7geStatuses, K7ge k7ge);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込んで、それぞれの情報クラスを更新する
        /// </summary>
        /// <param name="fileLocation">データロギングファイル</param>
        /// <param name="timeStamps">収集した時刻(時刻の数分作成されたリスト)</param>
        /// <param name="loggingData">収集値一覧(項目数分作成されたリスト)</param>
        /// <param name="k6pmStatuses">状態監視器(K6PM)の製品状態</param>
        internal void LoadK6pmLoggingFile(string fileLocation, List<DateTime> timeStamps, IEnumerable<LoggingParameter> loggingData, K6pmStatuses k6pmStatuses);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込んで、それぞれの情報クラスを更新する
        /// </summary>
        /// <param name="fileLocation">データロギングファイル</param>
        /// <param name="timeStamps">収集した時刻(時刻の数分作成されたリスト)</param>
        /// <param name="loggingData">収集値一覧(項目数分作成されたリスト)</param>
        /// <param name="k6cmStatuses">状態監視器(K6CM)の製品状態</param>
        /// <param name="models">状態監視器(K6CM)の型式</param>
        internal void K6cmLoadLoggingFile(string fileLocation, List<DateTime> timeStamps, IEnumerable<LoggingParameter> loggingData, K6cmStatuses k6cmStatuses, K6cmModels models);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込んで、それぞれの情報クラスを更新する
        /// </summary>
        /// <param name="fileLocation">データロギングファイル</param>
        /// <param name="timeStamps">収集した時刻(時刻の数分作成されたリスト)</param>
        /// <param name="loggingData">収集値一覧(項目数分作成されたリスト)</param>
        /// <param name="k7tmStatuses">状態監視器(K7TM)の製品状態</param>
        internal void LoadLoggingFile(string fileLocation, List<DateTime> timeStamps, IEnumerable<LoggingParameter> loggingData, K7tmStatuses k7tmStatuses);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込んで、それぞれの情報クラスを更新する
        /// </summary>
        /// <param name="fileLocation">データロギングファイル</param>
        /// <param name="timeStamps">収集した時刻(時刻の数分作成されたリスト)</param>
        /// <param name="loggingData">収集値一覧(項目数分作成されたリスト)</param>
        /// <param name="kmStatuses">状態監視器(KM)の製品状態</param>
        internal void LoadKmLoggingFile(string fileLocation, List<DateTime> timeStamps, IEnumerable<LoggingParameter> loggingData, KmStatuses kmStatuses);

        /// <summary>
        /// MillisecondsOrderファイルを作成する
        /// </summary>
        /// <param name="filePath">機械異常データの保存先</param>
        /// <param name="timeStamps">それぞれのデータについて、ミリ秒単位で記録された時刻</param>
        /// <param name="loggingData">項目説明と収集値一覧</param>
        internal void ExportMillisecondsOrderTimeStampsAndFeaturesValues(string filePath, IReadOnlyList<DateTime> timeStamps, IReadOnlyList<LoggingParameter> loggingData);

        /// <summary>
        /// 指定のパスに配置されているファイル(CSVファイル)を読み込む
        /// </summary>
        /// <param name="filePath">機械異常データの保存先</param>
        /// <param name="numberOfFeatures">特徴量数</param>
        /// <returns>それぞれのデータについて、ミリ秒単位で記録された時刻のリスト</returns>
        internal (List<DateTime> timeStamps, List<List<int>> indexesList, List<List<double>> valuesList) ImportMillisecondsOrderTimeStampsAndValues(string filePath, int numberOfFeatures);

        /// <summary>
        /// 指定のパスに配置されているファイルを削除する
        /// </summary>
        /// <param name="filePath">削除対象のファイルパス</param>
        internal void DeleteFile(string filePath);

        /// <summary>
        /// 評価フォルダ内の特徴量ファイル名を作成する
        /// </summary>
        /// <param name="chIndex">通信計測特徴量porポート番号のインデックス</param>
        /// <returns>評価フォルダ内の特徴量ファイル名</returns>
        internal string CreateK7tmEvaluationFeaturesDataFileName(int chIndex);

        /// <summary>
        /// ログデータをdata.csv内に出力する
        /// </summary>
        /// <param name="channelParameters">通信異常解析したチャンネルパラメータ</param>
        /// <param name="fileLocation">出力先ファイルパス</param>
        /// <returns>ファイル名</returns>
        string ExportK7tmLogDataFile(string fileLocation, IEnumerable<K7tmChannelParameter> channelParameters);
    }
}
