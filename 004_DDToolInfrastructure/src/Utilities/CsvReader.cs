/*
 * Reads a Shift_JIS text file into a list of lines. The file is opened read-only, and other
 * processes may keep it open for writing meanwhile.
 */
using DDTool.Application.Common.Interface;
using System.Text;

namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// CSVファイルから文字列を読み込み
    /// </summary>
    public class CsvReader : ICsvReader
    {
        /// <summary>
        /// CSVファイルから文字列を読み込み
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>読み込んだ文字列</returns>
        public List<string> ReadLines(string filePath)
        {
            var lines = new List<string>();

            // Any failure is swallowed here, such as a missing file, denied access or encoding
            // setup. The caller then gets the lines read before the error, or an empty list, and
            // cannot tell a failure from an empty file.
            try
            {
                using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // Registering the code-pages provider lets Encoding.GetEncoding resolve
                // "shift_jis". Without it, .NET Core throws for that name.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                using var streamReader = new StreamReader(fileStream, Encoding.GetEncoding("shift_jis"));

                while (!streamReader.EndOfStream)
                {
                    _ = lines.Count;
                    var line = streamReader.ReadLine();
                    if (line is not null)
                    {
                        lines.Add(line);
                    }
                }
            }
            catch (Exception)
            {

            }

            return lines;
        }
    }
}
