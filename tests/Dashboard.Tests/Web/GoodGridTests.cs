using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using Dashboard.Controllers;
using Dashboard.DB;
using Dashboard.DB.Models;
using Kendo.Mvc.UI;
using Xunit;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Сетка товаров (Good/AllHackGoods) с MariaDB: страница, сортировка и фильтр, как их шлет сетка Kendo.
    /// </summary>
    public class GoodGridTests
    {
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void AllHackGoods_FiltersSortsAndPagesGoodsWithoutGroups()
        {
            using (var db = DashboardDB.Create())
            {
                foreach (var price in new[] { 10m, 50m, 30m, 20m, 40m })
                {
                    db.Goods.Add(new Good { name = mark + " товар " + price, Price = price, hst_datetime = DateTime.Now });
                }
                db.Goods.Add(new Good { name = mark + " группа", Price = 99, isGroup = true, hst_datetime = DateTime.Now });
                db.SaveChanges();
            }

            var form = new NameValueCollection
            {
                { "page", "2" }, { "pageSize", "2" }, { "sort", "Price-desc" }, { "filter", "name~startswith~'" + mark + "'" }
            };
            var bindingContext = new ModelBindingContext { ValueProvider = new NameValueCollectionValueProvider(form, CultureInfo.InvariantCulture) };
            var request = (DataSourceRequest)new DataSourceRequestAttribute().GetBinder().BindModel(new ControllerContext(), bindingContext);

            var result = (DataSourceResult)((JsonResult)new GoodController().AllHackGoods(2, request)).Data;

            Assert.Equal(5, result.Total);
            var prices = result.Data.Cast<object>().Select(el => (decimal)el.GetType().GetProperty("Price").GetValue(el)).ToArray();
            Assert.Equal(new[] { 30m, 20m }, prices);
        }
    }
}
