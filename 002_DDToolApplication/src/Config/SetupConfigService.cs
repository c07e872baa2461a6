/*
 * Reads SetupConfig.xml from a given folder and exposes its culture name. Passing false to the
 * base constructor means no default file is created when it is missing. Overriding Save to do
 * nothing means the file is never written. Callers therefore always see either the file's contents
 * or the built-in defaults.
 */
using DDTool.Application.Common.Interface;
using DDTool.Domain.Common.Interface;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.KM;
using KM = DDTool.Domain.MonitoringDevice.KM;
using System.IO;
using System.Runtime.CompilerServices;

namespace DDTool.Application.Config
{
    #region Interface

    #endregion

    #region Implement
    /// <summary>
    /// 制御対象のデータからXmlファイルを生成したり、Xmlファイルから制御対象のデータを
    /// 生成したり、参照する処理を提供する。
    /// </summary>
    public class SetupConfigService : XmlConfigurationBase<SetupConfig>, ISetupConfigService
    {
        #region construction destruction

        public SetupConfigService(IXmlSerializer xmlSerializer, string setupConfigLocation)
            : base(xmlSerializer, Path.Combine(setupConfigLocation, SetupConfig.FileName), false)
        {
        }
        #endregion

        #region public methods

        /// <summary>
        /// 設定ファイルへの書き込みは行わない
        /// </summary>
        public override void Save()
        {
            //強制書き込み禁止
            return;
        }

        /// <summary>
        /// Returns the culture text of the object loaded at construction.
        /// </summary>
        string ISetupConfigService.GetCultuerInfoText() => ConfigObject.CultureInfoText;
        #endregion
    }
    #endregion
}
