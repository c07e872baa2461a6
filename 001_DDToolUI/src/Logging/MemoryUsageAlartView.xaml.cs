/*
 * Code-behind for the memory-usage notice popup; the constructor only loads the XAML layout
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using DDTool.UI.Common.Binding;

namespace DDTool.UI.Logging
{
    /// <summary>
    /// MemoryUsageAlartView.xaml の相互作用ロジック
    /// </summary>
    public partial class MemoryUsageAlartView : UserControl
    {
        public MemoryUsageAlartView()
        {
            InitializeComponent();
        }
    }
}
