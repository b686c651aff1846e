/*
 * Loads per-contact values for one day from the delivery, price, debt and returns tables and
 * stores them under the dashboard indicator names. RecalculateData runs seven loaders in turn.
 * Each loader builds a query with the date as @period and passes it to FillValues together with a
 * column-to-indicator mapping and the name of the contact column. Each loader writes its own
 * indicators and none overlap, so their order does not change which names get filled. A failed
 * query is logged inside FillValues and the next loader still runs; an exception escaping
 * FillValues, such as a failed connection open, skips the remaining loaders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using LinqExtIn;

namespace Dashboard.ValidateCalculation.Sources
{
    class Source1CDashboardDelivery : BaseSource
    {
        private void SetSalesData(DateTime date)
        {
            // Maps result column names to indicator names; both values also appear in Indicators.
            var mapping = new Dictionary<string, string>
                          {
                                {"sumAll", "Отгрузка факт, руб"},
                                {"grossWeight", "Отгрузка факт, кг"},
                          };
            // Sums price and weight over the detail rows of each non-deleted delivery on the date,
            // for contacts with isReport = 1, giving one row per contact.
            var command = new MySqlCommand
            {
                CommandType = CommandType.Text,
                Parameters =
                {
                    DataContextExt.GetSqlDateParametr("@period", date),
                },
                CommandText = @"select 
		                                id_contact as contact_id,
		                                sum(dd.sumPrice) as sumAll,
		                                sum(dd.weight) as grossWeight

	                                    from ent_Delivery d
			                                join ent_DeliveryDetails dd
				                                on d.id = dd.delivery_id
			                                join ent_Contacts c on d.contact_id = c.id_contact
	    
		                                where d.isDeleted = 0
			                                    and c.isReport = 1
			                                    and date =  @period

		                                group by
			                                c.id_contact"
            };
            // The contact column is aliased contact_id in the query, which is the key field named
            // here.
            FillValues(date, "contact_id", mapping, command);
        }

        private void SetSalesCountData(DateTime date)
        {
            // The same column name count is mapped by SetReturnsCountData to a different
            // indicator; each mapping applies only to its own query.
            var mapping = new Dictionary<string, string>
                          {
                              {"delCount", "Количество отгрузок, шт"},
                              {"count", "Количество сработавших точек, шт"}
                          };
            // Counts the day's non-deleted deliveries with sumAll > 0 per reported contact. The
            // constant 1 gives each contact that had such a delivery a value of 1 for the active
            // points indicator.
            var command = new MySqlCommand
            {
                CommandType = CommandType.Text,
                Parameters =
                {
                    DataContextExt.GetSqlDateParametr("@period", date),
                },
                CommandText = @"select 
	                                    count(id) as delCount
                                        ,1 as count
	                                    ,[contact_id]

	                                    from [ent_Delivery] d
		                                    join ent_Contacts c on d.contact_id = c.id_contact
	                                    where d.isDeleted = 0
			                                    and c.isReport = 1
			                                    and date =  @period
			                                    and sumAll > 0
	
	                                    GROUP BY [contact_id]"
            };

            FillValues(date, "contact_id", mapping, command);
        }

        private void SetCostSalesData(DateTime date)
        {
            // Only cost and planCost are mapped; the query's sumAll and grossWeigth columns are
            // returned but not stored by this loader.
            var mapping = new Dictionary<string, string>
                          {
                                {"cost", "Себестоимость, руб"},
                                {"planCost", "Себестоимость (плановая), руб"},
                          };
            // The innermost query finds, for each good, the latest date on or before @period of a
            // non-deleted price list with priceType_id 1 and with priceType_id 2. Those dates are
            // joined back to the price lists and then to their detail rows to get price and
            // planPrice. Each good's summed delivered amount is multiplied by them; for example,
            // 10 units at price 5 and plan price 4 give cost 50 and planCost 40. Costs are summed
            // per delivery, where max(sumAll) keeps the delivery's single total, and then per
            // contact. ISNULL turns a delivery with no priced goods into 0.
            var command = new MySqlCommand
            {
                CommandType = CommandType.Text,
                Parameters =
                {
                    DataContextExt.GetSqlDateParametr("@period", date),
                },
                CommandText = @"select
                                        contact_id,
                                        sum(sumAll) as sumAll,
			                            sum(grossWeigth) as grossWeigth,
                                        sum(ISNULL(cost, 0)) as cost,
                                        sum(ISNULL(planCost, 0)) as planCost

                                        from
                                        (select 
                                        contact_id,
                                        deliveryId,
                                        max(sumAll) as sumAll,
			                            max(grossWeigth) as grossWeigth,
                                        sum(cost) as cost,
                                        sum(planCost) as planCost

                                        from 

                                        (select 
                                        sumAll,
			                            grossWeigth,
                                        contact_id,
                                        deliveryId,
                                        price * amount as cost,
                                        planPrice * amount as planCost


                                        from 

                                        (select 
	                                        priceIds.good_id,
	                                        pgd.price,
	                                        planPgd.price as planPrice

                                        from

                                        (select 
	                                        good_id,
	                                        pg.id as priceId,
	                                        planPg.id as planPriceId

                                        from

                                        (select 
	                                        t.good_id,
	                                        max(t.date) as priceDate,
	                                        max(tt.date) as planPriceDate

                                        from 
                                        (SELECT
	                                        date,
	                                        good_id

                                            FROM ent_PriceGoods as pg
	                                        join ent_PriceGoodsDetails as pgd
		                                        on pgd.priceGoods_id = pg.id

                                        where date <= @period
                                        and priceType_id = 1
                                        and isDeleted = 0
                                        ) as t

                                        left join 

                                        (SELECT 
	                                        date,
	                                        good_id

                                            FROM ent_PriceGoods as pg
	                                        join ent_PriceGoodsDetails as pgd
		                                        on pgd.priceGoods_id = pg.id

                                        where date <= @period
                                        and priceType_id = 2
                                        and isDeleted = 0
                                        ) as tt

                                        on t.good_id = tt.good_id

                                        group by t.good_id) as priceDates

	                                        left join 
		                                        ent_PriceGoods as pg
			                                        on pg.date = priceDates.priceDate and pg.priceType_id = 1
			                                        and pg.id in (select priceGoods_id from ent_PriceGoodsDetails where good_id = priceDates.good_id)

	                                        left join 
		                                        ent_PriceGoods as planPg
			                                        on planPg.date = priceDates.planPriceDate and planPg.priceType_id = 2
			                                        and planPg.id in (select priceGoods_id from ent_PriceGoodsDetails where good_id = priceDates.good_id)

		                                    where pg.isDeleted = 0
		                                    and (planPg.isDeleted = 0
		                                    or planPg.date IS NULL) ) priceIds

	                                        left join 
		                                        ent_PriceGoodsDetails  pgd
			                                        on pgd.priceGoods_id = priceIds.priceId and pgd.good_id = priceIds.good_id

	                                        left join 
		                                        ent_PriceGoodsDetails  planPgd
			                                        on planPgd.priceGoods_id = priceIds.planPriceId and planPgd.good_id = priceIds.good_id
                                        ) as prices

                                        join

                                        (select 
	                                        d.id as deliveryId,
	                                        max(sumAll) as sumAll,
	                                        d.contact_id as contact_id,
	                                        max(grossWeight) as grossWeigth,
	                                        good_id as good_id,
	                                        sum(amount) as amount

	                                        from [ent_Delivery] d
	                                        join ent_Contacts c on d.contact_id = c.id_contact
	                                    
	                                        join ent_DeliveryDetails dd on dd.delivery_id = d.id
								
	                                        where d.isDeleted = 0
		                                        and c.isReport = 1
		                                        and date = @period
		                                        and sumAll > 0

		                                        group by  
				                                        --d.date, 
				                                        d.id, 
				                                        d.contact_id, 
				                                        good_id) as delivery

	                                        on delivery.good_id = prices.good_id) as deliveryData

	                                        group by 
		                                        deliveryData.deliveryId, 
		                                        deliveryData.contact_id

                                        ) as ttt group by contact_id"
            };
            // Goods with no row in prices drop out of the inner join with delivery, so they add
            // nothing to cost.
            FillValues(date, "contact_id", mapping, command);
        }

        private void SetDebitData(DateTime date)
        {
            // Only dolgEnd is mapped from the table's columns; the rest of select * is not stored
            // by this loader.
            var mapping = new Dictionary<string, string>
                          {
                                {"dolgEnd", "Задолженность, руб"},
                          };
            // Reads precomputed debt per contact from tst_DebitoreByContacts for the exact period.
            var command = new MySqlCommand
            {
                CommandType = CommandType.Text,
                Parameters =
                {
                    DataContextExt.GetSqlDateParametr("@period", date),
                },
                CommandText = @"select * from 
                    tst_DebitoreByContacts 
                    where period = @period"
            };
            // This table names its contact column contactId, not contact_id as in the delivery
            // queries.
            FillValues(date, "contactId", mapping, command);
        }

        private void SetPastDueData(DateTime date)
        {
            var mapping = new Dictionary<string, string>
                          {
                              {"overallDebt", "Просроченная задолженность, руб"},
                              {"from8", "Просроченная задолженность от 8 дней, руб"},
                          };
            // Reads precomputed overdue debt from tst_PastDueAccountsByContacts; overallDebt and
            // from8 map to the total overdue amount and to the amount overdue from 8 days.
            var command = new MySqlCommand
            {
                CommandType = CommandType.Text,
                Parameters =
                {
                    DataContextExt.GetSqlDateParametr("@period", date),
                },
                CommandText = @"select * from 
                    tst_PastDueAccountsByContacts 
                    where period = @period"
            };
            // Uses the contactId key like SetDebitData, since both read tst_ tables.
            FillValues(date, "contactId", mapping, command);
        }

        private void SetReturnsSumData(DateTime date)
        {
            var mapping = new Dictionary<string, string>
                          {
                              {"sumAll", "Возвраты, руб"}
                          };
            // Returns one row per non-deleted return document of the date for reported contacts,
            // not a per-contact total. A contact with several returns therefore produces several
            // rows with the same contact_id, and SetIndicatorValuesFromReader decides how they
            // combine.
            var command = new MySqlCommand
            {
                CommandType = CommandType.Text,
                Parameters =
                {
                    DataContextExt.GetSqlDateParametr("@period", date),
                },
                CommandText = @"select * 
                                        from ent_ReturnGoods rd
                                        join ent_Contacts c on rd.contact_id = c.id_contact
                                        where rd.isDeleted = 0
		                                      and c.isReport = 1
                                              and date = @period"
            };
            FillValues(date, "contact_id", mapping, command);
        }

        private void SetReturnsCountData(DateTime date)
        {
            var mapping = new Dictionary<string, string>
                          {
                              {"count", "Количество возвратов"}
                          };
            // Counts the same set of returns that SetReturnsSumData reads, grouped to one row per
            // contact.
            var command = new MySqlCommand
            {
                CommandType = CommandType.Text,
                Parameters =
                {
                    DataContextExt.GetSqlDateParametr("@period", date),
                },
                CommandText = @"SELECT 
		                                COUNT(id) AS [count]
		                                ,[contact_id]
                                        FROM [dbo].[ent_ReturnGoods] rd
                                        join ent_Contacts c on rd.contact_id = c.id_contact
                                        WHERE [date] = @period
                                               and rd.isDeleted = 0
                                               and c.isReport = 1
                                        GROUP BY [contact_id]"
            };
            FillValues(date, "contact_id", mapping, command);
        }

        /// <summary>
        /// Names the indicators each new provider starts with; every mapping value used by the
        /// seven loaders appears here.
        /// </summary>
        protected override string[] Indicators
        {
            get
            {
                return new[] { "Отгрузка факт, руб", "Отгрузка факт, кг", "Количество отгрузок, шт", "Количество сработавших точек, шт",
                    "Себестоимость, руб", "Себестоимость (плановая), руб", "Задолженность, руб", "Просроченная задолженность, руб", 
                    "Просроченная задолженность от 8 дней, руб", "Количество возвратов", "Возвраты, руб" };
            }
        }

        protected override void RecalculateData(DateTime date)
        {
            // The catch only sees exceptions that escape FillValues, such as a connection that
            // fails to open, and that skips the loaders after the failing one.
            try
            {
                SetSalesData(date);
                SetSalesCountData(date);
                SetCostSalesData(date);
                SetDebitData(date);
                SetPastDueData(date);
                SetReturnsSumData(date);
                SetReturnsCountData(date);
            }
            catch (Exception exception)
            {
                Logger.Error("Непредвиденная ошибка в Source1CDashboardDelivery: {0}", exception);
            }
        }
    }
}
