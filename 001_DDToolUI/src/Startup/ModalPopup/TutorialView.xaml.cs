/*
 * Code-behind for the tutorial popup; it only loads the content defined in XAML.
 */
using System.Windows.Controls;

namespace DDTool.UI.Startup.ModalPopup;

/// <summary>
/// TutorialView.xaml の相互作用ロジック
/// </summary>
public partial class TutorialView : UserControl
{
    public TutorialView()
    {
        InitializeComponent();
    }
}
