/*
 * Reads two on/off switches from the application settings; each is true only when its setting is
 * exactly the lowercase string "true".
 */
using System.Configuration;
using Dashboard.DB.Models;

namespace Dashboard.Helpers
{
    public class EntityByAccess
    {
        #region Access

        static bool AllUserLayers()
        {
            return ConfigurationManager.AppSettings["AllUserLayers"] == "true";
        }

        public static bool WebAuth()
        {
            return ConfigurationManager.AppSettings["WebAuth"] == "true";
        }

        #endregion
    }
}
