// Stand-in: the provider manifest of an EF 6 provider for MariaDB/MySQL (no such provider is served).
// Store types come from ProviderManifest.xml; the DDL of db/ uses the matching MariaDB column types.
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Xml;

namespace EntityFramework.MySqlConnector
{
    /// <summary>
    /// Соответствие типов EDM и типов хранилища MariaDB.
    /// </summary>
    public class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        /// <summary>
        /// Загружает типы хранилища из встроенного ProviderManifest.xml.
        /// </summary>
        public MySqlProviderManifest()
            : base(XmlReader.Create(typeof(MySqlProviderManifest).Assembly.GetManifestResourceStream("EntityFramework.MySqlConnector.ProviderManifest.xml")))
        {
        }

        /// <summary>
        /// Тип хранилища для типа модели (строки с длиной - varchar, без длины - longtext).
        /// </summary>
        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            var maxLength = Facet(edmType, "MaxLength");
            switch (kind)
            {
                case PrimitiveTypeKind.String:
                    return maxLength != null && (int)maxLength <= 16383
                        ? TypeUsage.CreateStringTypeUsage(Store("varchar"), true, false, (int)maxLength)
                        : TypeUsage.CreateStringTypeUsage(Store("longtext"), true, false);
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateBinaryTypeUsage(Store("longblob"), false);
                case PrimitiveTypeKind.Decimal:
                    return TypeUsage.CreateDecimalTypeUsage(Store("decimal"), (byte)(Facet(edmType, "Precision") ?? (byte)18), (byte)(Facet(edmType, "Scale") ?? (byte)2));
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(Store("datetime"), null);
                case PrimitiveTypeKind.Boolean: return TypeUsage.CreateDefaultTypeUsage(Store("bool"));
                case PrimitiveTypeKind.Byte: return TypeUsage.CreateDefaultTypeUsage(Store("tinyint"));
                case PrimitiveTypeKind.Int16: return TypeUsage.CreateDefaultTypeUsage(Store("smallint"));
                case PrimitiveTypeKind.Int32: return TypeUsage.CreateDefaultTypeUsage(Store("int"));
                case PrimitiveTypeKind.Int64: return TypeUsage.CreateDefaultTypeUsage(Store("bigint"));
                case PrimitiveTypeKind.Double: return TypeUsage.CreateDefaultTypeUsage(Store("double"));
                case PrimitiveTypeKind.Guid: return TypeUsage.CreateDefaultTypeUsage(Store("guid"));
                default: throw new ProviderIncompatibleException("MariaDB: тип " + kind + " не поддерживается");
            }
        }

        /// <summary>
        /// Тип модели для типа хранилища.
        /// </summary>
        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var edm = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            switch (storeType.EdmType.Name)
            {
                case "varchar": return TypeUsage.CreateStringTypeUsage(edm, true, false, (int)Facet(storeType, "MaxLength"));
                case "longtext": return TypeUsage.CreateStringTypeUsage(edm, true, false);
                case "longblob": return TypeUsage.CreateBinaryTypeUsage(edm, false);
                case "decimal": return TypeUsage.CreateDecimalTypeUsage(edm, (byte)Facet(storeType, "Precision"), (byte)Facet(storeType, "Scale"));
                case "datetime":
                case "date": return TypeUsage.CreateDateTimeTypeUsage(edm, null);
                default: return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        /// <summary>
        /// Описания схемы хранилища (для инструментов database-first) не поставляются.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new ProviderIncompatibleException("MariaDB: " + informationType + " не поставляется");
        }

        /// <summary>
        /// LIKE с экранированием через '~' (Contains/StartsWith/EndsWith).
        /// </summary>
        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '~';
            return true;
        }

        /// <summary>
        /// Экранирует %, _ и ~ в аргументе LIKE.
        /// </summary>
        public override string EscapeLikeArgument(string argument)
        {
            return argument.Replace("~", "~~").Replace("%", "~%").Replace("_", "~_");
        }

        /// <summary>
        /// Contains по списку переводится в IN.
        /// </summary>
        public override bool SupportsInExpression()
        {
            return true;
        }

        private PrimitiveType Store(string name)
        {
            return StoreTypeNameToStorePrimitiveType[name];
        }

        private static object Facet(TypeUsage type, string name)
        {
            Facet facet;
            return type.Facets.TryGetValue(name, false, out facet) && !facet.IsUnbounded ? facet.Value : null;
        }
    }
}
