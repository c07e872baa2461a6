/*
 * Loads user settings from the fixed UserConfig path and writes a default file at construction
 * when none can be read. It exposes the settings object and Save through IUserConfigService.
 */
using DDTool.Application.Common.Interface;
using System.IO;

namespace DDTool.Application.Config
{
    #region Interface
    #endregion

    #region Implement
    /// <summary>
    /// 制御対象のデータからXmlファイルを生成したり、Xmlファイルから制御対象のデータを
    /// 生成したり、参照する処理を提供する。
    /// </summary>
    public class UserConfigService : XmlConfigurationBase<UserConfig>, IUserConfigService
    {
        #region construction destruction
        /// <summary>
        /// Returns the same instance the base class holds, so changes made through the interface
        /// are exactly what Save writes.
        /// </summary>
        UserConfig IUserConfigService.ConfigObject => ConfigObject;

        public UserConfigService(IXmlSerializer xmlSerializer) : base(xmlSerializer, Path.Combine(UserConfig.FileLocation, UserConfig.FileName), true)
        {
        }
        #endregion

        #region public methods

        /// <summary>
        /// Forwards to the base Save, which serializes the current ConfigObject to ConfigFilePath.
        /// </summary>
        void IUserConfigService.Save()
            => Save();
        #endregion
    }
    #endregion
}
