// Stand-in for Microsoft.Owin, Microsoft.Owin.Host.SystemWeb and Microsoft.AspNet.Identity.Owin (not served here; there is no
// OWIN host): a per-request bag kept in HttpContext.Items, and user managers created in it by a factory registered at start-up.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Owin;

namespace Microsoft.Owin
{
    /// <summary>
    /// Objects that live as long as one request.
    /// </summary>
    public interface IOwinContext
    {
        /// <summary>
        /// The object under the key, or default.
        /// </summary>
        T Get<T>(string key);

        /// <summary>
        /// Keeps the object under the key.
        /// </summary>
        IOwinContext Set<T>(string key, T value);
    }

    /// <summary>
    /// A dictionary of objects for one request.
    /// </summary>
    public class OwinContext : IOwinContext
    {
        private readonly Dictionary<string, object> environment = new Dictionary<string, object>();

        /// <summary>
        /// The object under the key, or default.
        /// </summary>
        public T Get<T>(string key)
        {
            object value;
            return environment.TryGetValue(key, out value) ? (T)value : default(T);
        }

        /// <summary>
        /// Keeps the object under the key.
        /// </summary>
        public IOwinContext Set<T>(string key, T value)
        {
            environment[key] = value;
            return this;
        }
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
        public static IOwinContext GetOwinContext(this HttpContext context)
        {
            var owinContext = context.Items[typeof(IOwinContext)] as IOwinContext;
            if (owinContext == null)
            {
                owinContext = new OwinContext();
                context.Items[typeof(IOwinContext)] = owinContext;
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
        private static readonly ConcurrentDictionary<Type, Func<object>> Factories = new ConcurrentDictionary<Type, Func<object>>();

        /// <summary>
        /// Registers, once at start-up, how a request's T is made (as app.CreatePerOwinContext does under OWIN).
        /// </summary>
        public static void CreatePerOwinContext<T>(Func<T> createCallback) where T : class
        {
            Factories[typeof(T)] = createCallback;
        }

        /// <summary>
        /// The request's user manager, made by the registered factory on first use; null when none is registered.
        /// </summary>
        public static TManager GetUserManager<TManager>(this IOwinContext context) where TManager : class
        {
            var key = typeof(TManager).FullName;
            var manager = context.Get<TManager>(key);
            Func<object> create;
            if (manager == null && Factories.TryGetValue(typeof(TManager), out create))
            {
                manager = (TManager)create();
                context.Set(key, manager);
            }
            return manager;
        }
    }
}
