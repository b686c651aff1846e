// Stand-in: the provider services of an EF 6 provider for MariaDB/MySQL (no such provider is served).
// Registered in config under the invariant name MySqlConnector; commands run through MySqlConnector.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using MySqlConnector;

namespace EntityFramework.MySqlConnector
{
    /// <summary>
    /// Провайдер EF 6 для MariaDB: манифест и команды по деревьям EF.
    /// </summary>
    public class MySqlProviderServices : DbProviderServices
    {
        /// <summary>
        /// Экземпляр, который EF берёт по типу из секции entityFramework/providers.
        /// </summary>
        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        /// <summary>
        /// Версия сервера, под которую строится SQL.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "10.11";
        }

        /// <summary>
        /// Манифест с типами хранилища MariaDB.
        /// </summary>
        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new MySqlProviderManifest();
        }

        /// <summary>
        /// Команда MySqlConnector с текстом SQL по дереву и параметрами дерева.
        /// </summary>
        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new MySqlCommand();
            var query = commandTree as DbQueryCommandTree;
            if (query != null)
            {
                command.CommandText = new SqlGenerator(null).Query(query);
            }
            else
            {
                var values = new List<MySqlParameter>();
                command.CommandText = new SqlGenerator(values).Modification((DbModificationCommandTree)commandTree);
                command.Parameters.AddRange(values.ToArray());
            }
            foreach (var parameter in commandTree.Parameters)
            {
                command.Parameters.Add(new MySqlParameter { ParameterName = parameter.Key, DbType = DbTypeOf(parameter.Value) });
            }
            return CreateCommandDefinition(command);
        }

        private static System.Data.DbType DbTypeOf(TypeUsage type)
        {
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return System.Data.DbType.Boolean;
                case PrimitiveTypeKind.Byte: return System.Data.DbType.Byte;
                case PrimitiveTypeKind.Int16: return System.Data.DbType.Int16;
                case PrimitiveTypeKind.Int32: return System.Data.DbType.Int32;
                case PrimitiveTypeKind.Int64: return System.Data.DbType.Int64;
                case PrimitiveTypeKind.Decimal: return System.Data.DbType.Decimal;
                case PrimitiveTypeKind.Double: return System.Data.DbType.Double;
                case PrimitiveTypeKind.DateTime: return System.Data.DbType.DateTime;
                case PrimitiveTypeKind.Guid: return System.Data.DbType.Guid;
                case PrimitiveTypeKind.Binary: return System.Data.DbType.Binary;
                default: return System.Data.DbType.String;
            }
        }
    }
}
