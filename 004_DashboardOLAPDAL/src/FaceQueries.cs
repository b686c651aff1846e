/*
 * Static query callbacks of the Action<IMdxBuilder> shape that FaceData stores in
 * MdxBuildConfiguration.queryBuild. Each one declares only calculated members or sets in WITH and
 * chooses the measure columns. Rows and filters are added afterwards by the caller, so none of
 * these methods sets them.
 */
using SystemExt;
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;
using System.Linq;
using Dashboard.OLAP.Mdx;
using OLAP.Mdx.Utils;
using OLAP.Mdx.MdxElementsExt;

namespace Dashboard.OLAP.DAL
{
    public class FaceQueries
    {
        /// <summary>
        /// Defines both members inline, so the column names "summaKRub" and "back" match them
        /// exactly; the columns come out in that order.
        /// </summary>
        public static void ReturnsByMonth(IMdxBuilder builder)
        {
            builder
                .With(
                    new MdxMember("back", Returns.SumPriceDiv1000()),
                    new MdxMember("summaKRub", Mesuares.Delivery.SumPriceDiv1000)
                )
                .Columns(new TypedMdxElement(
                            new MdxMeasureElement("summaKRub"),
                            new MdxMeasureElement("back")));
        }

        /// <summary>
        /// Columns pick measures by name as plain strings, so these names must equal the names the
        /// WITH members define; nothing checks this at compile time.
        /// </summary>
        public static void SalesQuery(IMdxBuilder builder)
        {
            builder.With(
                Mesuares.DeliverySumPrice,
                Mesuares.DeliveryWeight
            ).Columns(
                    new TypedMdxElement(
                            (MdxMeasureElement)"summaKRub",
                            (MdxMeasureElement)"weightT"));

        }

        public static void GrossProfitQuery(IMdxBuilder builder)
        {
            builder.With(
                Mesuares.GrossProfitSum()
            ).Columns(
                    new TypedMdxElement((MdxMeasureElement)"summaGross"));
        }

        /// <summary>
        /// Combines the two sales measures with gross profit, giving three columns per row in the
        /// order listed.
        /// </summary>
        public static void SalesByWeekQ(IMdxBuilder builder)
        {
            builder.With(
                Mesuares.DeliverySumPrice,
                Mesuares.DeliveryWeight,
                Mesuares.GrossProfitSum()
            ).Columns(
                    new TypedMdxElement(
                            new MdxMeasureElement("summaKRub"),
                            new MdxMeasureElement("weightT"),
                            new MdxMeasureElement("summaGross")));
        }

        /// <summary>
        /// Only the monthly returns member is defined, and its single column is "sum".
        /// </summary>
        public static void ReasonReturnsTotal(IMdxBuilder builder)
        {

            builder
                .With(Returns.SumPriceByMonth(MdxHelper.GetMonthOffset("[Dates].[Date]", 29, 0)))
                .Columns(new TypedMdxElement((MdxMeasureElement)"sum"));

        }


        /// <summary>
        /// Top5Set is built with Generate over the given range listed twice. For each date's
        /// current member it crosses the return cause names and ids, drops empty tuples by
        /// Mesuares.Sum() and keeps the top 5 by that measure. FaceData then uses this set as its
        /// rows.
        /// </summary>
        public static void ReasonReturns(IMdxBuilder builder, MdxRangeElement dateRange)
        {
            builder
                .With(
                        new MdxMember("back",
                            Returns.SumPrice())
                        ,
                        Returns.SumPriceByMonth(MdxHelper.GetMonthOffset("[Dates].[Date]", 29, 0)),
                        new MdxSet(
                            "Top5Set",
                                new MdxGenerateElement(
                                     new TypedMdxElement(dateRange, dateRange),
                                         new MdxTopCountElement(
                                             new MdxNonempty(
                                                 new TypedMdxElement(
                                                 new TypedMdxElement(new MdxMultiplyElements(
                                                                     new MdxHierarchy("[Dates].[Date]").CurrentMember(),
                                                                     new MdxHierarchy("[Ent Cause Return].[Name].[Name]").Members(),
                                                                     new MdxHierarchy("[Ent Cause Return].[Id].[id]").Members()))),
                                                 Mesuares.Sum()),
                                             5, Mesuares.Sum()))))

                .Columns(new TypedMdxElement((MdxMeasureElement)"sum"));
        }
    }

}
