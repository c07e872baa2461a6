/*
 * Deletes a directory and everything under it. First it resets the attributes of the root and of
 * every file and subfolder to Normal, so read-only entries do not block the recursive delete.
 */
using System.IO;

namespace DDTool.Application.Common.ExtensionMethod
{
    internal static class DirectoryHelper
    {
        internal static void ForceDeleteDirectory(string path)
        {
            try
            {
                // A path that does not exist returns quietly.
                if (!Directory.Exists(path))
                {
                    return;
                }

                //バージョン管理下にある.Gitのファイルは読み取り専用属性が、付いている。 
                //これによりDirectory.Deleteでは、 
                //「アクセスが拒否されました」で、削除に失敗する。 
                //あらかじめ、 
                //すべてのファイルに対して個別に読み取り専用を解除しておけば再帰削除ができる。 
                var dir = new DirectoryInfo(path) { Attributes = FileAttributes.Normal };

                //ディレクトリ以下のすべてのファイル、フォルダの属性を削除
                foreach (var info in dir.GetFileSystemInfos("*", SearchOption.AllDirectories))
                {
                    info.Attributes = FileAttributes.Normal;
                }

                //フォルダを根こそぎ削除
                dir.Delete(true);
            }
            catch (System.Exception)
            {
            }
        }
    }

}
