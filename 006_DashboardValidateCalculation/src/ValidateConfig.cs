/*
 * Holds an array of indicator names and an array of source names as settable properties.
 */
namespace Dashboard.ValidateCalculation
{
    public class ValidateConfig
    {
        public string[] Indicators
        {
            get;
            set;
        }

        public string[] Sources
        {
            get;
            set;
        }
    }
}
