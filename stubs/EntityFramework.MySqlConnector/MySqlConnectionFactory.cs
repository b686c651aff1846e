// Stand-in: the connection factory of an EF 6 provider for MariaDB/MySQL (no such provider is served).
// Set as entityFramework/defaultConnectionFactory, so a context built from a plain connection string
// (DashboardDB.Create) connects through MySqlConnector.
using System.Data.Common;
using System.Data.Entity.Infrastructure;
using MySqlConnector;

namespace EntityFramework.MySqlConnector
{
    /// <summary>
    /// Создаёт соединения MySqlConnector для контекстов EF, получивших строку подключения.
    /// </summary>
    public class MySqlConnectionFactory : IDbConnectionFactory
    {
        /// <summary>
        /// Соединение по строке подключения.
        /// </summary>
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new MySqlConnection(nameOrConnectionString);
        }
    }
}
