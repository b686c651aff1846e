/*
 * Factory-method pair for MonthByType: each creator returns a new instance of its own month
 * variant, so a caller picks calendar or production months by picking the creator.
 */
namespace Dashboard.Controllers.PlanFactReport
{
    public abstract class CreatorMonthByType
    {
        public abstract MonthByType Create();
    }

    public class CreateCalendarMonth : CreatorMonthByType
    {
        public override MonthByType Create()
        {
            return new CalendarMonth();
        }
    }

    public class CreateProductionMonth : CreatorMonthByType
    {
        public override MonthByType Create()
        {
            return new ProductionMonth();
        }
    }
}
