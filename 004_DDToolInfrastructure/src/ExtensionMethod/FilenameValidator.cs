/*
 * Removes every character that Path.GetInvalidFileNameChars reports as invalid on the current
 * platform, so the returned string can be used as a file name.
 */
namespace DDTool.Infrastructure.ExtensionMethod
{
    /// <summary>
    /// 拡張クラス
    /// </summary>
    public static class FilenameValidator
    {
        /// <summary>
        /// ファイル名に使用できない文字
        /// </summary>
        private static readonly char[] invalidFileNameChars = Path.GetInvalidFileNameChars();

        /// <summary>
        /// ファイル名拡張メソッド
        /// </summary>
        /// <param name="str">検証ファイル名</param>
        /// <returns>使用可能ファイル名</returns>
        public static string GetValidFileName(this string str)
        {
            var strBuilder = str;
            int index;
            // Each pass removes the first invalid character and scans again: "a/b/c" becomes
            // "ab/c", then "abc". A string with no invalid characters comes back unchanged, and
            // one made only of invalid characters comes back empty.
            while ((index = strBuilder.IndexOfAny(invalidFileNameChars)) >= 0)
            {
                strBuilder = strBuilder.Remove(index, 1);
            }

            return strBuilder;
        }
    }
}
