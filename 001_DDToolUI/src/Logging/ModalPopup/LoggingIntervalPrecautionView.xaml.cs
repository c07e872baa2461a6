/*
 * Code-behind for the logging-interval notice popup; it has no logic beyond loading its XAML
 * layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using DDTool.UI.Common.Binding;
using DDTool.UI.Logging;

namespace DDTool.UI.Logging.ModalPopup
{
    /// <summary>
    /// LoggingIntervalPrecautionView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoggingIntervalPrecautionView : UserControl
    {
        public LoggingIntervalPrecautionView()
        {
            InitializeComponent();
        }
    }
}
