using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.Mdx;
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;
using ServicesExt;
using Dashboard.DB.Models;
using Core.Web;
using NLog;
using MdxHierarchy = OLAP.Mdx.MdxElements.MdxHierarchy;

namespace Dashboard.DAL
{
    public class IndicatorsFactMdxBuilder : MdxSecurityDecorator
    {
        private static Logger logger = LogManager.GetLogger(typeof(IndicatorsFactMdxBuilder).Name);

        public IndicatorsFactMdxBuilder(string currentUserName, IMdxBuilder builder) : base(currentUserName, builder)
        {
        }

        /// <summary>
        /// Sets cube, calculated members, measure columns and the month slicer; rows are added by
        /// the caller.
        /// </summary>
        public static void CreateIndicatorFactsQuery(
            IMdxBuilder builder, DateTime month, IndicatorsByPeriodRpt[] indicatorsByPeriodRpts)
        {
            // Column names are the lower-cased measure name plus "field", matching the names given
            // to the calculated members; only indicators with both a measure name and a goods type
            // get a calculated member and so a column.
            IEnumerable<MdxMeasureElement> measures = indicatorsByPeriodRpts.Where(i => i.measureName != null && i.goodsType_id != null).Select(el => new MdxMeasureElement(
                el.measureName.ToLower() + "field")
            );

            MdxMember[] membrs = indicatorsByPeriodRpts.Where(i => i.measureName != null && i.goodsType_id != null).Select(
                el => GetIndicatorMeasureElement(el.measureName, el.goodsType_id.Value)
            ).ToArray();

            var mothElemnt = MdxHelper.GetWhereDateRangeProductionMonth(month);


            builder.Cube("Dashboard")
                .With(membrs)
                .Columns(new TypedMdxElement(measures))
                .Where(new[] { mothElemnt });
        }

        /// <summary>
        /// Builds the full query with one row per employee, where each row is the value key of
        /// hierarchy value; NON EMPTY drops employees with no data.
        /// </summary>
        public static string GetFactsMdxQuery(
            // логины сотрудников, для которых считать показатели. key=divisionName, value=userLogin
            Dictionary<string, string> employees,
            // месяц
            DateTime month,
            // сами показатели
            IndicatorsByPeriodRpt[] indicatorsByPeriodRpts)
        {
            try
            {
                IMdxBuilder builder = InjectionHelper.Resolve<IMdxBuilderFactory>().Create();

                CreateIndicatorFactsQuery(builder, month, indicatorsByPeriodRpts);

                IEnumerable<MdxValueElement> rowElements =
                    employees.Select(el => new MdxHierarchy(el.Value).Value(el.Key));

                builder.Rows(
                    new MdxNonEmpty(
                        new TypedMdxElement(rowElements)
                   )
                );

                return builder.Build();
            }
            catch (Exception ex)
            {
                // Logs with the month and rethrows, so callers still see the original exception.
                NLogExt.WebError(logger, String.Format("GetMdxQuery month={0} ",  month), ex);
                throw;
            }
        }

        /// <summary>
        /// Создает меру с именем и значением для сумм по заданному id-шнику типа товара
        /// </summary>
        /// <param name="name">имя меры</param>
        /// <param name="type">id-шник нам типа товара</param>
        private static MdxMember GetIndicatorMeasureElement(string name, int type)
        {
            return new MdxMember(
                name.ToLower() + "field",
                GetIndicatorSumFunction(name, type)
            );
        }

        /// <summary>
        /// Создает часть секции WHTH - вычисление суммы для значения в указанной мере
        /// </summary>
        /// <param name="name">название меры</param>
        /// <param name="type">id-шник типа товара</param>
        /// <returns>Sum - с меры, если для всех типов товара, Sum по иерархии - если для конкретного id типа товара</returns>
        private static IMdxElement GetIndicatorSumFunction(string name, int type)
        {
            // Type 0 means all goods types, so the measure is used as is; any other id must be a
            // key in the GoodsType lookup.
            if (type == 0)
            {
                return new MdxMeasureElement(name);
            }
            else
            {
                return new MdxSum(
                    new MdxHierarchy(RallerioMeasures.GoodsType[type]),
                    (MdxMeasureElement) name
                );
            }
        }

    }
}
