/*
 * Holds a BCG matrix report's inputs as plain strings: the date range, the indicator, the growth
 * and share thresholds for the matrix, details of the source data and a comment for each of the
 * four quadrants.
 */
using System.Web;

namespace Dashboard.Models
{
    public class BCGReportInfo
    {
        public string beginDate { get; set; }
        public string endDate { get; set; }
        public string indicatorId { get; set; }
        public string growthForMatrixThreshold { get; set; }
        public string partForMatrixThreshold { get; set; }
        public string initialDataDetails { get; set; }
        public string difficultChildrenComment { get; set; }
        public string starsComment { get; set; }
        public string cowsComment { get; set; }
        public string dogsComment { get; set; }
        /// <summary>
        /// Nullable, unlike classificationId, so this value can be absent.
        /// </summary>
        public int? reportId { get; set; }
        public int classificationId { get; set; }
    }
}
