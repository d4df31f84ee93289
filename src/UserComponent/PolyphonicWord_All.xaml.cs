/*
 * Code behind that only loads this view's XAML and holds no logic of its own.
 */
using System.Windows.Controls;

namespace PeltaVio.UserComponent
{
    /// <summary>
    /// PolyphonicWord_All.xaml 的交互逻辑
    /// </summary>
    public partial class PolyphonicWord_All : UserControl
    {
        public PolyphonicWord_All()
        {
            InitializeComponent();
        }
    }
}
