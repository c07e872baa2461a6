/*
 * Base class for settings kept in an XML file. The constructor stores the serializer and path,
 * loads the settings object, and can write defaults when no file was read. Load falls back to a
 * fresh T when the file is missing or deserializes to null. Save writes the current object and is
 * virtual, so derived classes can stop writing.
 */
using DDTool.Application.Common.Interface;
using System;
using System.IO;

namespace DDTool.Application.Config
{
    /// <summary>
    /// Xmlファイルに保存する設定値の読み書きを行う基底クラス
    /// </summary>
    /// <typeparam name="T">設定値を保持する型</typeparam>
    public abstract class XmlConfigurationBase<T> where T : new()
    {

        #region Properties

        /// <summary>
        /// ユーザコンフィグのXmlファイルのファイルパスを取得する。
        /// </summary>
        public string ConfigFilePath { get; protected set; }

        /// <summary>
        /// 設定値を格納するフィールドを取得する
        /// </summary>
        public T ConfigObject { get; protected set; }

        /// <summary>
        /// Set to true only by a successful read in Load, or after the constructor writes a default
        /// file.
        /// </summary>
        public bool IsFileExisted { get; private set; }

        #endregion

        #region constructors
        internal XmlConfigurationBase(IXmlSerializer xmlSerializer, string filePath, bool createNewFile = true)
        {
            // The serializer is stored before Load runs because Load depends on it.
            this.xmlSerializer = xmlSerializer;
            this.ConfigFilePath = filePath;
            // Load returns a new object without replacing ConfigObject; only this assignment
            // stores it.
            this.ConfigObject = Load();
            // The file is written only when none was read and createNewFile is true. Because Save
            // is virtual, a derived override runs here before the derived constructor body.
            if (!this.IsFileExisted && createNewFile)
            {
                Save();
                this.IsFileExisted = true;
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Xmlファイルを読み込んで、インスタンスを生成する。
        /// </summary>
        /// <returns></returns>
        public T Load()
        {
            if (File.Exists(ConfigFilePath))
            {
                T conf = this.xmlSerializer.Deserialize<T>(ConfigFilePath);
                // A null result leaves IsFileExisted false. With createNewFile, the constructor
                // then overwrites the unreadable file with defaults.
                if (conf == null)
                {
                    return new T();
                }

                this.IsFileExisted = true;
                return conf;
            }
            else
            {
                return new T();
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// インスタンスにセットされているユーザコンフィグ値をXmlファイルへ保存する
        /// </summary>
        public virtual void Save()
        {
            // Throws when the path or the object is null, without naming the argument.
            if (ConfigFilePath == null || ConfigObject == null)
            {
                throw new ArgumentNullException();
            }

            this.xmlSerializer.Serialize(ConfigFilePath, ConfigObject);
        }
        #endregion

        #region private fields

        /// <summary>
        /// Xmlファイルの操作を行う機能を提供するフィールド
        /// </summary>
        private readonly IXmlSerializer xmlSerializer;
        #endregion
    }
}
