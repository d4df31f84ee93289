/*
 * Code behind for a loading view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace PeltaVio.UserComponent
{
    public partial class LoadingLogin : UserControl
    {
        public LoadingLogin()
        {
            InitializeComponent();
        }
    }
}
