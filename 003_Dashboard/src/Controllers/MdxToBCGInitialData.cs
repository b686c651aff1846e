/*
 * Builds an MDX query that compares a measure's rounded sum over a current and a previous date
 * range, and turns the returned cell set into a list of rows for BCG analysis. The constructor
 * fixes both ranges and the classification. BuildQuery has to run before MemberSum can be used,
 * because MemberSum reads the measure that BuildQuery stores in a field. Rows come from the
 * children of the classification's id and name hierarchies. The columns are the current sum and
 * its relative change against the previous sum. ToBCGInitialData then reads each row tuple's id
 * and name members and the two column cells.
 */
using System;
using System.Collections.Generic;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.Mdx;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Models;
using DB = Dashboard.DB.Models;
using Microsoft.AnalysisServices.AdomdClient;
using SystemExt;
using ServicesExt;
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;

namespace Dashboard.Controllers
{
    internal class MdxToBCGInitialData
    {
        private readonly Range<DateTime> _curRange;
        private readonly Range<DateTime> _prevRange;
        private string _measure;
        private ClassificationType _classification;

        public MdxToBCGInitialData(Range<DateTime> curRange, Range<DateTime> prevRange, int classification)
        {
            _curRange = curRange;
            _prevRange = prevRange;
            // The int is cast straight to the enum with no range check, so the value must have
            // entries in both Classification.IdByType and Classification.NameByType for BuildQuery
            // to work.
            _classification = (ClassificationType)classification;
        }

        public string BuildQuery(string measure)
        {
            // Kept in a field because MemberSum, called inside the With chain below, reads
            // _measure instead of taking it as an argument.
            _measure = measure;

            var mdxBuilderFactory = InjectionHelper.Resolve<IMdxBuilderFactory>();
            var mdxBuilder = mdxBuilderFactory.Create();
            var hierarchiesMap = InjectionHelper.Resolve<IHierarchiesMap>();

            // The "prev" and "this" members are defined before diffMember, which refers to both of
            // them by name.
            mdxBuilder
                .With(
                     MemberSum("prev", _prevRange),
                     MemberSum("this", _curRange),
                     DiffMember("diffMember", "this", "prev")
                )
                .Cube("Dashboard")
                .Columns(
                    new TypedMdxElement
                        (
                            (MdxMeasureElement)"this",
                            (MdxMeasureElement)"diffMember"
                        )
                )
                .Rows(
                    new MdxNonEmpty
                    (
                        new UnionMdxElement(
                            new MdxHierarchy(hierarchiesMap.Map(Classification.IdByType[_classification])).Children(),
                            new MdxHierarchy(hierarchiesMap.Map(Classification.NameByType[_classification])).Children()
                        )
                    )
                );
             return mdxBuilder.Build();
        }

        /// <summary>
        /// Relative change: with this = 120 and prev = 100, the result is (120 - 100) / 100 = 0.2,
        /// which is later read as GrowthTempo.
        /// </summary>
        private static MdxMember DiffMember(string differenceMemberName, string thisMemeberName, string prevMemeberName)
        {
            return new MdxMember(
                differenceMemberName,
                new MdxDivide(
                    new MdxSubtraction(
                        new MdxMeasureElement(thisMemeberName),
                        new MdxMeasureElement(prevMemeberName)
                    ),
                    new MdxMeasureElement(prevMemeberName)
                )
            );
        }

        /// <summary>
        /// Sums the measure over the range on the "Date" dimension and rounds the sum to two
        /// decimals, so 10.456 becomes 10.46.
        /// </summary>
        private MdxMember MemberSum(string memberName, Range<DateTime> range)
        {
            return new MdxMember(
                memberName,
                    new MdxRound(
                        new MdxSum(
                            MdxHelper.GetMdxDateRange("Date", range),
                            (MdxMeasureElement)_measure
                        ),
                        2
                    )
            );
        }
        public List<InitialDatasWeb> ToBCGInitialData(CellSet cs)
        {
            // Only a result with a column axis and a row axis is read; any other shape gives an
            // empty list instead of an error.
            if (cs.Axes.Count != 2)
            {
                return new List<InitialDatasWeb>();
            }

            var tuples = cs.Axes[1].Set.Tuples;
            var initialDatas = new List<InitialDatasWeb>();
            for (var i = 0; i < tuples.Count; i++)
            {
                // The caption goes to int.Parse below, so any row whose caption is not "Unknown"
                // must hold a number, or a FormatException is thrown.
                var idClassification = tuples[i].Members[0].Caption.Replace("\"", "'");
                if (idClassification == "Unknown")
                {
                    //отбрасываем неклассифицированные
                    continue;
                }
                var initialData = new InitialDatasWeb
                {
                    classificationType = int.Parse(idClassification),
                    Brand = tuples[i].Members[1].Caption.Replace("\"", "'"),
                    IndicatorValue = cs.ToNullableDecimal(i, 0),
                    GrowthTempo = cs.ToNullableDecimal(i, 1),
                    Checked = true
                };
                initialDatas.Add(initialData);
            }

            return initialDatas;
        }
    }
}
