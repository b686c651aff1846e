/*
 * Plain field holder that pairs an employee's id, name and user name with decimal plan and fact
 * totals.
 */
using Dashboard.DB.Models;
using Dashboard.OLAP.DAL.Security;
using Dashboard.OLAP.Mdx;
using Microsoft.AnalysisServices.AdomdClient;
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;
using ServicesExt;
using SystemExt;
using SystemExt.Collections.Generic;

namespace Dashboard.Controllers.PlanFactReport
{
    public class PlanFactInfo
    {
        public int id;
        public string name;
        public string userName;
        public decimal plan;
        public decimal fact;
    }

}
