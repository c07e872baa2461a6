/*
 * Code-behind for the machine condition data collecting view; its constructor only loads the
 * layout defined in markup.
 */
using System.Windows.Controls;

namespace DDTool.UI.Communication
{
    /// <summary>
    /// Interaction logic for MachineConditionDataCollectingView.xaml
    /// </summary>
    public partial class MachineConditionDataCollectingView : UserControl
    {
        public MachineConditionDataCollectingView()
        {
            InitializeComponent();
        }
    }
}
