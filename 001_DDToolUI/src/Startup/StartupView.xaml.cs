/*
 * Code-behind for the startup screen; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.Startup
{
    public partial class StartupView : UserControl
    {
        public StartupView()
        {
            InitializeComponent();
        }
    }
}
