using System.Configuration;

namespace Dashboard.PermissionsConfiguration
{
    /// <summary>
    /// Роль секции "permissions": имя и списки разрешенных (allow) и запрещенных (deny) прав на модули.
    /// </summary>
    public class RoleConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)base["name"]; }
            set { base["name"] = value; }
        }

        [ConfigurationProperty("allow")]
        public RightsConfigurationCollections AllowRightsConfiguration
        {
            get { return (RightsConfigurationCollections)base["allow"]; }
        }

        [ConfigurationProperty("deny")]
        public RightsConfigurationCollections DenyRightsConfiguration
        {
            get { return (RightsConfigurationCollections)base["deny"]; }
        }
    }
}
