/*
 * Implements the debitor selector for the OLAP source type. Its method ignores all four dates and
 * returns an empty string.
 */
using System;
using OLAP.Mdx;
using Microsoft.AnalysisServices.AdomdClient;
using SystemExt;

namespace Dashboard.OLAP.DAL.DebitoreDataSelector
{
    public class DebitoreDataSelectorOLAP : IDebitoreDataSelector
    {
        public string GetDebitoreJson(DateTime firstDayOfQuarterPrevYear, DateTime lastDayOfQuarterPrevYear, DateTime firstDayOfQuarter, DateTime lastDayOfQuarter)
        {
            return "";
        }
    }
}
