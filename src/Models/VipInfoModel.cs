/*
 * Describes one VIP product option: its index, title, productId, price, promotionPrice, quantity
 * and productType as given, plus an isChecked flag.
 */
namespace PeltaVio.Models
{
    public class VipInfoModel
    {
        public int index { get; set; }
        public string title { get; set; }

        public string productId { get; set; }

        public string price { get; set; }

        public string promotionPrice { get; set; }

        public string quantity { get; set; }
        public string productType { get; set; }
        public bool isChecked { get; set; }

        /// <summary>
        /// isChecked defaults to false. Since the class raises no change notifications, toggling it
        /// later won't refresh a bound view by itself.
        /// </summary>
        public VipInfoModel(int index, string title, string productId, string price, string promotionPrice, string quantity,string productType, bool isChecked = false)
        {
            this.index = index;
            this.title = title;
            this.productId = productId;
            this.price = price;
            this.promotionPrice = promotionPrice;
            this.quantity = quantity;
            this.productType = productType;
            this.isChecked = isChecked;
        }
    }
}
