// Stand-in for Kendo.Mvc (not served here): binds a DataSourceRequest from the parameters a Kendo grid sends
// (page, pageSize, sort "name-asc~id-desc", filter "name~contains~'abc'~and~id~gt~3").
using System.Web.Mvc;

namespace Kendo.Mvc.UI
{
    /// <summary>
    /// Marks an action parameter to be bound from the grid's request parameters.
    /// </summary>
    public class DataSourceRequestAttribute : CustomModelBinderAttribute
    {
        /// <summary>
        /// The binder of DataSourceRequest.
        /// </summary>
        public override IModelBinder GetBinder()
        {
            return new DataSourceRequestModelBinder();
        }
    }

    /// <summary>
    /// Reads page, pageSize, sort and filter; gives null when the request holds none of them.
    /// </summary>
    internal class DataSourceRequestModelBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var page = Value(bindingContext, "page");
            var pageSize = Value(bindingContext, "pageSize");
            var sort = Value(bindingContext, "sort");
            var filter = Value(bindingContext, "filter");
            if (page == null && pageSize == null && sort == null && filter == null)
            {
                return null;
            }

            var request = new DataSourceRequest();
            int number;
            if (int.TryParse(page, out number))
            {
                request.Page = number;
            }
            if (int.TryParse(pageSize, out number))
            {
                request.PageSize = number;
            }
            request.Sorts = RequestParser.ParseSorts(sort);
            request.Filter = RequestParser.ParseFilter(filter);
            return request;
        }

        private static string Value(ModelBindingContext bindingContext, string key)
        {
            var result = bindingContext.ValueProvider.GetValue(key);
            return result == null ? null : result.AttemptedValue;
        }
    }
}
