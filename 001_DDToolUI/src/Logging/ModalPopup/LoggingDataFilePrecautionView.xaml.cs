/*
 * Code-behind for the logging data-file notice popup; its constructor only builds the layout from
 * the matching XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using DDTool.UI.Common.Binding;

namespace DDTool.UI.Logging.ModalPopup
{
    /// <summary>
    /// LoggingDataFilePrecautionView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoggingDataFilePrecautionView : UserControl
    {
        public LoggingDataFilePrecautionView()
        {
            InitializeComponent();
        }
    }
}
