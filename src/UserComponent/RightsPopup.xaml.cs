/*
 * Hosts the rights panel, and its close button asks the main window, found when the control is
 * created, to hide it again.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PeltaVio.UserComponent
{
    /// <summary>
    /// RightsPopup.xaml 的交互逻辑
    /// </summary>
    public partial class RightsPopup : UserControl
    {

        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public RightsPopup()
        {
            InitializeComponent();
        }

        private void CloseRightsPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseRightsPopup();
        }

    }
}
