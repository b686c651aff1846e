/*
 * Static table of delay categories. Each entry pairs a caption, a day value, a color name and a
 * DelayCategory. Entries run in ascending value order, 0, 7, 14, 21 and 28, then a much larger
 * last value, with one entry per category.
 */
namespace Dashboard.DB.Models.Reports
{
    public class GrenceColor
    {
        public string name { get; set; }
        public int value { get; set; }
        public string color { get; set; }
        public DelayCategory DelayCategory { get; set; }

        /// <summary>
        /// One static array is shared by every caller, and its entries are mutable objects, so an
        /// edit is visible across the process.
        /// </summary>
        public static GrenceColor[] GrenceColors =
        {
                new GrenceColor()
                {
                    // Captions and colors are ordered from the on-time green entry through to the
                    // longest delay.
                    name = "Без просрочки",
                    value = 0,
                    color = "green",
                    DelayCategory = DelayCategory.InTime
                },
                new GrenceColor()
                {
                    name = "Не более 7 дней",
                    value = 7,
                    color = "blue",
                    DelayCategory = DelayCategory.Less7Days
                },
                new GrenceColor()
                {
                    name = "От 8 до 14 дней",
                    value = 14,
                    color = "aqua",
                    DelayCategory = DelayCategory.for8to14Days
                },
                new GrenceColor()
                {
                    name = "От 15 до 21 дней",
                    value = 21,
                    color = "yellow",
                    DelayCategory = DelayCategory.for15to21Days
                },
                new GrenceColor()
                {
                    name = "От 22 до 28 дней",
                    value = 28,
                    color = "orange",
                    DelayCategory = DelayCategory.for22to28Days
                },
                new GrenceColor()
                {
                    name = "От 29 дней",
                    value = 10000000,
                    color = "fuchsia",
                    DelayCategory = DelayCategory.More29Days
                }
        };
            
    }
}
