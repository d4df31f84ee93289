/*
 * Holds the XAML layout of a loading view; the constructor only calls InitializeComponent, and the
 * class keeps no state or handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using PeltaVio.Models;
using System.Windows.Shell;
using static System.Net.Mime.MediaTypeNames;
using static System.Net.WebRequestMethods;
using PeltaVio.FFmpeg;
using Path = System.IO.Path;
using PeltaVio.Utils;
using System.Windows.Automation;
using Aliyun.OSS;


namespace PeltaVio.UserComponent.ToolsComponent
{
    /// <summary>
    /// Loading.xaml 的交互逻辑
    /// </summary>
    public partial class Loading : System.Windows.Controls.UserControl
    {
        public Loading()
        {
            InitializeComponent();
        }
    }
}
