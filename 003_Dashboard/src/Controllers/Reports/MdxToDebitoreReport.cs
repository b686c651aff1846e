/*
 * Builds the MDX text for a receivables report on the Dashboard cube as of one report date. The
 * constructor stores the date, the grouping field, the group values, the sort order and the filter
 * names. BuildQuery turns them into one query with a WITH block of calculated members for the
 * total, overdue, limit and age-bucket amounts, and puts those members on the columns. It can also
 * put the children of the grouping hierarchy on the rows, and it uses the group values as a WHERE
 * slicer. Grid field names are translated to cube hierarchy names through an IHierarchiesMap
 * resolved from the injection container, and the builder comes from an IMdxBuilderFactory resolved
 * the same way.
 */
using Dashboard.Models.Kendo;
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;
using System;
using System.Collections.Generic;
using Dashboard.OLAP.DAL;
using System.Linq;
using WebGrease.Css.Extensions;
using Dashboard.OLAP.Mdx;
using ServicesExt;

namespace Dashboard.Controllers.Reports
{
    internal class MdxToDebitoreReport
    {
        /// <summary>
        /// Grid field name of the only grouping that FieldId accepts; IsSelectElementaryGroup
        /// compares the selected grouping against it.
        /// </summary>
        public const string fieldId = "Doc_name";

        /// <summary>
        /// Only the date part is used: BuildQuery formats it as yyyy-MM-dd and drops the time of
        /// day.
        /// </summary>
        DateTime _reportDate;
        KendoGroup selectGroup;
        KendoGroupFilter[] groupValues;
        KendoGroup[] sort;
        string[] filters;
        
        public bool IsSelectElementaryGroup
        {
            get
            {
                return SelectGroup == fieldId;
            }
        }

        public string FieldId
        {
            get
            {
                // The grouping field is returned only when it equals Doc_name; any other grouping,
                // including a null field, ends in a plain Exception.
                if (SelectGroup == fieldId)
                {
                    return SelectGroup;
                }

                throw new Exception("Не предусмотренный элементарная группа " + SelectGroup);

            }
        }

        public string SelectGroup
        {
            get
            {
                // Reads the field of the group passed to the constructor, so a null selectGroup
                // fails here with a NullReferenceException, and both IsSelectElementaryGroup and
                // FieldId go through this property.
                return selectGroup.field;
            }
        }
       

        public MdxToDebitoreReport(DateTime reportDate,
                                    KendoGroup selectGroup,
                                    KendoGroupFilter[] groupValues, 
                                    KendoGroup[] sort, string[] filters)
        {

            this.groupValues = groupValues;
            this._reportDate = reportDate;
            this.selectGroup = selectGroup;
            this.sort = sort;
            this.filters = filters;
        }

        public string BuildQuery(bool whithRows)
        {
            // A new builder is created on every call, so calling BuildQuery twice gives two
            // separate queries built from the same stored settings.
            var builder = ServicesExt.InjectionHelper.Resolve<IMdxBuilderFactory>().Create();

            // Day bounds as member value strings: a report date of 2015-03-10 gives
            // 2015-03-10T00:00:00 here and 2015-03-11T00:00:00 on the next line.
            string sqlReportTimeMin = string.Format("{0}T00:00:00", _reportDate.ToString("yyyy-MM-dd"));
            string sqlReportTimeMax = string.Format("{0}T00:00:00", _reportDate.AddDays(1).ToString("yyyy-MM-dd"));

            // Names of the calculated members defined below. The sort step checks this list to
            // choose between a measure sort and a hierarchy sort, so a member added to the WITH
            // block must also be added here to be sortable as a measure.
            List<string> fieldsArray = new List<string> { "allDebit", "overdue", "limit", "less7", "from8to14", "from15to21", "from22to28", "from29toInf" };


            // Shared slice on the Дебиторская value of Deb Type, used by every amount member. Each
            // amount member sums the Minus form of Delivery Balance over records dated from
            // 2014-01-01 through the report day whose Date Compensation falls from the next day up
            // to 2200-01-01. Balances compensated on or before the report day therefore drop out.
            var deliveryBalanceAllDebit =
                new MdxHierarchy("[Ent Change Balance].[Deb Type]").Value("Дебиторская");
            
            // overdue adds an Over Due Date range from 2014-01-01 through the report day. less7
            // spans Lag(6) to the report day, which is seven members. from8to14 spans Lag(13) to
            // Lag(7), and each later bucket moves back seven more. from29toInf runs from
            // 2014-01-01 to Lag(28). limit is allDebit minus overdue, so it relies on both of
            // those being defined in this same block.
            builder
                .Cube("Dashboard")
                .With(
                new MdxMember("allDebit",
                          new MdxSum(
                              new UnionMdxElement(
                                  new MdxRangeElement(
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value("2014-01-01T00:00:00"),
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value(sqlReportTimeMin)
                                      ),
                                  DateCompensationRange(sqlReportTimeMax, "2200-01-01T00:00:00"),
                                  deliveryBalanceAllDebit
                              ),
                              new MdxMeasureElement("Delivery Balance").Minus)
                    ),
                new MdxMember("overdue",
                          new MdxSum(
                              new UnionMdxElement(
                                  new MdxRangeElement(                                
                                      new MdxHierarchy("[Ent Change Balance].[Over Due Date]").Value("2014-01-01T00:00:00"),
                                      new MdxHierarchy("[Ent Change Balance].[Over Due Date]").Value(sqlReportTimeMin)
                                      ),
                                  new MdxRangeElement(
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value("2014-01-01T00:00:00"),
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value(sqlReportTimeMin)
                                      ),
                                  DateCompensationRange(sqlReportTimeMax, "2200-01-01T00:00:00"),
                                  deliveryBalanceAllDebit

                              ),
                              new MdxMeasureElement("Delivery Balance").Minus)
                    ),
                new MdxMember("less7",
                          new MdxSum(
                              new UnionMdxElement(

                                  new MdxRangeElement(
                                      new MdxHierarchy("[Ent Change Balance].[Over Due Date]").Value(sqlReportTimeMin).Lag(6),
                                      new MdxHierarchy("[Ent Change Balance].[Over Due Date]").Value(sqlReportTimeMin)
                                      ),
                                  new MdxRangeElement(
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value("2014-01-01T00:00:00"),
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value(sqlReportTimeMin)
                                      ),
                                  DateCompensationRange(sqlReportTimeMax,"2200-01-01T00:00:00"),
                                  deliveryBalanceAllDebit
                              ),
                              new MdxMeasureElement("Delivery Balance").Minus)
                      ),
                    new MdxMember("from8to14",
                          new MdxSum(
                              new UnionMdxElement(

                                  new MdxRangeElement(
                                      new MdxHierarchy("[Ent Change Balance].[Over Due Date]").Value(sqlReportTimeMin).Lag(13),
                                      new MdxHierarchy("[Ent Change Balance].[Over Due Date]").Value(sqlReportTimeMin).Lag(7)
                                      ),
                                  new MdxRangeElement(
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value("2014-01-01T00:00:00"),
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value(sqlReportTimeMin)
                                      ),
                                   DateCompensationRange(sqlReportTimeMax, "2200-01-01T00:00:00"),
                                  deliveryBalanceAllDebit
                              ),
                              new MdxMeasureElement("Delivery Balance").Minus)
                      ),
                new MdxMember("from15to21",
                          new MdxSum(
                              new UnionMdxElement(

                                  new MdxRangeElement(
                                      new MdxHierarchy("[Ent Change Balance].[Over Due Date]").Value(sqlReportTimeMin).Lag(20),
                                      new MdxHierarchy("[Ent Change Balance].[Over Due Date]").Value(sqlReportTimeMin).Lag(14)
                                      ),
                                  new MdxRangeElement(
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value("2014-01-01T00:00:00"),
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value(sqlReportTimeMin)
                                      ),
                                    DateCompensationRange(sqlReportTimeMax, "2200-01-01T00:00:00"),
                                  deliveryBalanceAllDebit
                              ),
                              new MdxMeasureElement("Delivery Balance").Minus)
                      ),
                new MdxMember("from22to28",
                          new MdxSum(
                              new UnionMdxElement(

                                  new MdxRangeElement(
                                      new MdxHierarchy("[Ent Change Balance].[Over Due Date]").Value(sqlReportTimeMin).Lag(27),
                                      new MdxHierarchy("[Ent Change Balance].[Over Due Date]").Value(sqlReportTimeMin).Lag(21)
                                      ),
                                  new MdxRangeElement(
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value("2014-01-01T00:00:00"),
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value(sqlReportTimeMin)
                                      ),
                                   DateCompensationRange(sqlReportTimeMax, "2200-01-01T00:00:00"),
                                  deliveryBalanceAllDebit
                              ),
                              new MdxMeasureElement("Delivery Balance").Minus)
                      ),
                new MdxMember("from29toInf",
                          new MdxSum(
                              new UnionMdxElement(

                                  new MdxRangeElement(
                                      new MdxHierarchy("[Ent Change Balance].[Over Due Date]").Value("2014-01-01T00:00:00"),
                                      new MdxHierarchy("[Ent Change Balance].[Over Due Date]").Value(sqlReportTimeMin).Lag(28)
                                      ),
                                  new MdxRangeElement(
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value("2014-01-01T00:00:00"),
                                      new MdxHierarchy("[Ent Change Balance].[Date]").Value(sqlReportTimeMin)
                                      ),
                                   DateCompensationRange(sqlReportTimeMax, "2200-01-01T00:00:00"),
                                  deliveryBalanceAllDebit
                              ),
                              new MdxMeasureElement("Delivery Balance").Minus)
                      ),
                new MdxMember("limit",
                          new MdxSubtraction(
                                new MdxMeasureElement("allDebit"),
                                new MdxMeasureElement("overdue")
                              )
                     )
                )
                .Columns(
                        new TypedMdxElement(
                            "allDebit",
                            "overdue",
                            "limit",
                            "less7",
                            "from8to14",
                            "from15to21",
                            "from22to28",
                            "from29toInf"
                            )
                    );


            // Maps grid field names to cube hierarchy names for the rows, the sort key and the
            // WHERE slicer.
            var injectionSerw = ServicesExt.InjectionHelper.Resolve<Dashboard.OLAP.Mdx.IHierarchiesMap>();

            // Without rows only the columns are set, giving a single set of totals for the slice.
            // With rows, each child member of the grouping hierarchy gets its own line.
            if (whithRows)
            {
                // Each filter name becomes a measure element, which is handed to MdxNonEmptyJoined
                // together with the children of the mapped grouping hierarchy.
                List<MdxMeasureElement> mdxFilters = new List<MdxMeasureElement>();

                filters.ForEach(el =>
                {
                    mdxFilters.Add(el);
                });

                var found = new TypedMdxElement(new MdxNonEmptyJoined(
                            new MdxHierarchy(injectionSerw.Map(selectGroup.field)).Children(),
                            mdxFilters
                    ));

                IMdxElement element;

                // Only the first sort entry is used. A null or empty sort array, or a null first
                // entry, leaves the rows unordered by this code.
                if (sort != null && sort.Length > 0 && sort[0] != null)
                {
                    // A field listed in fieldsArray sorts by that calculated member, so sorting on
                    // allDebit orders rows by the total. Any other field is mapped to a hierarchy
                    // and sorted by the key of its current member.
                    IMdxElement sortElement = (!fieldsArray.Contains(sort[0].field))
                        ? (IMdxElement)new MdxHierarchy(injectionSerw.Map(sort[0].field)).CurrentMember().KeyPropertie()
                        : new MdxMeasureElement(sort[0].field);

                    element = new MdxOrder(found, sortElement, sort[0].dir);
                }
                else
                {
                    element = found;
                }

                // The row set is wrapped in NON EMPTY whether it was sorted or not.
                builder.Rows(new MdxNonEmpty(element));
            }

            // Each group value becomes one member of its mapped hierarchy in the slicer. With null
            // or empty groupValues, Where is never called.
            var whereArray = new List<MdxValueElement>();


            /*
            Обрабатываем параметры таблицы
            */

            if (groupValues != null && groupValues.Length > 0)
            {

                groupValues.ForEach(el =>
                {
                    whereArray.Add(new MdxHierarchy(injectionSerw.Map(el.field)).Value(el.value));

                });
                builder.Where(whereArray);
            }
            return builder.Build();
        }


        /// <summary>
        /// Диапозон дат для компенсаций
        /// </summary>
        static MdxRangeElement DateCompensationRange(string periodDate, string maxDate)
        {
            // Inclusive range of Date Compensation members between the two date strings.
            // BuildQuery passes the day after the report date as the start and 2200-01-01 as a far
            // upper bound.
            return
                new MdxRangeElement(
                    new MdxHierarchy("[Ent Change Balance].[Date Compensation]").Value(periodDate),
                    new MdxHierarchy("[Ent Change Balance].[Date Compensation]").Value(maxDate)
                );
        }
    }
}
