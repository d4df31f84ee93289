/*
 * Drives the membership purchase path against the in-memory server: plans load into a
 * VipViewModel, orders go out through RequestApi's WeChat and Alipay calls, and only the server's
 * MarkPaid turns an order into a bill, an invoiceable trade and VIP status. The "server"
 * collection keeps these tests from running in parallel with the other classes in it, and two
 * tests sign in first with their own phone number so their orders don't mix.
 */
using Newtonsoft.Json.Linq;
using PeltaVio.Api;
using PeltaVio.Common;
using PeltaVio.Models;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace PeltaVio.Tests
{
    [Collection("server")]
    public class BillingTests
    {
        /// <summary>A new VipViewModel, as VipView makes it, once its plan list has arrived.</summary>
        private static async Task<VipViewModel> LoadedPlans()
        {
            VipViewModel model = new VipViewModel();
            // The plan list arrives after construction, so this polls up to 100 times every 50 ms,
            // about five seconds, and returns the model even if it is still empty.
            for (int i = 0; i < 100 && model.VipInfoModels.Count == 0; i++)
            {
                await Task.Delay(50);
            }
            return model;
        }

        private static async Task<VipInfoModel> FirstPlan()
        {
            return (await LoadedPlans()).VipInfoModels.First();
        }

        /// <summary>The order VipView.ClickPay places for a plan.</summary>
        private static JObject OrderOf(VipInfoModel plan)
        {
            JObject param = new JObject();
            param.Add("fee", plan.promotionPrice);
            // The original price reads like 原价58.00: swapping 原价 for | gives |58.00, part 1 is
            // 58.00, and its integer part 58 is sent.
            param.Add("originPrice", plan.price.Replace("原价", "|").Split('|')[1].Split('.')[0]);
            param.Add("neednotifyadd", 1);
            param.Add("type", 2);
            param.Add("productName", plan.productId);
            return param;
        }

        private static string TradeNo(string payLink)
        {
            // Keeps everything after tradeno= in the server's pay link, which is the trade number:
            // a 14-digit time followed by a 4-digit order count.
            return payLink.Substring(payLink.IndexOf("tradeno=") + "tradeno=".Length);
        }

        [Fact]
        public async Task VipPlansListOnlyVipProductsWithTheFirstChecked()
        {
            VipViewModel model = await LoadedPlans();

            Assert.NotEmpty(model.VipInfoModels);
            // The server also offers a productType 1 time pack, so this passes only if the model
            // leaves it out.
            Assert.All(model.VipInfoModels, plan => Assert.Equal("2", plan.productType));
            Assert.True(model.VipInfoModels[0].isChecked);
            Assert.All(model.VipInfoModels.Skip(1), plan => Assert.False(plan.isChecked));
            Assert.Matches(@"^原价\d+(\.\d+)?$", model.VipInfoModels[0].price);
        }

        [Fact]
        public async Task PaymentCodesLeaveTheUserUnpaid()
        {
            await ServerFixture.SignIn("13800000003");
            VipInfoModel plan = await FirstPlan();

            JObject wx = await RequestApi.getWXPayBarcode(OrderOf(plan));
            JObject ali = OrderOf(plan);
            ali.Add("descinfo", "支付宝支付");
            ali.Add("subject", plan.title);
            ali = await RequestApi.aliPayQRcode(ali);

            Assert.Equal("0", wx["status"].ToString());
            Assert.NotEqual("", wx["code_url"].ToString());
            Assert.Equal("10000", ali["code"].ToString());
            Assert.NotEqual("", ali["qr_code"].ToString());
            // Issuing payment codes must not change VIP status, since the server marks an order
            // paid only through MarkPaid.
            Assert.Equal("0", (await RequestApi.getPaymentInfo(null))["vipStatus"].ToString());
        }

        [Fact]
        public async Task PaidOrderIsBilledAndInvoiced()
        {
            string userId = await ServerFixture.SignIn("13800000004");
            JObject order = await RequestApi.getWXPayBarcode(OrderOf(await FirstPlan()));
            string tradeNo = TradeNo(order["code_url"].ToString());
            ServerFixture.Server.MarkPaid(tradeNo);

            JObject bills = await RequestApi.getBills(null);
            // Single holds because this phone number signs in nowhere else in these tests, so the
            // user has exactly one paid order.
            JObject bill = (JObject)bills["history"].Single();
            Assert.Equal(tradeNo, bill["tradeno"].ToString());
            Assert.Equal(userId, bill["userid"].ToString());
            Assert.Equal("1", (await RequestApi.getPaymentInfo(null))["vipStatus"].ToString());

            JObject invoice = new JObject
            {
                { "title", "某某公司" }, { "code", "91110000000000000X" }, { "email", "a@example.com" },
                { "phone", "13800000004" }, { "type", "2" }, { "appname", "winp" }, { "bills", tradeNo }, { "fee", bill["fee"] }
            };
            Assert.Equal("success", (await RequestApi.SendInvoice(invoice))["info"].ToString());

            // No order carries this trade number, so the server answers with only descinfo and the
            // info key is absent.
            invoice["bills"] = "20000101000000" + "9999";
            Assert.False((await RequestApi.SendInvoice(invoice)).ContainsKey("info"));
        }
    }
}
