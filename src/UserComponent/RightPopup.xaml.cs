/*
 * Backs a side panel whose mouse handlers open and close five hover popups. A sixth handler asks
 * the main window to show the rights popup. No handler keeps state of its own; each one only
 * changes a popup's IsOpen or calls the main window.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PeltaVio.UserComponent
{
    /// <summary>
    /// RightPopup.xaml 的交互逻辑
    /// </summary>
    public partial class RightPopup : UserControl
    {

        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public RightPopup()
        {
            InitializeComponent();
        }

        private void ShowWechatPublicAccountPopup(object sender, MouseEventArgs e)
        {
            // Closing first makes the next assignment a real change, so a popup that is already
            // open is closed and opened again rather than left as it is. The other Show handlers
            // follow the same pattern.
            showWechatPublicAccountPopup.IsOpen = false;
            showWechatPublicAccountPopup.IsOpen = true;
        }

        private void CloseShowWechatPublicAccountPopup(object sender, MouseEventArgs e)
        {
            showWechatPublicAccountPopup.IsOpen = false;
        }

        private void ShowServePhoneNumberPopup(object sender, MouseEventArgs e)
        {
            showServePhoneNumberPopup.IsOpen = false;
            showServePhoneNumberPopup.IsOpen = true;
        }

        private void CloseShowServePhoneNumberPopup(object sender, MouseEventArgs e)
        {
            showServePhoneNumberPopup.IsOpen = false;
        }

        private void ShowServeWechatPopup(object sender, MouseEventArgs e)
        {
            showServeWechatPopup.IsOpen = false;
            showServeWechatPopup.IsOpen = true;
        }

        private void CloseShowServeWechatPopup(object sender, MouseEventArgs e)
        {
            showServeWechatPopup.IsOpen = false;
        }

        private void ShowServeMobileAppPopup(object sender, MouseEventArgs e)
        {
            showServeMobileAppPopup.IsOpen = false;
            showServeMobileAppPopup.IsOpen = true;
        }

        private void CloseShowServeMobileAppPopup(object sender, MouseEventArgs e)
        {
            showServeMobileAppPopup.IsOpen = false;
        }

        private void ShowAppletPopup(object sender, MouseEventArgs e)
        {
            showAppletPopup.IsOpen = false;
            showAppletPopup.IsOpen = true;
        }

        private void CloseShowAppletPopup(object sender, MouseEventArgs e)
        {
            showAppletPopup.IsOpen = false;
        }

        /// <summary>
        /// The main window owns the rights popup, so this only passes the request on.
        /// </summary>
        private void ShowRightsPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.ShowRightsPopup();
        }
    }
}
