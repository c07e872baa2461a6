/*
 * Code-behind whose constructor only loads the control's XAML layout (a single ComboBox).
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// K7GE初期設定画面
    /// </summary>
    public partial class InitialSettingsK7TMView : UserControl
    {
        public InitialSettingsK7TMView()
        {
            InitializeComponent();
        }
    }
}
