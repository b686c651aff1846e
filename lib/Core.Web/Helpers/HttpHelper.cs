using System.Web;

namespace Core.Web.Helpers
{
    /// <summary>
    /// Помощники ответа текущего запроса.
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// Ставит ответу код 400 (Bad Request).
        /// </summary>
        public static void SetBadRequestSatus()
        {
            HttpContext.Current.Response.StatusCode = 400;
            HttpContext.Current.Response.TrySkipIisCustomErrors = true;
        }
    }
}
