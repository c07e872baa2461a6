/*
 * Code-behind for the user interaction popup; the constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.UserInteraction
{
    public partial class UserInteractionView: UserControl
    {
        public UserInteractionView()
        {
            InitializeComponent();
        }
    }
}
