/*
 * Reads app settings and the connection string from the application's config file through
 * ConfigurationManager. Each property parses its own value or falls back to a default.
 */
using System;
using System.Configuration;

namespace Dashboard
{
    public class Configuration : BusinessLogic.Interfaces.IConfigurationManager
    {
        public static bool IsBundleOptimize
        {
            get {
                bool val;
                // TryParse leaves val false when the key is missing or is not "true" or "false".
                bool.TryParse(ConfigurationManager.AppSettings["bundleOptimize"], out val);
                return val;
            }
        }

        int BusinessLogic.Interfaces.IConfigurationManager.MotivationCalcPeriod
        {
            get {
                string str = ConfigurationManager.AppSettings["MotivationCalcPeriod"];
                int intStr = 0;
                // A missing or non-numeric value gives 0. Because this is an explicit
                // implementation, it can be read only through the interface.
                Int32.TryParse(str, out intStr);
                return intStr;
            }
        }

        public static string DashboardConnection
        {
            get {
                // The indexer returns null for an unknown name, so a missing entry throws
                // NullReferenceException here.
                return ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
            }
        }

        public static bool TaskNotificationEnabled
        {
            get
            {
                // A missing key gives false, but text other than true or false throws
                // FormatException.
                return Convert.ToBoolean(ConfigurationManager.AppSettings["TaskNotificationEnabled"]);
            }
        }

        public static string NameCrm
        {
            get
            {
                // ?? replaces only a missing key; an empty value is returned unchanged.
                return ConfigurationManager.AppSettings["NameCrm"] ?? "Dashboard";
            }
        }

        public static string RootPassword
        {
            get
            {
                return ConfigurationManager.AppSettings["RootPassword"] ?? "<root-password>";
            }
        }
    }
}
