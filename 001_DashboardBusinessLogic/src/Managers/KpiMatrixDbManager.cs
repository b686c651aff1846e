/*
 * Reads and copies monthly KPI matrix rows, limited to the variants of one position. The
 * constructor resolves that position's variant ids once. Every query then filters by month and
 * those ids and orders by indicator_id. CopyFromPrevMonth reads the previous month's rows through
 * the same filter and saves copies stamped with the current month.
 */
using System;
using System.Linq;
using Dashboard.DB;
using Dashboard.DB.Models.KPI;
using Dashboard.DB.Models.ModelExt;
using DashboardModels.Models.Extensions;
using SystemExt;

namespace Dashboard.BusinessLogic.Managers
{
    public class KpiMatrixDbManager
    {
        private DashboardDB db;
        private DateTime _month;
        /// <summary>
        /// Fixed at construction, so variants added for the position afterwards are not seen by
        /// this instance.
        /// </summary>
        private int[] _variantsIds;

        public KpiMatrixDbManager(DashboardDB db, DateTime month, int position_id)
        {
            this.db = db;
            _month = month;
            var variants = db.KpiVariants.GetVariants(position_id);
            _variantsIds = variants.Select(el => el.id).ToArray();
        }

        public DateTime Month
        {
            get { return _month; }
        }

        public IQueryable<KpiMatrix> GetKpiMatrix()
        {
            return GetKpiMatrix(_month);
        }

        public IQueryable<KpiMatrix> GetPrevKpiMatrix()
        {
            var date = _month.PrevProductionMonth();
            return GetKpiMatrix(date);
        }

        private IQueryable<KpiMatrix> GetKpiMatrix(DateTime date)
        {
            return
                db.KpiMatrix.ByMonth(date).
                    ByVariantsIds(_variantsIds).OrderBy(el => el.indicator_id);
        }

        /// <summary>
        /// Existing rows of the current month are neither checked nor removed, so each call adds a
        /// full set of copies and saves them at once.
        /// </summary>
        public void CopyFromPrevMonth()
        {
            // ToArray materializes the previous month before the new entities are built and added
            // to the same set.
            var rows =
                GetPrevKpiMatrix().ToArray().Select(
                    el =>
                    new KpiMatrix()
                        {
                            indicator_id = el.indicator_id,
                            month = Month,
                            variant_id = el.variant_id,
                            value = el.value
                        });


            db.KpiMatrix.AddRange(rows);
            db.SaveChanges();
        }
    }
}
