using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;
using MySqlConnector;
using Newtonsoft.Json.Linq;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Действие контроллера в запросе пользователя, со связями старта приложения (Global.asax).
    /// </summary>
    internal static class WebActions
    {
        // Mono вне веб-сервера: System.Web строит адреса и читает свои настройки от виртуального пути приложения ("/"
        // здесь), а запустившись, подменяет чтение конфигурации своим, без App.config тестов: прежнее возвращается.
        static WebActions()
        {
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            var own = configSystem.GetValue(null);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            FormsAuthentication.Initialize();
            configSystem.SetValue(null, own);
        }

        /// <summary>
        /// Пользователь с ролями.
        /// </summary>
        public static IPrincipal User(string name, params string[] roles)
        {
            return new GenericPrincipal(new GenericIdentity(name), roles);
        }

        /// <summary>
        /// Строка таблицы по INSERT с параметрами @p0...: id новой строки.
        /// </summary>
        public static int Insert(string sql, params object[] values)
        {
            using (var command = new MySqlCommand(sql, new MySqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString)))
            {
                command.Parameters.AddRange(values.Select((v, i) => new MySqlParameter("@p" + i, v)).ToArray());
                command.Connection.Open();
                command.ExecuteNonQuery();
                command.Connection.Close();
                return (int)command.LastInsertedId;
            }
        }

        /// <summary>
        /// JSON-ответ действия, как его получает страница.
        /// </summary>
        public static JToken Answer(ActionResult result)
        {
            return JToken.FromObject(((JsonResult)result).Data);
        }

        /// <summary>
        /// Строки ответа сетки (DataSourceResult.Data).
        /// </summary>
        public static JArray Rows(ActionResult result)
        {
            return (JArray)Answer(result)["Data"];
        }

        /// <summary>
        /// Действие в запросе пользователя user (с параметрами query). HttpContext.Current (из него менеджер пользователей
        /// и права берут пользователя) задан только на время действия: с ним Mono читает конфигурацию как у веб-приложения.
        /// </summary>
        public static ActionResult Act<T>(T controller, IPrincipal user, Func<T, ActionResult> action, string query = "") where T : Controller
        {
            MvcApplication.RegisterTypes();
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", query), new HttpResponse(new StringWriter())) { User = user };
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(context), new RouteData(), controller);
            controller.Url = new UrlHelper(controller.ControllerContext.RequestContext);
            HttpContext.Current = context;
            try
            {
                return action(controller);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}
