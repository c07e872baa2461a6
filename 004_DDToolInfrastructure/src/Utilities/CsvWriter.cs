/*
 * Writes lines to a Shift_JIS text file, marks the file read-only afterwards and reports success
 * as a bool instead of throwing. In append mode the read-only flag is cleared first so the
 * existing file can be opened. In overwrite mode it is not cleared, so writing over an existing
 * read-only file raises an access error and WriteLines returns false.
 */
using DDTool.Application.Common.Interface;
using System.Text;

namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// CSVファイルに文字列を書き込み
    /// </summary>
    public class CsvWriter : ICsvWriter
    {
        /// <summary>
        /// CSVファイルに文字列を書き込み
        /// </summary>
        /// <param name="lines">書き込む文字列リスト</param>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="isAppend">書き込み増加モード</param>
        /// <returns>成功したかどうか</returns>
        public bool WriteLines(List<string> lines, string filePath, bool isAppend)
        {
            try
            {
                // 増加モード時は読み取り専用属性を解除する
                if (isAppend)
                {
                    // If the file does not exist yet, this call returns without effect, because
                    // SetReadOnlyAttribute throws for a missing file only when setting the flag.
                    SetReadOnlyAttribute(filePath, false);
                }

                // 新規ファイルの作成と文字列の書き込み
                CreateAndWrite(lines, filePath, isAppend);

                // 書き込み後はデータを上書きしたくないので属性を読み取り専用に変更する
                SetReadOnlyAttribute(filePath, true);
            }
            catch (Exception)
            {
                // This catches exceptions from attribute changes, encoding lookup and writing
                // alike. The caller only sees false.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 新規ファイルの作成と文字列の書き込み
        /// </summary>
        /// <param name="lines">書き込む文字列リスト</param>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="isAppend">書き込み増加モード</param>
        private static void CreateAndWrite(List<string> lines, string filePath, bool isAppend)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // True appends to the file, while false creates or truncates it. Disposing the writer
            // when the method ends flushes and closes the file before the read-only flag is set.
            using var streamWriter = new StreamWriter(filePath, isAppend, Encoding.GetEncoding("shift_jis"));
            foreach (var line in lines)
            {
                streamWriter.WriteLine(line);
            }
        }

        /// <summary>
        /// ファイル属性を変更する
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="isReadOnly">読み取り専用属性に設定するかどうか</param>
        private static void SetReadOnlyAttribute(string filePath, bool isReadOnly)
        {
            // A missing file is an error only when setting the flag, since the file must exist
            // after writing. Clearing the flag on a missing file does nothing.
            if (File.Exists(filePath) is false && isReadOnly)
            {
                throw new ArgumentNullException();
            }

            if (File.Exists(filePath) is false)
            {
                return;
            }

            // Assigning FileInfo.IsReadOnly changes the file's attribute right away, and the
            // FileInfo object is not kept.
            FileInfo fileInfo = new(filePath)
            {
                IsReadOnly = isReadOnly
            };
        }
    }
}
