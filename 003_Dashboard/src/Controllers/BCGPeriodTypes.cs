using System.Linq;
using System.Web.Mvc;
using Dashboard.OLAP.Mdx;

namespace Dashboard.Controllers
{
    public partial class BCGController
    {
        /// <summary>
        /// Типы периода, для которых есть предыдущий период (GetPrevRange), по названию.
        /// </summary>
        private static SelectList GetPeriodTypes()
        {
            return new SelectList(PeriodsManager.PreviousDatesFunc.Keys
                .Select(v => new { Text = PeriodsManager.PeriodNames[v], Value = (int)v })
                .OrderBy(el => el.Text), "Value", "Text");
        }
    }
}
