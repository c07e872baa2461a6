namespace DDTool.Application.Common.Interface
{
    /// <summary>
    /// CSVライターのインタフェース
    /// </summary>
    public interface ICsvWriter
    {
        /// <summary>
        /// CSVファイルに書き込む
        /// </summary>
        /// <param name="lines">書き込みたい文字列の各行</param>
        /// <param name="filePath">書き込む対象のファイルパス</param>
        /// <param name="isAppend">既存ファイルに対して追記するかどうか</param>
        /// <returns>成功時はtrue、失敗時はfalse</returns>
        bool WriteLines(List<string> lines, string filePath, bool isAppend = false);
    }
}
