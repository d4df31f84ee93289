#pragma warning disable 1591

namespace PeltaVio.UserComponent {
    
    
    /// <summary>
    /// VipView
    /// </summary>
    public partial class VipView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        
        #line 187 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.ScrollViewer priceScroll;
        
        #line default
        #line hidden
        
        
        #line 200 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.ItemsControl vipPrice;
        
        #line default
        #line hidden
        
        
        #line 250 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.StackPanel coupon;
        
        #line default
        #line hidden
        
        
        #line 257 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.TextBlock couponPrice;
        
        #line default
        #line hidden
        
        
        #line 261 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.TextBlock couponTitle;
        
        #line default
        #line hidden
        
        
        #line 266 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.TextBlock hour;
        
        #line default
        #line hidden
        
        
        #line 269 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.TextBlock minute;
        
        #line default
        #line hidden
        
        
        #line 272 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.TextBlock second;
        
        #line default
        #line hidden
        
        
        #line 300 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.Image unSelectedCoupon;
        
        #line default
        #line hidden
        
        
        #line 304 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.Image selectedVipCoupon;
        
        #line default
        #line hidden
        
        
        #line 321 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.StackPanel vipStackPanel;
        
        #line default
        #line hidden
        
        
        #line 351 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.Border wxCharge;
        
        #line default
        #line hidden
        
        
        #line 364 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.Canvas wxCanvas;
        
        #line default
        #line hidden
        
        
        #line 370 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.Image wxImage;
        
        #line default
        #line hidden
        
        
        #line 376 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.Border zhiCharge;
        
        #line default
        #line hidden
        
        
        #line 389 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.Canvas zhiCanvas;
        
        #line default
        #line hidden
        
        
        #line 395 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.Image zhiImage;
        
        #line default
        #line hidden
        
        
        #line 404 "..\..\..\UserComponent\VipView.xaml"
        internal System.Windows.Controls.Button textDesc;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PeltaVio;component/usercomponent/vipview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\UserComponent\VipView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 178 "..\..\..\UserComponent\VipView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.Close);
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 185 "..\..\..\UserComponent\VipView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ScrollToLeft);
            
            #line default
            #line hidden
            return;
            case 3:
            this.priceScroll = ((System.Windows.Controls.ScrollViewer)(target));
            
            #line 187 "..\..\..\UserComponent\VipView.xaml"
            this.priceScroll.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.OnPreviewMouseWheel);
            
            #line default
            #line hidden
            return;
            case 4:
            this.vipPrice = ((System.Windows.Controls.ItemsControl)(target));
            return;
            case 6:
            
            #line 226 "..\..\..\UserComponent\VipView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ScrollToRight);
            
            #line default
            #line hidden
            return;
            case 7:
            this.coupon = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 8:
            this.couponPrice = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 9:
            this.couponTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 10:
            this.hour = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 11:
            this.minute = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 12:
            this.second = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 13:
            this.unSelectedCoupon = ((System.Windows.Controls.Image)(target));
            return;
            case 14:
            this.selectedVipCoupon = ((System.Windows.Controls.Image)(target));
            return;
            case 15:
            this.vipStackPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 16:
            this.wxCharge = ((System.Windows.Controls.Border)(target));
            
            #line 353 "..\..\..\UserComponent\VipView.xaml"
            this.wxCharge.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.ClickWxCharge);
            
            #line default
            #line hidden
            return;
            case 17:
            this.wxCanvas = ((System.Windows.Controls.Canvas)(target));
            return;
            case 18:
            this.wxImage = ((System.Windows.Controls.Image)(target));
            return;
            case 19:
            this.zhiCharge = ((System.Windows.Controls.Border)(target));
            
            #line 378 "..\..\..\UserComponent\VipView.xaml"
            this.zhiCharge.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.ClickZhiCharge);
            
            #line default
            #line hidden
            return;
            case 20:
            this.zhiCanvas = ((System.Windows.Controls.Canvas)(target));
            return;
            case 21:
            this.zhiImage = ((System.Windows.Controls.Image)(target));
            return;
            case 22:
            this.textDesc = ((System.Windows.Controls.Button)(target));
            
            #line 404 "..\..\..\UserComponent\VipView.xaml"
            this.textDesc.Click += new System.Windows.RoutedEventHandler(this.ClickPay);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 5:
            
            #line 293 "..\..\..\UserComponent\VipView.xaml"
            ((System.Windows.Controls.RadioButton)(target)).Checked += new System.Windows.RoutedEventHandler(this.RadioButton_Checked);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}

#pragma warning restore 1591
