/*
 * Writes exception details to a per-day UTF-8 log file in a given directory, creating the
 * directory and the file when needed. OutputLog runs the steps in order: ensure the directory,
 * build today's path, ensure the file, then write one entry. The directory, file and write steps
 * each lock one shared object, so concurrent callers in the process do not mix their entries. Any
 * failure is swallowed, so logging never throws to the caller.
 */
namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// 例外ロガー
    /// </summary>
    public static class ExceptionLogger
    {
        /// <summary>
        /// ロックオブジェクト
        /// </summary>
        private static readonly object lockObject = new();

        /// <summary>
        /// ファイル名
        /// </summary>
        private static readonly string fileName = "Exception";

        /// <summary>
        /// ファイル拡張子
        /// </summary>
        private static readonly string fileExtension = ".log";

        /// <summary>
        /// ログ出力
        /// </summary>
        /// <param name="directory">ログ出力先ディレクトリ</param>
        /// <param name="exception">発生した例外</param>
        public static void OutputLog(string directory, Exception exception)
        {
            try
            {
                CreateOutputDirectory(directory);
                var filePath = GetTodayFilePath(directory);
                CreateFile(filePath);
                // CreateFile has just made the file, so File.Exists is normally true and the entry
                // is appended. If the file vanished between the calls, the writer creates a new
                // one.
                Output(filePath, File.Exists(filePath), exception);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 出力ディレクトリ作成
        /// </summary>
        /// <param name="directory">ログ出力先ディレクトリ</param>
        private static void CreateOutputDirectory(string directory)
        {
            lock (lockObject)
            {
                if (Directory.Exists(directory) is false)
                {
                    Directory.CreateDirectory(directory);
                }
            }
        }

        /// <summary>
        /// ログファイル作成
        /// </summary>
        /// <param name="filePath">ログファイルパス</param>
        private static void CreateFile(string filePath)
        {
            lock (lockObject)
            {
                if (File.Exists(filePath) is false)
                {
                    // Opening and disposing the writer at once leaves an empty file. Nothing is
                    // written here.
                    using var streamWriter = new StreamWriter(filePath, true, System.Text.Encoding.UTF8)
                    {
                        AutoFlush = true
                    };
                }
            }
        }

        /// <summary>
        /// 今日の日付ファイルパス取得
        /// </summary>
        /// <param name="directory">ログ出力先ディレクトリ</param>
        /// <returns>今日の日付ファイルパス</returns>
        private static string GetTodayFilePath(string directory)
        {
            var date = DateTime.Today.ToString("yyyyMMdd");
            // Produces a path of the form directory/Exception_yyyyMMdd.log from the local date, so
            // a new file starts each day.
            return $"{directory}{Path.DirectorySeparatorChar}{fileName}_{date}{fileExtension}";
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        /// <param name="path">ログファイルパス</param>
        /// <param name="isAppendMode">追記モード</param>
        /// <param name="exception">発生した例外</param>
        private static void Output(string path, bool isAppendMode, Exception exception)
        {
            lock (lockObject)
            {
                using var streamWriter = new StreamWriter(path, isAppendMode, System.Text.Encoding.UTF8)
                {
                    AutoFlush = true
                };

                var threadNum = Thread.CurrentThread.ManagedThreadId;
                // An entry is the local timestamp with the managed thread id in brackets, then the
                // failing method name, message and stack trace, and finally a blank separator
                // line. For a null exception or missing parts, the null-conditional access writes
                // empty lines.
                streamWriter.WriteLine($"{DateTime.Now:yyyy/MM/dd HH:mm:ss}[{threadNum}]");
                streamWriter.WriteLine(exception?.TargetSite?.Name);
                streamWriter.WriteLine(exception?.Message);
                streamWriter.WriteLine(exception?.StackTrace);
                streamWriter.WriteLine("");
            }
        }
    }
}
