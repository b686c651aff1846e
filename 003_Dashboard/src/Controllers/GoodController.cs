/*
 * Feeds a goods grid. Index returns the page view. AllHackGoods loads the name, Price and id_good
 * of every good whose isGroup is false and lets ToDataSourceResult page, sort and filter that
 * array in memory. Errors in either action are logged and answered with the Error view.
 */
using Core.Web;
using System.Linq;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Dashboard.DB.Models;
using System;
using Dashboard.Controllers.Reports;

namespace Dashboard.Controllers
{
    public class GoodController : BaseController
    {

        public ActionResult Index()
        {
            try
            {
                return View();
            }
            catch (System.Exception e)
            {
                logger.WebError("При обращении к Index произошла ошибка", e);
                return View("Error");
            }
        }

        public ActionResult AllHackGoods(int page, [DataSourceRequest] DataSourceRequest request, string sort = null)
        {
            try
            {
                var hackGoods = db.Goods.Where(el => el.isGroup == false);
                var data = hackGoods.Select(s => new {s.name, s.Price, s.id_good}).ToArray();
                var viewModel = data.ToDataSourceResult(request);

                return Json(viewModel);
            }
            catch (System.Exception e)
            {
                // The interpolated part is a constant, so the message always names HackGoods.
                logger.WebError($"При запросе полного списка записей для справочника {"HackGoods"} произошла ошибка ", e);
                return View("Error");
            }
        }
    }
}
