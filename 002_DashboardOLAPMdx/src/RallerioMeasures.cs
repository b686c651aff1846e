/*
 * Holds fixed MDX member and hierarchy names for the OLAP cube as string constants and static
 * dictionaries. GoodsType maps integer codes 1 to 3 to goods-type member names. The private
 * DatesHierarchiesMap gives the date hierarchy name for each of the eight shown PeriodType values.
 * PeriodTypeMesuareName is the only access to that map; RallerioMdxHelper.GetMdxDateRange uses it
 * to choose the hierarchy for a date range element. Both dictionaries are static fields that are
 * not readonly, so reassigning them changes the result for every caller.
 */
namespace Dashboard.OLAP.Mdx
{
    #region

    using System.Collections.Generic;
    using global::OLAP.Mdx.Common;

    #endregion

    /// <summary>
    /// Класс мер
    /// </summary>
    public class RallerioMeasures
    {
        /// <summary>
        /// дата обоснования доплаты
        /// </summary>
        public const string DateCompensation = "[Ent Change Balance].[Date Compensation]";

        /// <summary>
        /// Дата изменения баланса
        /// </summary>
        public const string ChangeBalanceDate = "[Ent Change Balance].[Date]";

        /// <summary>
        /// Имя причины возвратной
        /// </summary>
        public const string UnrealizedProducts = "[Ent Cause Return].[Name].&[*Нереализованная пр-ция]";

        #region Словари мерностей

        /// <summary>
        /// Вид номенклатуры
        /// </summary>
        public static Dictionary<int, string> GoodsType = new Dictionary<int, string>
                                                          {
                                                              {
                                                                  1, "[Ent Goods].[Goods Type Name].&[Другое]"
                                                              },
                                                              {
                                                                  2, "[Ent Goods].[Goods Type Name].&[Продукция Allerel]"
                                                              },
                                                              {
                                                                  3,
                                                                  "[Ent Goods].[Goods Type Name].&[Коммерческий продукт]"
                                                              }
                                                          };

        /// <summary>
        /// Мэппинг периода к иерархии дат в OLAP
        /// </summary>
        private static Dictionary<PeriodType, string> DatesHierarchiesMap = new Dictionary<PeriodType, string>
                                                                                {
                                                                                    {
                                                                                        PeriodType.Day,
                                                                                        "[Dates].[Date]"
                                                                                    },
                                                                                    {
                                                                                        PeriodType.ProductionWeek,
                                                                                        "[Dates].[Pr Week]"
                                                                                    },
                                                                                    {
                                                                                        PeriodType.Month,
                                                                                        "[Dates].[Cal Month]"
                                                                                    },
                                                                                    {
                                                                                        PeriodType.ProductionMonth,
                                                                                        "[Dates].[Pr Month]"
                                                                                    },
                                                                                    {
                                                                                        PeriodType.Quarter,
                                                                                        "[Dates].[Quartal]"
                                                                                    },
                                                                                    {
                                                                                        PeriodType.HalfYear,
                                                                                        "[Dates].[Half Year]"
                                                                                    },
                                                                                    {
                                                                                        PeriodType.Year,
                                                                                        "[Dates].[Year]"
                                                                                    },
                                                                                    {
                                                                                        PeriodType.FourWeekPeriod,
                                                                                        "[Dates].[Fw Month]"
                                                                                    }
                                                                                };

        #endregion

        /// <summary>
        /// The period type mesuare name.
        /// </summary>
        /// <param name="periodType">
        /// The period type.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string PeriodTypeMesuareName(PeriodType periodType)
        {
            // Plain indexer lookup: a PeriodType without an entry throws KeyNotFoundException
            // instead of returning null. For example, PeriodType.Quarter returns
            // "[Dates].[Quartal]".
            return DatesHierarchiesMap[periodType];
        }
    }
}
