namespace DDTool.Application.Common.Interface
{
    /// <summary>
    /// CSVリーダーのインタフェース
    /// </summary>
    public interface ICsvReader
    {
        /// <summary>
        /// CSVファイルを読み込む
        /// </summary>
        /// <param name="filePath">読み込む対象のファイルパス</param>
        /// <returns>読み込んだ文字列の各行</returns>
        List<string> ReadLines(string filePath);
    }
}
