using DDTool.Domain.MonitoringDevice;

using System.Runtime.Serialization;

namespace DDTool.Application.FeaturesAnalysis {
    /// <summary>
    /// ApplicationSettingFileデータを扱うクラス
    /// </summary>
    [DataContract(Namespace = "")]
    public class ApplicationSettingFileData {
        public static readonly string FileNameHeader = "ApplicationSettingFile_";

        /// <summary>
        /// 対象になっているファイル名
        /// </summary>
        [DataMember]
        public string FileName { get; private set; }

        /// <summary>
        /// 使用する特徴量ID *実際には特徴量の項目省略で計算しない項目および特徴量Baseが設定されている特徴量も含む
        /// </summary>
        [DataMember]
        internal List<int> FeaturesIdsSource { get; set; } = [];

        /// <summary>
        /// 使用する特徴量ID *実際には特徴量の項目省略で計算しない項目および特徴量Baseが設定されている特徴量も含む
        /// </summary>
        public IReadOnlyList<int> FeaturesIds => this.FeaturesIdsSource;

        /// <summary>
        /// アラーム判定方法
        /// </summary>
        /// <remarks>
        /// 必須項目
        /// サイズが不正な場合は、失敗とする
        /// </remarks>
        [DataMember]
        internal List<AlarmClassifications> AlarmClassificationsSource { get; set; } = [];

        /// <summary>
        /// アラーム判定方法
        /// </summary>
        /// <remarks>
        /// 必須項目
        /// サイズが不正な場合は、失敗とする
        /// </remarks>
        public IReadOnlyList<AlarmClassifications> AlarmClassifications => this.AlarmClassificationsSource;

        /// <summary>
        /// アラーム判定ロジック
        /// </summary>
        /// <remarks>
        /// 必須項目
        /// デシリアライズ元データの中で重複しているものがあれば/IDが無効なものがあれば、無視する
        /// 
        /// 音圧のWarning、Critical値と判定ロジックが同時に指定された場合は、
        /// 判定ロジックのアラーム値を優先してデバイス設定へ反映するが
        /// WarningかCriticalのいずれかのみ指定された場合は判定ロジックで指定した特徴量分のアラーム値として反映させる
        /// 例えば音圧[RMS]Warning値だけが指定された場合、
        /// 特徴量(積算値、最大値、実効値、平均値、実効値ピーク値)、Warning値(指定値、指定値、指定値、指定値、指定値)
        /// として判定ロジックの特徴量へ反映する
        /// </remarks>
        [DataMember]
        internal List<ApplicationSettingFileLogics> ApplicationSettingFileLogicsSource { get; set; } = [];

        /// <summary>
        /// アラーム判定ロジック
        /// </summary>
        /// <remarks>
        /// 必須項目
        /// デシリアライズ元データの中で重複しているものがあれば/IDが無効なものがあれば、無視する
        /// </remarks>
        public IReadOnlyList<ApplicationSettingFileLogics> ApplicationSettingFileLogics => this.ApplicationSettingFileLogicsSource;

        /// <summary>
        /// 音圧のWarning値
        /// </summary>
        /// <remarks>
        /// 必須項目
        /// サイズが不正な場合は、失敗とする
        /// </remarks>
        [DataMember]
        internal List<double> WarningValuesSource { get; set; } = [];

        /// <summary>
        /// 音圧のWarning値
        /// </summary>
        /// <remarks>
        /// 必須項目
        /// サイズが不正な場合は、失敗とする
        /// </remarks>
        public IReadOnlyList<double> WarningValues => this.WarningValuesSource;

        /// <summary>
        /// 音圧のCritical値
        /// </summary>
        /// <remarks>
        /// 必須項目
        /// サイズが不正な場合は、失敗とする
        /// </remarks>
        [DataMember]
        internal List<double> CriticalValuesSource { get; set; } = [];

        /// <summary>
        /// 音圧のCritical値
        /// </summary>
        /// <remarks>
        /// 必須項目
        /// サイズが不正な場合は、失敗とする
        /// </remarks>
        public IReadOnlyList<double> CriticalValues => this.CriticalValuesSource;

        /// <summary>
        /// インスタンスを初期化する
        /// </summary>
        /// <param name="fileName">対象になっているファイル名</param>
        public ApplicationSettingFileData(string fileName) {
            this.FileName = fileName;
        }
    }
}
