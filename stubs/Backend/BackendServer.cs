// Stand-in for PeltaVio's own server, which can't be reached from here: sign-in by SMS code or
// third-party account, payment info, the plan list, coupons, payment orders, bills, invoices,
// video link parsing, the update switch and the advertisement event. It speaks the program's
// protocol (Base64 of DES-ECB-PKCS7 over JSON, key "my" + command code + "wi") and keeps its
// data in memory. It is a billing stand-in: nothing on its HTTP side pays an order, so every
// user stays unpaid; only a caller holding this object (a test) can mark an order paid.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PeltaVio.Backend
{
    public class BackendServer : IDisposable
    {
        private class User
        {
            public string UserId;
            public string Telephone;
            public DateTime VipEnd = DateTime.MinValue;
        }

        private class Order
        {
            public string TradeNo;
            public string UserId;
            public JObject Product;
            public string Fee;
            public string Type;
            public DateTime PaidAt;
            public bool Paid;
        }

        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        private static readonly JArray Products = JArray.Parse(@"[
            {productId:'vip_month', title:'月度会员', price:'58.00', promotionPrice:'29.90', quantity:'1', productType:'2'},
            {productId:'vip_year', title:'年度会员', price:'298.00', promotionPrice:'128.00', quantity:'12', productType:'2'},
            {productId:'vip_forever', title:'终身会员', price:'598.00', promotionPrice:'298.00', quantity:'1200', productType:'2'},
            {productId:'pack_hours', title:'转写时长包', price:'30.00', promotionPrice:'19.90', quantity:'10', productType:'1'}]");

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        private readonly Dictionary<string, string> authCodes = new Dictionary<string, string>();
        private readonly Random random = new Random();
        private readonly object sync = new object();
        private readonly string prefix;
        private int lastUserId = 10000;
        private int lastOrder;

        public BackendServer(string prefix)
        {
            this.prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            listener.Prefixes.Add(this.prefix);
        }

        public static void Main(string[] args)
        {
            using (BackendServer server = new BackendServer(args.Length > 0 ? args[0] : "http://127.0.0.1:5005/"))
            {
                server.Start();
                Console.WriteLine("PeltaVio server stand-in listening on " + server.prefix + " (Ctrl+C to stop)");
                Task.Delay(-1).Wait();
            }
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
        }

        public void Dispose()
        {
            Stop();
            listener.Close();
        }

        /// <summary>The SMS code last sent to a phone, as the user would read it on the phone.</summary>
        public string SentCode(string telephone)
        {
            lock (sync)
            {
                return authCodes.TryGetValue(telephone, out string authCode) ? authCode : null;
            }
        }

        /// <summary>Pays an order, as the payment provider's notice would: the user is a VIP for the plan's months.</summary>
        public void MarkPaid(string tradeNo)
        {
            lock (sync)
            {
                Order order = orders[tradeNo];
                if (order.Paid)
                {
                    return;
                }
                User user = users.Values.First(u => u.UserId == order.UserId);
                DateTime start = user.VipEnd > DateTime.Now ? user.VipEnd : DateTime.Now;
                user.VipEnd = start.AddMonths(int.Parse(order.Product["quantity"].ToString()));
                order.Paid = true;
                order.PaidAt = DateTime.Now;
            }
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            Match command = Regex.Match(context.Request.Url.ToString(), @"c=(\d+)");
            string answer;
            if (!command.Success)
            {
                // The advertisement event is plain JSON both ways.
                JObject.Parse(body);
                answer = new JObject { { "message", "success" } }.ToString(Formatting.None);
            }
            else
            {
                string key = "my" + command.Groups[1].Value + "wi";
                JObject request = JObject.Parse(Des(body, key, false));
                JObject reply;
                lock (sync)
                {
                    reply = Answer(command.Groups[1].Value, (JObject)request["base"], request["param"] as JObject ?? new JObject());
                }
                answer = Des(reply.ToString(Formatting.None), key, true);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static string Des(string text, string key, bool encrypt)
        {
            using (DES des = DES.Create())
            {
                des.Key = Encoding.UTF8.GetBytes(key);
                if (encrypt)
                {
                    return Convert.ToBase64String(des.EncryptEcb(Encoding.UTF8.GetBytes(text), PaddingMode.PKCS7));
                }
                return Encoding.UTF8.GetString(des.DecryptEcb(Convert.FromBase64String(text), PaddingMode.PKCS7));
            }
        }

        private JObject Answer(string code, JObject baseInfo, JObject param)
        {
            User user = users.Values.FirstOrDefault(u => u.UserId == baseInfo["userid"]?.ToString());
            switch (code)
            {
                case "1057": // SendAuthCode
                    string authCode = random.Next(0, 10000).ToString("D4");
                    authCodes[param["telephone"]?.ToString() ?? ""] = authCode;
                    Console.WriteLine("SMS to " + param["telephone"] + ": 您的验证码是 " + authCode);
                    return new JObject { { "status", "0" } };
                case "1009": // ThirdPartyLogin
                    return Login(param);
                case "1042": // GetPaymentInfo
                    if (user == null)
                    {
                        return Failure("用户不存在");
                    }
                    bool vip = user.VipEnd > DateTime.Now;
                    return new JObject
                    {
                        { "status", "0" }, { "userid", user.UserId }, { "vipStatus", vip ? "1" : "0" },
                        { "vipendtime", user.VipEnd == DateTime.MinValue ? "" : user.VipEnd.ToString(TimeFormat) },
                        { "isinsvip", "0" }, { "svipendtime", "" }
                    };
                case "1041": // QueryProductInfo
                    return new JObject { { "status", "0" }, { "product", Products.DeepClone() } };
                case "1070": // CouponInfo
                    return new JObject { { "status", "0" }, { "coupo", new JArray() } };
                case "1084": // WXPayWin
                case "1088": // AliPayQRcode
                    return NewOrder(code, user, param);
                case "1030": // GetBills
                    JArray history = new JArray(orders.Values.Where(o => user != null && o.UserId == user.UserId && o.Paid)
                        .Select(o => new JObject
                        {
                            { "description", o.Product["title"] }, { "time", o.PaidAt.ToString(TimeFormat) }, { "userid", o.UserId },
                            { "fee", o.Fee }, { "tradeno", o.TradeNo }, { "type", o.Type }
                        }));
                    return new JObject { { "status", "0" }, { "history", history } };
                case "1138": // SendInvoice
                    string tradeNo = param["bills"]?.ToString() ?? "";
                    if (!orders.TryGetValue(tradeNo, out Order bill) || user == null || bill.UserId != user.UserId || !bill.Paid)
                    {
                        return new JObject { { "descinfo", "没有可开票的订单：" + tradeNo } };
                    }
                    Console.WriteLine("Invoice for " + tradeNo + " (" + bill.Fee + "): " + param["title"] + ", " + param["code"] + ", to " + param["email"]);
                    return new JObject { { "info", "success" } };
                case "1078": // VideoParse
                    Match link = Regex.Match(param["url"]?.ToString() ?? "", @"https?://[^\s\u4e00-\u9fff，。]+");
                    if (!link.Success)
                    {
                        return new JObject { { "code", 400 }, { "message", "没有找到链接" } };
                    }
                    return new JObject
                    {
                        { "code", 200 }, { "data", new JObject { { "url", link.Value }, { "time", DateTime.Now.ToString("yyyyMMddHHmmss") } } }
                    };
                case "1017": // GrayControl
                    return new JObject { { "status", "0" }, { "newversioncode", "1.2.0|0" } };
                default:
                    return Failure("未知命令：" + code);
            }
        }

        private JObject Login(JObject param)
        {
            string unionId = param["authunionid"]?.ToString();
            if (string.IsNullOrEmpty(unionId))
            {
                return Failure("缺少authunionid");
            }
            // An SMS sign-in holds only with the code last sent to that phone, and uses it up.
            if (param["authtype"]?.ToString() == "SMS")
            {
                if (!authCodes.TryGetValue(unionId, out string sent) || sent != param["authcode"]?.ToString())
                {
                    return Failure("验证码错误");
                }
                authCodes.Remove(unionId);
            }
            string account = param["authtype"] + "|" + unionId;
            if (!users.TryGetValue(account, out User user))
            {
                user = new User { UserId = (++lastUserId).ToString() };
                users[account] = user;
            }
            if (param["telephone"] != null)
            {
                user.Telephone = param["telephone"].ToString();
            }
            return new JObject
            {
                { "status", "0" }, { "userid", user.UserId }, { "sid", Guid.NewGuid().ToString("N") },
                { "telephone", user.Telephone ?? "" }, { "descinfo", "" }
            };
        }

        private JObject NewOrder(string code, User user, JObject param)
        {
            JObject product = Products.Cast<JObject>().FirstOrDefault(p => p["productId"].ToString() == param["productName"]?.ToString());
            if (user == null || product == null)
            {
                string why = user == null ? "请先登录" : "商品不存在";
                return code == "1088" ? new JObject { { "code", "40004" }, { "msg", why } } : Failure(why);
            }
            Order order = new Order
            {
                TradeNo = DateTime.Now.ToString("yyyyMMddHHmmss") + (++lastOrder).ToString("D4"),
                UserId = user.UserId, Product = product, Fee = param["fee"]?.ToString(), Type = param["type"]?.ToString() ?? ""
            };
            orders[order.TradeNo] = order;
            string payLink = prefix + "pay?tradeno=" + order.TradeNo;
            return code == "1088"
                ? new JObject { { "code", "10000" }, { "qr_code", payLink } }
                : new JObject { { "status", "0" }, { "code_url", payLink } };
        }

        private static JObject Failure(string why)
        {
            return new JObject { { "status", "1" }, { "descinfo", why } };
        }
    }
}
