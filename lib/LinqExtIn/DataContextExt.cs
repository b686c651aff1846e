using System;
using System.Data.Entity;
using MySqlConnector;

namespace LinqExtIn
{
    /// <summary>
    /// Параметры запросов к базе (MySqlConnector).
    /// </summary>
    public static class DataContextExt
    {
        /// <summary>
        /// Параметр-дата.
        /// </summary>
        public static MySqlParameter GetSqlDateParametr(string name, DateTime value)
        {
            return new MySqlParameter(name, MySqlDbType.DateTime) { Value = value };
        }

        /// <summary>
        /// Параметр-дата для запроса контекста (Database.SqlQuery).
        /// </summary>
        public static MySqlParameter GetSqlDateParametr(this DbContext db, string name, DateTime value)
        {
            return GetSqlDateParametr(name, value);
        }

        /// <summary>
        /// Целочисленный параметр.
        /// </summary>
        public static MySqlParameter GetSqlIntParametr(string name, int value)
        {
            return new MySqlParameter(name, MySqlDbType.Int32) { Value = value };
        }
    }
}
