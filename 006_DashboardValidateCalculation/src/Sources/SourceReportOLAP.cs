/*
 * Loads indicators for one day, mostly from the OLAP cube Dashboard through MDX, and takes the
 * count of returns from the relational database. RecalculateData runs sales, returns, debt and
 * returns count in that order. Each loader sets IsConnectToOlap just before filling, and the
 * overridden ConnectionString reads that flag to choose the olap or the regular connection string.
 * Because the flag is instance state shared by all loaders, each loader has to set it itself
 * rather than rely on the one before it.
 */
using Dashboard.OLAP.DAL;
using LinqExtIn;
using NLog;
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;
using ServicesExt;
using SystemExt;
using System;
using System.Configuration;
using System.Data;
using MySqlConnector;
using System.Collections.Generic;
using System.Linq;

namespace Dashboard.ValidateCalculation.Sources
{
    class SourceReportOLAP : BaseSource
    {
        /// <summary>
        /// Read by ConnectionString at the moment a fill method opens its connection, so it must be
        /// set before each fill call.
        /// </summary>
        private bool IsConnectToOlap = true;

        public void SetSalesData(DateTime date)
        {
            // Listed in the same order as the measures in the Columns clause below (Weight,
            // SumPrice, Cost, CostPlan, DeliveryCount, DeliveryTT); changing one list means
            // changing the other to keep names paired with measures.
            var indicators = new[]
            {
                "Отгрузка факт, кг",
                "Отгрузка факт, руб",
                "Себестоимость, руб",
                "Себестоимость (плановая), руб",
                "Количество отгрузок, шт",
                "Количество сработавших точек, шт"
            };

            // A builder is created per query from the factory resolved through InjectionHelper.
            var mdxBuilder = InjectionHelper.Resolve<IMdxBuilderFactory>().Create();

            //Отгрузки
            var filters = new List<IMdxElement>
                            {
                                new MdxHierarchy("[Dates].[Date]").Value(date.ToUtcString()),
                                new MdxHierarchy("[DeliveryType].[Name]").Value("Реализация"),
                            };

            // Rows are the non-empty contact ids and columns the six measures, so each result row
            // holds one contact's values.
            var mdxQuery = mdxBuilder
                                .Cube("Dashboard")
                                .Rows(new MdxNonempty(new UnionMdxElement(new MdxHierarchy("[Ent Contacts].[Contact - Id]").Children())))
                                .Columns(new TypedMdxElement(
                                    new MdxMeasureElement("Weight"),
                                    new MdxMeasureElement("SumPrice"),
                                    new MdxMeasureElement("Cost"),
                                    new MdxMeasureElement("CostPlan"),
                                    new MdxMeasureElement("DeliveryCount"),
                                    new MdxMeasureElement("DeliveryTT")
                                    ))
                            .Where(filters)
                            .Build();

            // Set before FillValuesMdx so that MdxExecutor gets the olap connection string.
            IsConnectToOlap = true;

            FillValuesMdx(date, indicators, mdxQuery);
        }

        public void SetReturnData(DateTime date)
        {
            var indicators = new[]
            {
                "Возвраты, руб",
            };

            var mdxBuilder = InjectionHelper.Resolve<IMdxBuilderFactory>().Create();
            //Возвраты
            var filters = new List<IMdxElement>()
                            {
                                new MdxHierarchy("[Dates].[Date]").Value(date.ToUtcString()),
                                new MdxHierarchy("[DeliveryType].[Name]").Value("Возврат"),
                            };

            var mdxQuery = mdxBuilder
                                .Cube("Dashboard")
                                .Rows(new MdxNonempty(new UnionMdxElement(new MdxHierarchy("[Ent Contacts].[Contact - Id]").Children())))
                                .Columns(new TypedMdxElement(
                                    new MdxMeasureElement("returnSum")
                                    ))
                            .Where(filters)
                            .Build();
            IsConnectToOlap = true;
            FillValuesMdx(date, indicators, mdxQuery);
        }

        private void SetReturnsCountData(DateTime date)
        {
            var mapping = new Dictionary<string, string>
                          {
                              {"count", "Количество возвратов"}
                          };
            // Counts olap_Delivery rows with ent_type 2 for the date, one row per contact.
            var command = new MySqlCommand
                              {
                                  CommandText = @"
	                                    SELECT 
		                                    count(id) as [count],
		                                    [contact_id]
                                        FROM [dbo].[olap_Delivery]
                                        where ent_type = @ent_type and [date] = @period
                                        group by [contact_id]",
                              CommandType = CommandType.Text,
                              Parameters =
                              {
                                  DataContextExt.GetSqlDateParametr("@period", date),
                                  DataContextExt.GetSqlIntParametr("@ent_type", 2)
                              }
                              };
            // Switches to the regular database for this SQL query. The flag stays false after this
            // last loader, and SetSalesData sets it back to true on the next date's load.
            IsConnectToOlap = false;
            FillValues(date, "contact_id", mapping, command);
        }

        private void SetDebitData(DateTime date)
        {
            var indicators = new[]
            {
                "Задолженность, руб",
            };

            var mdxBuilder = InjectionHelper.Resolve<IMdxBuilderFactory>().Create();

            // Rows are contact ids, like the other indicators here.
            var characteristics = "[Ent Contacts].[Contact - Id]";

            // Formats the date as yyyy-MM-ddT00:00:00, dropping the time of day, to address
            // members of the balance date hierarchies.
            var endDate = string.Format("{0}T00:00:00", date.ToString("yyyy-MM-dd"));
            // Restricts the debt sum to balance rows of debt type Дебиторская.
            var typeDeb = new MdxHierarchy("[Ent Change Balance].[Deb Type]").Value("Дебиторская");

            // Defines the calculated member allDebit as the negated Delivery Balance summed over a
            // set built from three parts: balance dates from the fixed start up to the date,
            // compensation dates from the date up to the fixed far end, and the debtor type. Rows
            // are the non-empty contact ids. Build is called on this same builder afterwards, once
            // this chain has configured it.
            mdxBuilder
                                .Cube("Dashboard")
                                .With(new MdxMember("allDebit", new MdxSum(
                                    new UnionMdxElement(
                                    new MdxRangeElement(new MdxHierarchy("[Ent Change Balance].[Date]").Value("2014-01-01T00:00:00"),
                                                                        new MdxHierarchy("[Ent Change Balance].[Date]").Value(endDate)),
                                    new MdxRangeElement(new MdxHierarchy("[Ent Change Balance].[Date Compensation]").Value(endDate),
                                                                        new MdxHierarchy("[Ent Change Balance].[Date Compensation]").Value("2200-01-01T00:00:00")),
                                    typeDeb
                                    )
                                    , new MdxMeasureElement("Delivery Balance").Minus)
                                    )
                                )
                                .Columns(new TypedMdxElement(new MdxMeasureElement("allDebit")))
                                .Rows(new MdxNonEmptyJoined(new TypedMdxElement(new MdxNonEmptyJoined(new MdxHierarchy(characteristics).Children()))));
            var mdxQuery = mdxBuilder.Build();
            IsConnectToOlap = true;
            FillValuesMdx(date, indicators, mdxQuery);
        }

        protected override string ConnectionString
        {
            get
            {
                // True selects the olap entry; false falls back to the same ConnectionString entry
                // that BaseSource uses.
                if (IsConnectToOlap)
                {
                    return ConfigurationManager.ConnectionStrings["olap"].ConnectionString;
                }

                return ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
            }
        }

        /// <summary>
        /// Covers the names filled by all four loaders: six from sales, and one each from returns,
        /// debt and returns count.
        /// </summary>
        protected override string[] Indicators
        {
            get
            {
                return new[]
                       {
                           "Отгрузка факт, кг",
                           "Отгрузка факт, руб",
                           "Себестоимость, руб",
                           "Себестоимость (плановая), руб",
                           "Количество отгрузок, шт",
                           "Количество сработавших точек, шт",
                           "Задолженность, руб",
                           "Количество возвратов",
                           "Возвраты, руб",
                       };
            }
        }

        protected override void RecalculateData(DateTime date)
        {
            // An exception that escapes a loader, for example from building the query or opening a
            // connection, skips the loaders after it.
            try
            {
                SetSalesData(date);
                SetReturnData(date);
                SetDebitData(date);
                SetReturnsCountData(date);
            }
            catch (Exception exception)
            {
                Logger.Error("Непредвиденная ошибка в SourceReportOLAP: {0}", exception);
            }
        }
    }
}
