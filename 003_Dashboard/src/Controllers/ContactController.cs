/*
 * Serves contact pages: a plain view, a grid feed of all contacts and a per-contact summary. Info
 * finds the contact by id or name and counts its deliveries as receipts. It joins their detail
 * rows to get the averages, asks GetFrequencyVisit for a visit label and CashCheckInfos for
 * receipt rows. It then hands the filled ContactInfo to the view through ViewBag. Failures in
 * Index and AllContacts are logged and answered with the Error view.
 */
using Core.Web;
using System.Linq;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System;
using System.Data;
using Dashboard.DB.Models;
using Dashboard.Controllers.Reports;
using System.ComponentModel;
using Dashboard;

namespace Dashboard.Controllers
{
    public partial class ContactController : BaseController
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

        /// <summary>
        /// Loads the key, name and id of every contact into memory; ToDataSourceResult then applies
        /// the grid request's paging, sorting and filtering to that array.
        /// </summary>
        public ActionResult AllContacts(int page, [DataSourceRequest] DataSourceRequest request, string sort = null)
        {
            try
            {
                var data = db.Contacts.Select(s => new {s.contactKey, s.name, s.id}).ToArray();
                var viewModel = data.ToDataSourceResult(request);

                return Json(viewModel);
            }
            catch (System.Exception e)
            {
                // nameof makes the message name the Contacts set.
                logger.WebError($"При запросе полного списка записей для справочника {nameof(db.Contacts)} произошла ошибка ", e);
                return View("Error");
            }
        }

        public ActionResult Info(int? id = null, string userName = null)
        {
            Contact contact = null;
            if (id.HasValue)
            {
                contact = db.Contacts.FirstOrDefault(el => el.id == id);
            }
            // When both arguments are given, the name lookup replaces the id result, even when it
            // finds nothing, so a valid id with an unknown name ends in the Error view.
            if (userName != null)
            {
                contact = db.Contacts.FirstOrDefault(el => el.name == userName);
            }

            // Reached with neither argument, or when no contact matches.
            if (contact == null)
            {
                return View("Error");
            }

            ContactInfo contactInfo = new ContactInfo();

            // The query is deferred, so Count, Any and Sum below each enumerate it again.
            var deliveriesByContact = db.Deliveries.Where(el => el.contact_id == contact.id);

            contactInfo.Contact = contact;
            contactInfo.CountCashCheck = deliveriesByContact.Count();
            // One row per detail line of the contact's deliveries; only sumBeforeDiscount feeds
            // the averages.
            var joinResult = deliveriesByContact.Join(db.DeliveryDetails, d => d.id, dd => dd.delivery_id, (d, dd) => new
            {
                d.id,
                dd.sumBeforeDiscount,
                dd.price,
                dd.count
            });
            // Average item value is the sum before discount over the number of detail rows, not
            // units: rows of 3 x 100 and 1 x 50 with sums 300 and 50 give 175. No detail rows
            // give 0.
            contactInfo.AverageGood = joinResult.Any() ? joinResult.Sum(el => el.sumBeforeDiscount) / joinResult.Count() : 0;
            // Average receipt is the same total over the receipt count; receipts without detail
            // rows still count, so 350 over 2 receipts gives 175. Detail rows imply a receipt.
            contactInfo.AverageCashCheck = joinResult.Any() ? joinResult.Sum(el => el.sumBeforeDiscount) / contactInfo.CountCashCheck : 0;
            contactInfo.FrequencyVisit = GetFrequencyVisit(contact.id);
            contactInfo.CashCheckInfos = CashCheckInfos(contact.id).ToArray();

            ViewBag.ContactInfo = contactInfo;

            return View();
        }

        /// <summary>
        /// Returns a text label. Zero and one visits get fixed labels. Otherwise the whole days
        /// between the first and last dateOpen are divided by the visit count, not by the gaps
        /// between visits.
        /// </summary>
        public string GetFrequencyVisit(int id)
        {
            var deliveriesByContact = db.Deliveries.Where(el => el.contact_id == id);
            int count = deliveriesByContact.Count();
            if (count == 0)
            {
                return "Не посещает";
            }
            if (count == 1)
            {
                return "Посетил один раз";
            }

            // Min and Max are safe here because at least two deliveries exist past the checks
            // above.
            var selectExp = deliveriesByContact.Select(el => el.dateOpen);
            DateTime minDate = selectExp.Min();
            DateTime maxDate = selectExp.Max();

            // Days keeps whole days only, so a span of 1 day 23 hours counts as 1.
            TimeSpan dateDiff = maxDate - minDate;

            // Integer division: 3 visits over 21 days give 7, which takes the monthly label; 10
            // visits over 20 days give 2.
            var avcVisit = dateDiff.Days / count;

            // A gap of exactly 30 days is once a month, exactly 7 days is not more than once a
            // week, and a year or more is once a year.
            if (30 < avcVisit)
                return "Раз в год";
            if (7 <= avcVisit && avcVisit <= 30)
                return "Раз в месяц";
            if (avcVisit < 7)
                return "Больше раза в неделю";
            return "Не посещает";
        }

        public ActionResult Rules()
        {
            return View();
        }

        public ActionResult Sets()
        {
            return View();
        }
        
        public ActionResult Waiter()
        {
            return View();
        }
    }

    /// <summary>
    /// Filled by Info and passed to the view as ViewBag.ContactInfo.
    /// </summary>
    public class ContactInfo
    {
        public Contact Contact { get; set; }
        public int CountCashCheck { get; set; }
        public string FrequencyVisit { get; set; }
        public decimal AverageCashCheck { get; set; }
        public decimal AverageGood { get; set; }
        public CashCheckInfo[] CashCheckInfos { get; set; }
    }

    /// <summary>
    /// Each DisplayName sets the caption of its column. Number and key share the same caption.
    /// </summary>
    public class CashCheckInfo
    {
        [DisplayName("Номер")]
        public string Number { get; set; }

        [DisplayName("Открыт")]
        public DateTime DateOpen { get; set; }

        [DisplayName("Закрыт")]
        public DateTime DateClose { get; set; }

        [DisplayName("Гостей")]
        public int GuestNumber { get; set; }

        [DisplayName("Номер столика")]
        public string BoardNumber { get; set; }

        [DisplayName("Наименование")]
        public string GoodName { get; set; }

        [DisplayName("Цена")]
        public decimal Price { get; set; }

        [DisplayName("Количество")]
        public decimal Count { get; set; }

        [DisplayName("Сумма")]
        public decimal SumPrice { get; set; }

        [DisplayName("Номер")]
        public string key { get; set; }
        public bool isHeader { get; set; }
    }
}
