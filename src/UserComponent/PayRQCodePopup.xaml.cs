/*
 * Payment QR-code popup with two exits. Finishing closes this popup and the VIP view and then
 * reports the finished order to the main window. Cancelling closes only this popup and leaves the
 * VIP view open.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PeltaVio.UserComponent
{
    /// <summary>
    /// PayRQCodePopup.xaml 的交互逻辑
    /// </summary>
    public partial class PayRQCodePopup : UserControl
    {
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public PayRQCodePopup()
        {
            InitializeComponent();
        }

        private void ClickFinish(object sender, RoutedEventArgs e)
        {
            _mainWindow.ClosePayRQCodePopup();
            _mainWindow.CloseVip();
            _mainWindow.vip_OrderFinish();
        }

        private void CancelPay(object sender, RoutedEventArgs e)
        {
            _mainWindow.ClosePayRQCodePopup();
        }
    }
}
