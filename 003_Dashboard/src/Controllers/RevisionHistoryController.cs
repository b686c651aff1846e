/*
 * Serves the revision history page: Index returns the default view without a model.
 */
namespace Dashboard.Controllers
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Http;
    using System.Web.UI;

    using Microsoft.AspNet.Identity;

    using DB = Dashboard.DB;
    using Dashboard.DB.Models;
    using Dashboard.BusinessLogic;

    using Dashboard.Controllers.Reports;

    using Linq.Kendo.Filters;

    using Models;

    public class RevisionHistoryController : BaseController
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
