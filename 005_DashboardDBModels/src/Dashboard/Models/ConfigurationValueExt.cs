/*
 * Reads dashboard configuration values from the ConfigurationValues set of DashboardDB, keyed by
 * ConfigurationFields, and turns them into strings, integers or calendar hour strings. The
 * string-returning helpers and the deadline parser look the field up through Get, so a field with
 * no row or more than one row ends in ArgumentException.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Dashboard.DB;
using Dashboard.DB.Models;

namespace Dashboard.Models
{
    public static class ConfigurationValueExt
    {
        public static string ConfigurationValue(this DashboardDB reactiveDb, ConfigurationFields parametr)
        {
            return Get(reactiveDb.ConfigurationValues, parametr).value;
        }

        public static ConfigurationValue Get(this DbSet<ConfigurationValue> configurationValues, ConfigurationFields parametr)
        {
            try
            {
                // Single throws both when no row matches and when several rows match. Either case
                // becomes ArgumentException, with the original exception formatted into the
                // message text rather than attached as the inner exception.
                return configurationValues.Single(el => el.field == parametr);
            }
            catch (Exception e)
            {
                throw new ArgumentException(string.Format("Параметр {0} не был найден. Ошибка {1}", parametr, e));
            }
        }

        public static Int32 GetDeadLineForCalculateSalary(DashboardDB db)
        {
            // Int32.Parse throws FormatException when the stored value is not a whole number.
            return Int32.Parse(ConfigurationValue(db, ConfigurationFields.DeadLineForCalculateSalary));
        }

        /// <summary>
        /// Turns a stored hour into an "HH:00" string: "24" becomes "00:00", "9" becomes "09:00",
        /// and "13" stays "13:00".
        /// </summary>
        public static string WorkTimeForCalendar(this DashboardDB reactiveDb, ConfigurationFields WorkTime)
        {
            var hour = ConfigurationValue(reactiveDb, WorkTime);
            if (hour == "24")
            {
                hour = "00";
            }
            return string.Format("{0}:00", hour.Length == 1 ? "0" + hour : hour);
        }

        public static int ToInt32(this ConfigurationValue configurationValue)
        {
            // Convert.ToInt32 returns 0 for a null value and throws FormatException for
            // non-numeric text.
            return Convert.ToInt32(configurationValue.value);
        }
    }
}
