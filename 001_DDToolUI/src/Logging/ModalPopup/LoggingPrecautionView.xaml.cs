/*
 * Code-behind for the general logging notice popup; the constructor only runs InitializeComponent
 * to build the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using DDTool.UI.Common.Binding;

namespace DDTool.UI.Logging.ModalPopup
{
    /// <summary>
    /// LoggingPrecautionView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoggingPrecautionView : UserControl
    {
        public LoggingPrecautionView()
        {
            InitializeComponent();
        }
    }
}
