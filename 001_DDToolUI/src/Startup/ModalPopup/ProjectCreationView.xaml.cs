/*
 * Code-behind for the project creation popup shown from the startup screen; its constructor only
 * loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Startup.ModalPopup
{
    /// <summary>
    /// ProjectCreationView.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectCreationView : UserControl
    {
        public ProjectCreationView()
        {
            InitializeComponent();
        }
    }
}
