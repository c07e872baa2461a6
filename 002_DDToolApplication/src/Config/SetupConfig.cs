/*
 * Holds setup values read from SetupConfig.xml, which for now is only a culture name. It defaults
 * to en-US when no file is loaded and Load falls back to a new instance.
 */
using System.Runtime.Serialization;

namespace DDTool.Application.Config
{
    /// <summary>
    /// SetupConfig.xmlから読み込む設定値を保持する機能を提供する。
    /// </summary>
    [DataContract(Namespace = "")]
    public class SetupConfig
    {
        #region Properties

        /// <summary>
        /// The private setter leaves the serializer as the only thing that can change this value.
        /// </summary>
        [DataMember]
        internal string CultureInfoText { get; private set; } = "en-US";

        #endregion

        #region constructors

        public SetupConfig()
        { }
        #endregion

        #region fields

        internal static readonly string FileName = "SetupConfig.xml";

        #endregion
    }
}
