/*
 * Text preview dialog. Copy puts the preview text on the clipboard and then closes the dialog
 * through DialogUtil. Close shuts it without copying.
 */
using PeltaVio.Utils;
using System.Windows;
using System.Windows.Controls;

namespace PeltaVio.UserComponent
{
    /// <summary>
    /// PreViewText.xaml 的交互逻辑
    /// </summary>
    public partial class PreViewText : UserControl
    {
        public PreViewText()
        {
            InitializeComponent();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            DialogUtil.ClosePreViewTextDialog();
        }

        private void Copy(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(text.Text);
            DialogUtil.ClosePreViewTextDialog();
        }
    }
}
