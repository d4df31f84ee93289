/*
 * Side panel control that shows the app version and opens three popups, applet, phone and
 * settings. Each popup has a pair of mouse handlers, one setting IsOpen true and the other false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PeltaVio.UserComponent
{
    /// <summary>
    /// LeftPopup.xaml 的交互逻辑
    /// </summary>
    public partial class LeftPopup : UserControl
    {
        public LeftPopup()
        {
            InitializeComponent();
            // The version label is filled once, at construction, from the value held on
            // Common.APP.
            version.Text = Common.APP.CurrentVersion;
        }
        private void ShowAppletPopup(object sender, MouseEventArgs e)
        {
            // Closing before opening makes an applet popup that is already open close and show
            // again instead of staying as it was. The phone and settings popups are only set open.
            showAppletPopup.IsOpen = false;
            showAppletPopup.IsOpen = true;
        }
        private void CloseShowAppletPopup(object sender, MouseEventArgs e)
        {
            showAppletPopup.IsOpen = false;
        }

        private void ShowPhonePopup(object sender, MouseEventArgs e)
        {
            showPhonePopup.IsOpen = true;
        }

        private void CloseShowPhonePopup(object sender, MouseEventArgs e)
        {
            showPhonePopup.IsOpen = false;
        }

        private void ShowSetPopup(object sender, MouseEventArgs e)
        {
            showSetPopup.IsOpen = true;
        }

        private void CloseShowSetAppletPopup(object sender, MouseEventArgs e)
        {
            showSetPopup.IsOpen = false;
        }
    }
}
