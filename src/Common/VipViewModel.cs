/*
 * Fills a bindable plan list from the product query: the constructor starts the fetch without
 * waiting, and each returned product whose productType is "2" is appended to VipInfoModels.
 */
using PeltaVio.Api;
using PeltaVio.Models;
using PeltaVio.Utils;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace PeltaVio.Common
{
    public class VipViewModel
    {
        public ObservableCollection<VipInfoModel> VipInfoModels { get; set; } = new ObservableCollection<VipInfoModel>();
        public ObservableCollection<VipInfoModel> SVipInfoModels { get; set; } = new ObservableCollection<VipInfoModel>();
        public VipViewModel()
        {
            initVipDatas();
        }

        /// <summary>
        /// async void, so the constructor returns before any plans arrive; each Add raises a
        /// collection change, letting bound views fill in afterwards.
        /// </summary>
        private async void initVipDatas()
        {
            Newtonsoft.Json.Linq.JArray array;
            try
            {
                var resultDatas = await RequestApi.queryProductInfo(null);
                // A missing "product" key casts to null and falls back to an empty array, leaving
                // the list empty as on a failed request.
                array = (Newtonsoft.Json.Linq.JArray)resultDatas["product"] ?? new Newtonsoft.Json.Linq.JArray();
            }
            catch (Exception)
            {
                // Without the product list the plan list stays empty.
                return;
            }
            foreach (Newtonsoft.Json.Linq.JObject product in array)
            {
                // The index is the plan's place in VipInfoModels, so the first VIP plan is checked.
                int index = VipInfoModels.Count;
                if (product["productType"].ToString().Equals("2"))
                {
                    bool isChecked = false;
                    if (index == 0)
                    {
                        isChecked = true;
                    }
                    // The list price gets a fixed text prefix; title, ids, promotion price,
                    // quantity and type are passed as returned.
                    VipInfoModels.Add(new VipInfoModel(index, product["title"].ToString(), product["productId"].ToString(), "原价" + product["price"].ToString(), product["promotionPrice"].ToString(), product["quantity"].ToString(), product["productType"].ToString(), isChecked));
                }
            }
        }
    }
}
