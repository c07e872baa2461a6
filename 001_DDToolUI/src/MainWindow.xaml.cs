/*
 * The main window: the menu, the content area that shows MainViewModel's screen and the two
 * modal popup slots. Its DataContext, MainViewModel, is set by App.
 */
using System.Windows;

namespace DDTool.UI
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
