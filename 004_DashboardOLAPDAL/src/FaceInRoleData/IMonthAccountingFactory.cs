/*
 * Declares how a caller gets a MonthAccounting for a date and learns whether it is calendar-based.
 */
using System;

namespace Dashboard.OLAP.DAL.FaceInRoleData
{
    public interface IMonthAccountingFactory
    {
        MonthAccounting GetFaceInRoleData(DateTime? date = null);
        bool IsCalendarMonthAccounting();
    }
}
