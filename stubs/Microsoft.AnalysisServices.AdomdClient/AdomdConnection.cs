// Stand-in: AdomdConnection and AdomdCommand of Microsoft.AnalysisServices.AdomdClient (its net472 build can't run
// under Mono, and there is no Analysis Services here). The connection string is a MySqlConnector one pointing at
// the MariaDB database that holds the cube's tables; ExecuteCellSet evaluates the MDX there (Server/MdxQuery).
using System;
using Microsoft.AnalysisServices.AdomdClient.Server;
using MySqlConnector;

namespace Microsoft.AnalysisServices.AdomdClient
{
    /// <summary>
    /// Соединение с кубом: соединение MySqlConnector с базой таблиц куба.
    /// </summary>
    public sealed class AdomdConnection : IDisposable
    {
        private readonly MySqlConnection _connection;

        /// <summary>
        /// Соединение по строке подключения к базе MariaDB.
        /// </summary>
        public AdomdConnection(string connectionString)
        {
            _connection = new MySqlConnection(connectionString);
        }

        /// <summary>
        /// Имя базы (каталога) из строки подключения.
        /// </summary>
        public string Database
        {
            get { return new MySqlConnectionStringBuilder(_connection.ConnectionString).Database; }
        }

        /// <summary>
        /// Открывает соединение.
        /// </summary>
        public void Open()
        {
            _connection.Open();
        }

        /// <summary>
        /// Команда этого соединения.
        /// </summary>
        public AdomdCommand CreateCommand()
        {
            return new AdomdCommand(_connection);
        }

        /// <summary>
        /// Закрывает соединение.
        /// </summary>
        public void Dispose()
        {
            _connection.Dispose();
        }
    }

    /// <summary>
    /// Команда MDX.
    /// </summary>
    public sealed class AdomdCommand
    {
        private readonly MySqlConnection _connection;

        internal AdomdCommand(MySqlConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// Текст запроса MDX.
        /// </summary>
        public string CommandText { get; set; }

        /// <summary>
        /// Выполняет запрос: оси и ячейки.
        /// </summary>
        public CellSet ExecuteCellSet()
        {
            return new MdxQuery(CommandText, Cube.Get(_connection)).Execute();
        }
    }
}
