/*
 * Fills an IMdxBuilder with calculated members and column measures for two reports. DebitoreByDays
 * defines averages of four debt measures over a date window and selects nine columns. ReportDays
 * defines delivery members, picks base columns by data part, then adds gross profit members from
 * either actual or plan measures depending on the accounting mode, and sets the columns last. The
 * calendar branch also appends to the column list, so it has to run before Columns is called.
 */
using Dashboard.OLAP.DAL.FaceInRoleData;
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;
using OLAP.Mdx.MdxElementsExt;
using System.Collections.Generic;

namespace Dashboard.OLAP.DAL.SaleIndicatorsSelector
{
    internal class GrossProfitSelector
    {
        /// <summary>
        /// Data part values: 1 selects the common delivery columns, 2 the accumulated security
        /// columns and null both; any other value selects neither list.
        /// </summary>
        private const int SECURITY_DATAPART = 2;
        private const int COMMON_DATAPART = 1;        

        private MonthAccounting _monthAccounting;
        private bool _isCalendarMonthAccounting;
        private int? _DataPart;

        public GrossProfitSelector(MonthAccounting monthAccounting, bool isCalendarMonthAccounting, int? dataPart)
        {
            _monthAccounting = monthAccounting;
            _isCalendarMonthAccounting = isCalendarMonthAccounting;
            _DataPart = dataPart;
        }

        public void DebitoreByDays(IMdxBuilder mdxBuilder)
        {
            // The averaging window is whatever MdxHelper.GetMonthOffset yields for [Dates].[Date]
            // with arguments 29 and 0. Each Average member applies MdxAvg over that window to one
            // base measure.
            var dayKoefPeriod = MdxHelper.GetMonthOffset("[Dates].[Date]", 29, 0);

            mdxBuilder.With(
                    new MdxMember("AverageFullDebitore", new MdxAvg(dayKoefPeriod, "Full Debitore")),
                    new MdxMember("AverageOwedDebitore", new MdxAvg(dayKoefPeriod, "Owed Debitore")),
                    new MdxMember("AveragePercentOwedDebitore", new MdxAvg(dayKoefPeriod, "PercentOwedDebitore")),
                    new MdxMember("AverageKoefDebitore", new MdxAvg(dayKoefPeriod, "KoefDebitore"))
                ).Columns(new TypedMdxElement(new List<MdxMeasureElement> { "Full Debitore", "AverageFullDebitore", "Owed Debitore", "AverageOwedDebitore", "PercentOwedDebitore",
                    "AveragePercentOwedDebitore", "KoefDebitore", "AverageKoefDebitore", "Owed Debitore More8 Days" }));

        }

        public void ReportDays(IMdxBuilder mdxBuilder)
        {
            string monthHierarchyName = _monthAccounting.HierarchyName;
            string monthMeasure = _monthAccounting.MonthMeasure;

            // The month hierarchy name and level come from MonthAccounting. The periods-to-date
            // set runs from the start of that level's period up to the current month member, and
            // only the calendar branch uses it.
            var currentMonthMember = new MdxHierarchy(string.Format("[Dates].[{0}]", monthHierarchyName)).CurrentMember();

            var currentPeriodsToDate = new MdxPeriodsToDate(new MdxHierarchy(string.Format("[Dates].[{0}].[{1}]", monthHierarchyName, monthMeasure)), currentMonthMember);


            var columns = GetCommonColumns();


            // delKg divides SumPrice by DeliveryCount, passing 0.0 as MdxDivide's third argument;
            // delRub and delCount alias SumPrice and DeliveryCount.
            mdxBuilder.With(
            new MdxMember("delKg", new MdxDivide("SumPrice", "DeliveryCount", 0.0)),
            new MdxMember("delRub", "SumPrice"),
            new MdxMember("delCount", "DeliveryCount"));

            // Both branches define profitPercent, profitAverPercent, grossProfitSum and
            // grossProfitSumAver. Calendar mode computes them from actual measures and the other
            // mode from plan measures, so references to these names work in either mode.
            if (_isCalendarMonthAccounting)
            {
                GetCalMonthBuilder(currentPeriodsToDate, columns, mdxBuilder);
            }
            else
            {
                GetPrMonthBuilder(mdxBuilder);
            }

            // Must come after the branch, because GetCalMonthBuilder appends to the same list.
            mdxBuilder.Columns(new TypedMdxElement(columns.ToArray()));
        }


        private List<MdxMeasureElement> GetCommonColumns()
        {
            List<MdxMeasureElement> commonColumns = new List<MdxMeasureElement>
            {
                "delRub",
                "delKg",
                "delCount"
            };

            List<MdxMeasureElement> securityMeasures = new List<MdxMeasureElement>
            {
                "delAccumFactRub",
                "delAccumFactKg",
                "grossProfitPlanSumAccum"
            };

            // Example: dataPart 2 yields delAccumFactRub, delAccumFactKg and
            // grossProfitPlanSumAccum; dataPart 3 yields an empty list.
            List<MdxMeasureElement> columns = new List<MdxMeasureElement>();
            if (_DataPart != null)
            {
                if (_DataPart == COMMON_DATAPART)
                {
                    columns.AddRange(commonColumns);
                }

                if (_DataPart == SECURITY_DATAPART)
                {
                    columns.AddRange(securityMeasures);
                }
            }
            else
            {
                columns.AddRange(commonColumns);
                columns.AddRange(securityMeasures);
            }

            return columns;
        }


        private void GetCalMonthBuilder(MdxPeriodsToDate mdxPeriodsToDate, List<MdxMeasureElement> columns, IMdxBuilder mdxBuilder)
        {
            mdxBuilder.With(
                    new MdxMember("profitPercent", Round.By2NextElement("grossProfitCoef")),
                    new MdxMember("profitAverPercent", Round.By2NextElement("grossProfitCoefAver")),

                    new MdxMember("grossProfitSum", "grossProfit"),
                    new MdxMember("grossProfitSumAver", "grossProfitAver"));

            // grossProfitSumAccum sums SumPrice minus Cost over the periods-to-date set.
            // prognozProfitSum applies Month.DayCountMultiply to grossProfitSumAver, which is
            // defined just above.
            mdxBuilder.With(
                    new MdxMember("grossProfitSumAccum", new MdxSum(mdxPeriodsToDate,
                        new MdxSubtraction("SumPrice", "Cost"))),
                    new MdxMember("prognozProfitSum", Month.DayCountMultiply("grossProfitSumAver"))
                );

            // prognozProfitSum is appended for every data part. Example: in calendar mode,
            // dataPart 1 ends with delRub, delKg, delCount, prognozProfitSum, while dataPart 2
            // ends with the three security measures, prognozProfitSum and grossProfitSumAccum.
            columns.AddRange(new MdxMeasureElement[] { "prognozProfitSum" });
            if (_DataPart == null || _DataPart == SECURITY_DATAPART)
            {
                columns.AddRange(new MdxMeasureElement[] { "grossProfitSumAccum" });
            }
        }

        /// <summary>
        /// Defines the same four member names from plan measures and adds no columns, so the list
        /// stays as GetCommonColumns built it.
        /// </summary>
        private void GetPrMonthBuilder(IMdxBuilder mdxBuilder)
        {
            mdxBuilder.With(
                new MdxMember("profitPercent", Round.By2NextElement("grossProfitPlanCoef")),
                new MdxMember("profitAverPercent", Round.By2NextElement("grossProfitPlanCoefAver")),

                new MdxMember("grossProfitSum", "grossProfitPlan"),
                new MdxMember("grossProfitSumAver", "grossProfitPlanAver"));
        }

    }
    
}
