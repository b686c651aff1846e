// Stand-in for Microsoft.Owin, Microsoft.Owin.Host.SystemWeb and Microsoft.AspNet.Identity.Owin (not served here; there is no
// OWIN host): a per-request context kept in HttpContext.Items, and user managers made in it by a factory registered at start-up.
using System;
using System.Collections.Generic;
using Microsoft.Owin;

namespace Microsoft.Owin
{
    /// <summary>
    /// Objects that live as long as one request, by type.
    /// </summary>
    public class OwinContext
    {
        internal readonly Dictionary<Type, object> Objects = new Dictionary<Type, object>();
    }
}

namespace System.Web
{
    /// <summary>
    /// The OWIN context of a request.
    /// </summary>
    public static class HttpContextExtensions
    {
        /// <summary>
        /// The request's context, made on first use and kept in HttpContext.Items.
        /// </summary>
        public static OwinContext GetOwinContext(this HttpContext context)
        {
            var owinContext = context.Items[typeof(OwinContext)] as OwinContext;
            if (owinContext == null)
            {
                owinContext = new OwinContext();
                context.Items[typeof(OwinContext)] = owinContext;
            }
            return owinContext;
        }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    /// <summary>
    /// User managers per request.
    /// </summary>
    public static class OwinContextExtensions
    {
        private static readonly Dictionary<Type, Func<object>> Factories = new Dictionary<Type, Func<object>>();

        /// <summary>
        /// Registers, once at start-up, how a request's T is made (as app.CreatePerOwinContext does under OWIN).
        /// </summary>
        public static void CreatePerOwinContext<T>(Func<T> createCallback) where T : class
        {
            Factories[typeof(T)] = createCallback;
        }

        /// <summary>
        /// The request's user manager, made by the registered factory on first use.
        /// </summary>
        public static TManager GetUserManager<TManager>(this OwinContext context) where TManager : class
        {
            object manager;
            if (!context.Objects.TryGetValue(typeof(TManager), out manager))
            {
                manager = Factories[typeof(TManager)]();
                context.Objects.Add(typeof(TManager), manager);
            }
            return (TManager)manager;
        }
    }
}
