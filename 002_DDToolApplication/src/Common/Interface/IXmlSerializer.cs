namespace DDTool.Application.Common.Interface
{
    /// <summary>
    /// XML入出力インタフェース
    /// </summary>
    public interface IXmlSerializer
    {
        /// <summary>
        /// XMLファイルに変換して出力をする
        /// </summary>
        /// <typeparam name="T">入力データクラス</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="obj">変換対象のデータ</param>
        void Serialize<T>(string filePath, T obj);

        /// <summary>
        /// 入力をXMLファイルをデータに変換して返却する
        /// </summary>
        /// <typeparam name="T">出力データクラス</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>変換したデータ</returns>
        T Deserialize<T>(string filePath);
    }
}
