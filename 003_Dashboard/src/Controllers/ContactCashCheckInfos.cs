using System.Collections.Generic;
using System.Linq;

namespace Dashboard.Controllers
{
    public partial class ContactController
    {
        /// <summary>
        /// Чеки клиента, последние сначала: строка-заголовок чека (isHeader), за ней его позиции.
        /// </summary>
        private IEnumerable<CashCheckInfo> CashCheckInfos(int contactId)
        {
            var deliveries = db.Deliveries.Where(el => el.contact_id == contactId).OrderByDescending(el => el.dateOpen).ToArray();
            var ids = deliveries.Select(el => el.id).ToArray();
            var details = (from dd in db.DeliveryDetails
                           where ids.Contains(dd.delivery_id)
                           join g in db.Goods on dd.good_id equals g.id_good into goods
                           from g in goods.DefaultIfEmpty()
                           select new { dd, name = g.name }).ToArray().ToLookup(el => el.dd.delivery_id);
            foreach (var delivery in deliveries)
            {
                yield return new CashCheckInfo
                {
                    Number = delivery.cashCheckNumber,
                    DateOpen = delivery.dateOpen,
                    DateClose = delivery.dateClose,
                    BoardNumber = delivery.boardNumber,
                    key = delivery.key,
                    isHeader = true
                };
                foreach (var el in details[delivery.id])
                {
                    yield return new CashCheckInfo
                    {
                        Number = delivery.cashCheckNumber,
                        GoodName = el.name,
                        Price = el.dd.price,
                        Count = el.dd.count,
                        SumPrice = el.dd.sumAfterDiscount,
                        key = delivery.key
                    };
                }
            }
        }
    }
}
