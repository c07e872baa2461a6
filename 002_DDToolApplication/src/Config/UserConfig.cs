/*
 * Holds user settings saved to a fixed folder under the name UserConfig.xml. There are two: a
 * communication timeout and a logging ping interval, both stored as seconds and both defaulting to
 * 10.
 */
using System;
using System.Runtime.Serialization;

namespace DDTool.Application.Config
{
    /// <summary>
    /// UserConfig.xmlへ保存する設定値を保持する機能を提供する。
    /// </summary>
    [DataContract(Namespace = "")]
    public class UserConfig
    {
        #region Properties

        /// <summary>
        /// ユーザ設定ファイルの格納場所
        /// </summary>
        public static readonly string FileLocation = @"C:\OMRON\Application\Condition Monitoring Configuration Tool";

        /// <summary>
        /// ユーザコンフィグのxmlファイルの名前を取得する。
        /// </summary>
        public static readonly string FileName = "UserConfig.xml";

        /// <summary>
        /// ユーザ設定値の通信タイムアウト時間を取得する
        /// </summary>
        public TimeSpan CommunicationTimeout { get { return TimeSpan.FromSeconds(CommunicationTimeoutTotalSeconds); } }

        /// <summary>
        /// The timeout is serialized as a plain number of seconds and exposed only as a read-only
        /// TimeSpan through CommunicationTimeout. A stored 2.5, for example, becomes 2.5 seconds,
        /// and only the file can change it.
        /// </summary>
        [DataMember]
        private double CommunicationTimeoutTotalSeconds { get; set; } = TimeSpan.FromSeconds(10).TotalSeconds;

        /// <summary>
        /// ロギング中の端末状態監視の間隔の設定値について、秒で保持・読み書きする。
        /// </summary> 
        [DataMember]
        public double LoggingPingIntervalSeconds { get; set; } = TimeSpan.FromSeconds(10).TotalSeconds;
        #endregion

        #region constructors

        public UserConfig()
        { }
        #endregion
    }
}
