/*
 * Declares a provider contract that returns sales facts from OLAP for one month and a set of
 * indicators-by-period rows.
 */
using DashboardModels.Models;
using DashboardModels.Models.KPI;
using Dashboard.DB;
using Dashboard.DB.Models;
using LinqExtIn;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using SystemExt;
using System.Data.SqlClient;

namespace Dashboard.BusinessLogic
{
    public interface IKPIDataProvider
    {
        IEnumerable<SalesFactInfo> GetFactsFromOlap(DateTime month, IndicatorsByPeriodRpt[] indicatorsByPeriodRpts);
    }
}
