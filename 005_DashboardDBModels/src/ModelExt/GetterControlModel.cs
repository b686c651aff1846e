/*
 * Settings for a UI control: control id, title, controller and method names, read-only,
 * search-only and new-value flags, list size and extra CSS classes.
 */
namespace Dashboard.DB.Models.ModelExt
{
    public class GetterControlModel
    {
        public int id { get; set; }
        public string name { get; set; }
        public string ControlID { get; set; }
        public string title { get; set; }
        public string controllerName { get; set; }
        public string methodName { get; set; }
        public bool isReadOnly { get; set; }
        public bool onlySearch { get; set; }

        public bool allowNewValue { get; set; }

        public int countElementsList { get; set; }

        public string additionalCssClasses { get; set; }

    }
}
