/*
 * Shows the membership price options, lets the user pick an item and a payment method, and
 * requests a payment QR code for the choice. The constructor starts two async loads that are not
 * awaited. OrderFinish copies membership fields from the server into stored settings and refreshes
 * the main window's login state. InitCouponInfo reads the first coupon and, if it has not expired,
 * keeps its whole-number price and starts a per-second countdown. On Loaded the current item is
 * taken from the price list, and each change of item or payment method rebuilds the pay button
 * text. ClickPay builds the order fields, deducting the coupon for items above 100, and passes the
 * returned code URL to ToPay for display.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using PeltaVio.Api;
using PeltaVio.Common;
using PeltaVio.Models;
using PeltaVio.Utils;

namespace PeltaVio.UserComponent
{
    public partial class VipView : UserControl
    {
        /// <summary>
        /// Created only when a non-expired coupon was loaded; it updates the countdown labels.
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// Current item: set on load from the price list at selectVipIndex and by
        /// RadioButton_Checked, then read by createRQCodeBtn and ClickPay.
        /// </summary>
        public VipInfoModel info { get; set; }

        public int selectVipIndex { get; set; }

        public int selectSvipIndex { get; set; }

        public int selectCharacterPackIndex { get; set; } = 0;

        /// <summary>
        /// "1" once a non-expired coupon has been loaded, otherwise "0".
        /// </summary>
        private string ExistCoupon = "0";
        /// <summary>
        /// Whole-number coupon amount as text; it stays "0" without a coupon, so the deduction for
        /// items above 100 is then zero.
        /// </summary>
        private string CouponPrice = "0";
        /// <summary>
        /// "0" for the wxCharge tile, "1" for the zhiCharge tile; ClickPay picks the payment API by
        /// this value.
        /// </summary>
        private string paymentWay = "0";
        private Collection<VipInfoModel> VipInfoModels = new Collection<VipInfoModel>();

        /// <summary>
        /// Found once at construction among the open windows; it is null if no MainWindow exists at
        /// that moment.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public VipView()
        {
            InitializeComponent();
            this.DataContext = new VipViewModel();
            this.Loaded += Vip_Loaded;
            selectVipIndex = 0;
            // Both methods are async void and not awaited, so the constructor returns before
            // either result arrives.
            OrderFinish();
            InitCouponInfo();
        }

        private void Vip_Loaded(object sender, RoutedEventArgs e)
        {
            // The items source must be a Collection<VipInfoModel> with an entry at selectVipIndex
            // (0 at first), or the cast or index lookup throws.
            Collection<VipInfoModel> models = (Collection<VipInfoModel>)vipPrice.ItemsSource;
            VipInfoModels = models;
            info = models[selectVipIndex];
            LoadUserInfo();
        }

        public void LoadUserInfo()
        {
            string userId = UserInfo.GetSettingString("userid");
            // The pay button text is built only when a user id is stored.
            if (!string.IsNullOrEmpty(userId))
            {
                createRQCodeBtn();
            }
        }

        private async void InitCouponInfo()
        {
            JObject result = await RequestApi.getCouponInfo(null);
            try
            {
                // A status other than "0" changes nothing, and the coupon panel keeps its initial
                // state.
                if ("0" == result["status"].ToString())
                {
                    // Only the first coupon is used. A missing key or an unparsable end time
                    // throws and ends in the catch below, which hides the coupon like an expired
                    // one.
                    JToken firstCoupon = result["coupo"][0];
                    DateTime endTime = Convert.ToDateTime(firstCoupon["endtime"].ToString());
                    DateTime nowTime = DateTime.Now;
                    if (endTime > nowTime)
                    {
                        ExistCoupon = "1";
                        // Keeps the text before the decimal point, so "30.00" becomes "30".
                        CouponPrice = firstCoupon["price"].ToString().Split('.')[0];
                        couponTitle.Text = firstCoupon["desc"].ToString();
                        couponPrice.Text = firstCoupon["price"].ToString().Split('.')[0];

                        // Countdown to the end of the current day
                        _timer = new DispatcherTimer();
                        _timer.Interval = TimeSpan.FromSeconds(1);
                        _timer.Tick += (s, args) =>
                        {
                            DateTime now = DateTime.Now;
                            DateTime midnight = now.Date.AddDays(1);
                            // For example, at 22:15:30 next midnight minus now is 1:44:30, shown
                            // as 01, 44 and 30.
                            TimeSpan remaining = midnight - now;
                            hour.Text = remaining.Hours.ToString("00");
                            minute.Text = remaining.Minutes.ToString("00");
                            second.Text = remaining.Seconds.ToString("00");
                        };
                        _timer.Start();
                    }
                    else
                    {
                        ExistCoupon = "0";
                        coupon.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception)
            {
                ExistCoupon = "0";
                coupon.Visibility = Visibility.Collapsed;
            }
        }

        private void ClickWxCharge(object sender, MouseButtonEventArgs e)
        {
            // Highlights the chosen tile in orange, greys the other and shows only the chosen
            // canvas.
            wxCharge.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 137, 43));
            zhiCharge.BorderBrush = new SolidColorBrush(Color.FromRgb(226, 226, 226));
            zhiCanvas.Visibility = Visibility.Collapsed;
            wxCanvas.Visibility = Visibility.Visible;
            paymentWay = "0";
            // Rebuilding the button text reads info, so this relies on Vip_Loaded or
            // RadioButton_Checked having set it.
            createRQCodeBtn();
        }

        private void ClickZhiCharge(object sender, MouseButtonEventArgs e)
        {
            zhiCharge.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 137, 43));
            wxCharge.BorderBrush = new SolidColorBrush(Color.FromRgb(226, 226, 226));
            wxCanvas.Visibility = Visibility.Collapsed;
            zhiCanvas.Visibility = Visibility.Visible;
            paymentWay = "1";
            createRQCodeBtn();
        }

        private async void ClickPay(object sender, RoutedEventArgs e)
        {
            string userId = UserInfo.GetSettingString("userid");
            // Without a stored user id the login popup opens in place of a payment.
            if (string.IsNullOrEmpty(userId))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (info == null)
            {
                MessageBox.Show("请重新选择商品");
                return;
            }

            // The loading popup opens before the request, with the payment method as its first
            // argument.
            if (paymentWay == "0")
            {
                _mainWindow.ShowPayRQCodeLoadingPopup("0", "0");
            }
            else
            {
                _mainWindow.ShowPayRQCodeLoadingPopup("1", "0");
            }

            JObject param = new JObject();
            // Items whose integer price is above 100 get the coupon deducted, so "199.00" with
            // coupon "30" sends fee "169". Otherwise the promotion price text is sent unchanged,
            // decimals included.
            int promotionPrice = Convert.ToInt32(info.promotionPrice.Split('.')[0]);
            if (promotionPrice > 100)
            {
                int discounted = promotionPrice - Convert.ToInt32(CouponPrice.Split('.')[0]);
                param.Add("fee", discounted.ToString());
            }
            else
            {
                param.Add("fee", info.promotionPrice);
            }

            string originPrice;
            // If the price text contains this marker, the number after it is used. The marker is
            // replaced by '|' and the text after it is cut at '.', so marker plus "298.00" gives
            // "298".
            if (info.price.Contains("原价"))
            {
                originPrice = info.price.Replace("原价", "|").Split('|')[1].Split('.')[0];
            }
            else
            {
                originPrice = info.price.Split('.')[0];
            }
            param.Add("originPrice", originPrice);
            param.Add("neednotifyadd", 1);
            param.Add("type", 2);
            param.Add("productName", info.productId);

            if (UserInfo.GetSettingString("userid").Length == 0)
            {
                return;
            }

            if (paymentWay == "1")
            {
                param.Add("descinfo", "支付宝支付");
                param.Add("subject", info.title);
                // This API reports success as code "10000" and returns the URL in "qr_code". The
                // other API uses status "0" and "code_url".
                JObject resultDatas = await RequestApi.aliPayQRcode(param);
                string status = resultDatas["code"].ToString();
                if (status.Equals("10000"))
                {
                    ToPay(resultDatas["qr_code"].ToString());
                }
                else
                {
                    MessageBox.Show("获取支付二维码失败", "");
                }
            }
            else
            {
                JObject resultDatas = await RequestApi.getWXPayBarcode(param);
                if (resultDatas["status"].ToString().Equals("0"))
                {
                    ToPay(resultDatas["code_url"].ToString());
                }
                else
                {
                    MessageBox.Show("获取支付二维码失败", "");
                }
            }
        }

        private void createRQCodeBtn()
        {
            // Uses the same 100 threshold and deduction as ClickPay, so the amount shown on the
            // button matches the fee that is sent.
            int promotionPrice = Convert.ToInt32(info.promotionPrice.Split('.')[0]);
            if (promotionPrice <= 100)
            {
                textDesc.Content = "立即开通￥" + info.promotionPrice + "/" + info.title;
            }
            else
            {
                int discounted = int.Parse(info.promotionPrice.Split('.')[0]) - int.Parse(CouponPrice.Split('.')[0]);
                textDesc.Content = "立即开通￥" + discounted.ToString() + "/" + info.title;
            }

            // Above 100 the coupon appears as applied. Otherwise it appears unapplied.
            if (promotionPrice > 100)
            {
                unSelectedCoupon.Visibility = Visibility.Collapsed;
                selectedVipCoupon.Visibility = Visibility.Visible;
            }
            else
            {
                unSelectedCoupon.Visibility = Visibility.Visible;
                selectedVipCoupon.Visibility = Visibility.Collapsed;
            }
        }

        private void ToPay(string code_url)
        {
            if (UserInfo.GetSettingString("userid").Length > 0)
            {
                try
                {
                    // The URL is converted by CreateEr.Create and shown in a popup. Any exception
                    // is swallowed, and then no popup appears.
                    _mainWindow.ShowPayRQCodePopup(CreateEr.Create(code_url));
                }
                catch (Exception)
                {
                }
            }
        }

        public async void OrderFinish()
        {
            // Any status other than "0" skips the settings update, but the main window's login
            // state is still refreshed.
            JObject resultDatas = await RequestApi.getPaymentInfo(null);
            string status = resultDatas["status"].ToString();
            if (status.Equals("0"))
            {
                UserInfo.UpdateSettingString("userid", resultDatas["userid"].ToString());
                UserInfo.UpdateSettingString("vipendtime", resultDatas["vipendtime"].ToString());
                UserInfo.UpdateSettingString("vipStatus", resultDatas["vipStatus"].ToString());
                UserInfo.UpdateSettingString("svipendtime", resultDatas["svipendtime"].ToString());
                UserInfo.UpdateSettingString("isinsvip", resultDatas["isinsvip"].ToString());
            }
            MainWindow mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
            mainWindow.ChangeLoginStatus();
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Each radio button's DataContext is its VipInfoModel, whose index is kept so the
            // selection can be found again.
            VipInfoModel selected = (sender as FrameworkElement).DataContext as VipInfoModel;
            info = selected;
            selectVipIndex = info.index;
            createRQCodeBtn();
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Wheel up scrolls two lines left and wheel down two lines right. Marking the event
            // handled stops the usual vertical scroll.
            if (e.Delta > 0)
            {
                scrollViewer.LineLeft();
                scrollViewer.LineLeft();
            }
            else
            {
                scrollViewer.LineRight();
                scrollViewer.LineRight();
            }
            e.Handled = true;
        }

        private void ScrollToLeft(object sender, RoutedEventArgs e)
        {
            priceScroll.ScrollToLeftEnd();
        }

        private void ScrollToRight(object sender, RoutedEventArgs e)
        {
            priceScroll.ScrollToRightEnd();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseVip();
            // Reloads membership data after closing, so a completed payment shows in the stored
            // settings and the login state.
            OrderFinish();
        }
    }
}
