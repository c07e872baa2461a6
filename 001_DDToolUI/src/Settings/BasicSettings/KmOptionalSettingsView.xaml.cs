/*
 * Code-behind for the K-M optional settings view; it only loads its markup.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// KM902530オプション設定画面クラス
    /// </summary>
    public partial class KmOptionalSettingsView : UserControl
    {
        /// <summary>
        /// KMオプション設定画面クラスのコンストラクタ
        /// </summary>
        public KmOptionalSettingsView()
        {
            // Builds the elements defined in the markup.
            InitializeComponent();
        }
    }
}
