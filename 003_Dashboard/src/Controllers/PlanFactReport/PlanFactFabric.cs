/*
 * Chooses the getter from displayVariant.needDataType: both plans and facts, facts only, or plans
 * only.
 */
namespace Dashboard.Controllers.PlanFactReport
{
    // Реализация для кэнелдарных месяцев : Фабрика . 

    public class PlanFactFabric
    {
        public static BasePlanFactGetter GetPlanFactGetter(DisplayVariant displayVariant)
        {
            switch (displayVariant.needDataType)
            {
                case NeedDataType.PlansAndFacts:
                    return new PlanFactGetter();
                case NeedDataType.Facts:
                    return new FactGetter();
                case NeedDataType.Plans:
                    return new PlanGetter();
                // Any other data type returns null, so callers must check the result before use.
                default:
                    return null;
            }
        }
    }
}
