/*
 * Runs an account panel with four sections: profile, bill list, record choice and about, plus an
 * invoice form, each shown by hiding all the others. Profile text comes from settings stored
 * through UserInfo. FlushUserInfo refreshes those settings from the payment-info API, then redraws
 * the profile and the main window's login status. The bill tab loads bills from the API into a
 * list. Picking a row stores that bill in a static field and opens the invoice form. The company
 * and person buttons validate the form, then send the chosen bill's trade number and fee through
 * Invoice.
 */
using Newtonsoft.Json.Linq;
using PeltaVio.Api;
using PeltaVio.Models;
using PeltaVio.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PeltaVio.UserComponent
{
    /// <summary>
    /// UserInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoView : UserControl
    {
        /// <summary>
        /// Tracks the most recently loaded bills; each load replaces it with a new list.
        /// </summary>
        private List<RecordsOfConsumptionModle> recordsOfConsumptionList = new List<RecordsOfConsumptionModle>();
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// Static, so one selected bill is shared by every instance of this view and stays set
        /// after the view is recreated; PreInvoice writes it and both invoice buttons read it.
        /// </summary>
        private static RecordsOfConsumptionModle recordsOfConsumptionModle;  //发票选择的消费记录
        public UserInfoView()
        {
            InitializeComponent();
            // Opens on the profile section, and because the handler refreshes when the id text is
            // empty, this can start a FlushUserInfo call.
            RadioButton1_Checked(null, null);
            this.Loaded += UserInfoView_Loaded;
        }

        private void UserInfoView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Uses the "userImage" setting; initUserInfo later replaces it with "localUserImage"
            // whenever that setting is non-empty.
            userImage.ImageSource = new BitmapImage(new Uri(UserInfo.GetSettingString("userImage")));
        }

        public void initUserInfo()
        {
            if (UserInfo.GetSettingString("localUserImage") != null && UserInfo.GetSettingString("localUserImage") != "")
            {
                userImage.ImageSource = new BitmapImage(new Uri(UserInfo.GetSettingString("localUserImage")));
            }

            // The display name falls back in order: user name, then telephone, then "用户" plus the
            // id, so a user with id "42" and neither of the others is shown as "用户42".
            if (UserInfo.GetSettingString("userName").Length > 0)
            {
                userName.Text = UserInfo.GetSettingString("userName");
            }
            else if (UserInfo.GetSettingString("telephone").Length > 0)
            {
                userName.Text = UserInfo.GetSettingString("telephone");
            }
            else
            {
                userName.Text = "用户" + UserInfo.GetSettingString("userid");
            }

            if (UserInfo.GetSettingString("userid").Length > 0)
            {
                userId.Text = UserInfo.GetSettingString("userid");
            }

            // Super-VIP status is checked first and takes precedence over the ordinary VIP fields.
            if (UserInfo.GetSettingString("isinsvip") == "1")
            {
                vipInfo.Text = "超级会员：" + UserInfo.GetSettingString("svipendtime");
            }
            else
            {
                if (UserInfo.GetSettingString("vipStatus") == "1")
                {
                    // The first four characters of vipendtime are read as a year; an end year more
                    // than 30 years past the current year is shown as lifetime, while exactly 30
                    // years ahead still shows the date.
                    if ((int.Parse(UserInfo.GetSettingString("vipendtime").Substring(0, 4)) - DateTime.Now.Year) > 30)
                    {
                        vipInfo.Text = "普通会员：终身会员";
                    }
                    else
                    {
                        vipInfo.Text = "普通会员：" + UserInfo.GetSettingString("vipendtime");
                    }
                }
                else
                {
                    vipInfo.Text = "您还不是VIP会员，充值会员享特权";
                }
            } 
            currentVersion.Text = Common.APP.CurrentVersion;           
        }

        /// <summary>
        /// Sends a null parameter to the bills API and turns each "history" entry into a model from
        /// six fields, converted to strings in the order the constructor takes them.
        /// </summary>
        public async void initRecordsOfConsumption()
        {
            JObject result = await RequestApi.getBills(null);
            List<RecordsOfConsumptionModle> records = new List<RecordsOfConsumptionModle>();
            foreach (JObject bill in result["history"])
            {
                RecordsOfConsumptionModle tempModel = new RecordsOfConsumptionModle(bill["description"].ToString(),
                                bill["time"].ToString(),
                                bill["userid"].ToString(),
                                bill["fee"].ToString(),
                                bill["tradeno"].ToString(),
                                bill["type"].ToString());
                records.Add(tempModel);
            }
            recordsOfConsumption.ItemsSource = records;

            // Clearing runs after the new list is bound, so the list being emptied is the old one
            // and no longer the ItemsSource.
            recordsOfConsumptionList.Clear();
            recordsOfConsumptionList = records;
        }

        /// <summary>
        /// Each section handler also checks its own radio button itself, so code can call it with
        /// null arguments, as the constructor and Invoice do.
        /// </summary>
        public void RadioButton1_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu1.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Visible;
            visibilityRecordsOfConsumption.Visibility = Visibility.Hidden;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Hidden;
            visibilityInvoice.Visibility = Visibility.Hidden;
            visibilityAboutUs.Visibility = Visibility.Hidden;
            // The profile is refreshed from the server only while no user id has been shown yet.
            if (userId.Text == "")
            {
                FlushUserInfo();
            }
        }

        public void RadioButton2_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu2.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Hidden;
            visibilityRecordsOfConsumption.Visibility = Visibility.Visible;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Hidden;
            visibilityInvoice.Visibility = Visibility.Hidden;
            visibilityAboutUs.Visibility = Visibility.Hidden;
            // Bills are reloaded from the API on every visit to this section.
            initRecordsOfConsumption();

        }

        private void RadioButton3_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu3.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Hidden;
            visibilityRecordsOfConsumption.Visibility = Visibility.Hidden;
            // Shows the record-choice section, which Invoice also returns to after sending.
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Visible;
            visibilityInvoice.Visibility = Visibility.Hidden;
            visibilityAboutUs.Visibility = Visibility.Hidden;
        }

        public void RadioButton4_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu4.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Hidden;
            visibilityRecordsOfConsumption.Visibility = Visibility.Hidden;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Hidden;
            visibilityInvoice.Visibility = Visibility.Hidden;
            visibilityAboutUs.Visibility = Visibility.Visible;
            currentVersion.Text = Common.APP.CurrentVersion;//版本号
        }

        private void CloseShowUserInfoPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseUserInfo();
        }
        private void LoginOut(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseUserInfo();
            // The popup is closed before the main window runs its logout.
            _mainWindow.LoginOut(null, null);
        }

        private void SelectedCompanyInvoice(object sender, RoutedEventArgs e)
        {
            companyInvoice.Visibility = Visibility.Visible;
            companyInvoiceButton.Visibility = Visibility.Visible;
            personInvoice.Visibility = Visibility.Hidden;
            personInvoiceButton.Visibility = Visibility.Hidden;

            // These repeat the button settings made just above; the result is the company form and
            // button shown and the person ones hidden.
            companyInvoiceButton.Visibility = Visibility.Visible;
            personInvoiceButton.Visibility = Visibility.Hidden;
        }

        private void SelectedPersonInvoice(object sender, RoutedEventArgs e)
        {
            companyInvoice.Visibility = Visibility.Hidden;
            companyInvoiceButton.Visibility = Visibility.Hidden;
            personInvoice.Visibility = Visibility.Visible;
            personInvoiceButton.Visibility = Visibility.Visible;

            companyInvoiceButton.Visibility = Visibility.Hidden;
            personInvoiceButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Every field must be non-empty after trimming, and the phone must have at least 10
        /// characters after trimming; "  12345  " trims to 5 and is rejected. The untrimmed text is
        /// what gets sent.
        /// </summary>
        private async void CompanyInvoiceButton(object sender, RoutedEventArgs e)
        {
            //为发票信息需要字段
            if (companyName.Text.Trim().Length <= 0 || companyNumber.Text.Trim().Length <= 0 || companyEmail.Text.Trim().Length <= 0 || componyPhoneNumber.Text.Trim().Length <= 0)
            {
                System.Windows.MessageBox.Show("请将信息填写完整！", "");
                return;
            }
            if (componyPhoneNumber.Text.Trim().Length < 10)
            {
                System.Windows.MessageBox.Show("请输入正确的手机号！", "");
                return;
            }

            _mainWindow.ShowLoading();
            JObject companyInvoice = new JObject();
            companyInvoice.Add("title", companyName.Text);
            companyInvoice.Add("code", companyNumber.Text);
            companyInvoice.Add("email", companyEmail.Text);
            companyInvoice.Add("phone", componyPhoneNumber.Text);
            companyInvoice.Add("type", "2");
            companyInvoice.Add("appname", "winp");

            // A bill must have been picked through PreInvoice first; its trade number and fee are
            // added to the request.
            if(recordsOfConsumptionModle == null)
            {
                System.Windows.MessageBox.Show("开票时发生一点小意外，请联系客服!");
                return;
            }
            companyInvoice.Add("bills", recordsOfConsumptionModle.tradeno);
            companyInvoice.Add("fee", recordsOfConsumptionModle.fee);
            // Invoice is not awaited; it shows the result and closes the loading overlay that was
            // opened above.
            Invoice(companyInvoice);
        }

        private async void PersonInvoiceButton(object sender, RoutedEventArgs e)
        {
            //为发票信息需要字段
            if (personName.Text.Trim().Length <= 0 || personNumber.Text.Trim().Length <= 0 || personEmail.Text.Trim().Length <= 0 || personPhoneNumber.Text.Trim().Length <= 0)
            {
                System.Windows.MessageBox.Show("请将信息填写完整！", "");
                return;
            }
            // Same length rule as the company form: trimmed phone text of fewer than 10 characters
            // is rejected.
            if (personPhoneNumber.Text.Trim().Length < 10)
            {
                System.Windows.MessageBox.Show("请输入正确的手机号！", "");
                return;
            }

            _mainWindow.ShowLoading();
            JObject personInvoice = new JObject();
            personInvoice.Add("title", personName.Text);
            personInvoice.Add("code", personNumber.Text);
            personInvoice.Add("email", personEmail.Text);
            personInvoice.Add("phone", personPhoneNumber.Text);
            personInvoice.Add("type", "2");
            personInvoice.Add("appname", "winp");

            if (recordsOfConsumptionModle == null)
            {
                System.Windows.MessageBox.Show("开票时发生一点小意外，请联系客服!");
                return;
            }
            personInvoice.Add("bills", recordsOfConsumptionModle.tradeno);
            personInvoice.Add("fee", recordsOfConsumptionModle.fee);
            Invoice(personInvoice);
        }

        /// <summary>
        /// A success message appears only when "info" equals "success"; an "info" with any other
        /// value shows nothing, and a missing "info" shows the failure message. Either way the view
        /// then goes back to record choice and the loading overlay closes.
        /// </summary>
        private async void Invoice(JObject param)
        {
            //为发票信息需要字段
            JObject result = await RequestApi.SendInvoice(param);
            if (result.ContainsKey("info"))
            {
                if (result["info"].ToString() == "success")
                {
                    System.Windows.MessageBox.Show("发票创建成功，工作人员会在七个工作日内为您处理，请注意邮箱查收！", "");
                }
            }
            else
            {
                System.Windows.MessageBox.Show("发票创建失败，请联系客服！", "");
            }
            RadioButton3_Checked(null, null);
            _mainWindow.CloseLoading();
        }


        private void copyUserId(object sender, RoutedEventArgs e)
        {
            System.Windows.Clipboard.SetDataObject(userId.Text);
        }

        /// <summary>
        /// Refreshes once, then counts down on the button from "4s" to "0s" at one-second steps
        /// before restoring its label; the button is not disabled during the countdown.
        /// </summary>
        private async void FlushVipInfo(object sender, RoutedEventArgs e)
        {
            int Verification_Code = 5;
            FlushUserInfo();
            for (int i = Verification_Code - 1; i >= 0; i--)
            {
                flushVip.Content = i.ToString() + "s";
                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            flushVip.Content = "刷新会员";
        }

        public async void FlushUserInfo()
        {
            JObject resultDatas = await RequestApi.getPaymentInfo(null);
            string Status = resultDatas["status"].ToString();
            // Status "0" copies five VIP and id fields into the stored settings; on any other
            // status they are left as they were, but the profile is still redrawn from them.
            if (Status.Equals("0"))
            {
                UserInfo.UpdateSettingString("userid", resultDatas["userid"].ToString());
                UserInfo.UpdateSettingString("vipendtime", resultDatas["vipendtime"].ToString());
                UserInfo.UpdateSettingString("vipStatus", resultDatas["vipStatus"].ToString());
                UserInfo.UpdateSettingString("svipendtime", resultDatas["svipendtime"].ToString());
                UserInfo.UpdateSettingString("isinsvip", resultDatas["isinsvip"].ToString());
            }
            initUserInfo();
            _mainWindow.ChangeLoginStatus();

        }



        /// <summary>
        /// Marks the third menu item checked but shows the invoice form, not the record-choice
        /// section.
        /// </summary>
        private void PreInvoice(object sender, RoutedEventArgs e)
        {
            userInfoMenu3.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Hidden;
            visibilityRecordsOfConsumption.Visibility = Visibility.Hidden;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Hidden;
            visibilityInvoice.Visibility = Visibility.Visible;
            visibilityAboutUs.Visibility = Visibility.Hidden;

            // The clicked element's DataContext is the bill bound to that row, and it becomes the
            // shared selected bill.
            RecordsOfConsumptionModle model = (sender as FrameworkElement).DataContext as RecordsOfConsumptionModle;//选中的值
            recordsOfConsumptionModle = model;
        }

        private void OneOfTheConsumptionRecordsForInvoice(object sender, RoutedEventArgs e)
        {
            // Going back to choose another bill switches to the bill section, which reloads the
            // list.
            RadioButton2_Checked(null, null);
        }
    }
}
