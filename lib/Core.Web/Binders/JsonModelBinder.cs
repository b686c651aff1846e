using System.IO;
using System.Web.Mvc;
using Newtonsoft.Json;

namespace Core.Web.Binders
{
    /// <summary>
    /// Привязка параметра действия из JSON: из поля запроса с именем параметра, а без него - из тела
    /// запроса.
    /// </summary>
    public class JsonModelBinder : IModelBinder
    {
        /// <summary>
        /// Объект типа параметра или null, если JSON не передан.
        /// </summary>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var value = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
            string json;
            if (value != null)
            {
                json = value.AttemptedValue;
            }
            else
            {
                var input = controllerContext.HttpContext.Request.InputStream;
                input.Position = 0;
                json = new StreamReader(input).ReadToEnd();
            }
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject(json, bindingContext.ModelType);
        }
    }
}
