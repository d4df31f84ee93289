/*
 * Code behind for a loading view that only loads its XAML.
 */
using System.Windows.Controls;

namespace PeltaVio.UserComponent
{
    public partial class LoadingSynth : UserControl
    {
        public LoadingSynth()
        {
            InitializeComponent();
        }
    }
}
