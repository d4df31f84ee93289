/*
 * Code behind for a loading view that only loads its XAML.
 */
using System.Windows.Controls;

namespace PeltaVio.UserComponent
{
    public partial class LoadingMP4 : UserControl
    {
        public LoadingMP4()
        {
            InitializeComponent();
        }
    }
}
