/*
 * Holds the fixed list of display variants for the plan-fact report, built the first time it is
 * read and kept in a static field afterwards.
 */
namespace Dashboard.Constants
{
    public class Const
    {
        #region Plan-Fact
        private static Controllers.PlanFactReport.DisplayVariant[] _displayVariants = null;

        /// <summary>
        /// Доступные варианты отображения
        /// </summary>
        public static Controllers.PlanFactReport.DisplayVariant[] DisplayVariants
        {
            get
            {
                // The ?? assignment builds the array only while the field is null, so later reads
                // return the same array instance, and any change a caller makes to it is seen by
                // everyone. Ids run from 1 to 6; variant 1 needs only facts, variant 2 only plans,
                // and variants 3 to 6 need both, since they compare plans against facts.
                return _displayVariants ?? (_displayVariants = new[]
                      {
                          new Controllers.PlanFactReport.DisplayVariant {id = 1, name = "Факт", needDataType = Controllers.PlanFactReport.NeedDataType.Facts},
                          new Controllers.PlanFactReport.DisplayVariant {id = 2, name = "План", needDataType = Controllers.PlanFactReport.NeedDataType.Plans},
                          new Controllers.PlanFactReport.DisplayVariant {id = 3, name = "Отклонение факта от плана", needDataType = Controllers.PlanFactReport.NeedDataType.PlansAndFacts},
                          new Controllers.PlanFactReport.DisplayVariant {id = 4, name = "Процент выполнения плана", needDataType = Controllers.PlanFactReport.NeedDataType.PlansAndFacts},
                          new Controllers.PlanFactReport.DisplayVariant {id = 5, name = "Факт и план", needDataType = Controllers.PlanFactReport.NeedDataType.PlansAndFacts},
                          new Controllers.PlanFactReport.DisplayVariant {id = 6, name = "Процент выполнения плана (рейтинг)", needDataType = Controllers.PlanFactReport.NeedDataType.PlansAndFacts},
                      });
            }
        }
        #endregion
    }
}
