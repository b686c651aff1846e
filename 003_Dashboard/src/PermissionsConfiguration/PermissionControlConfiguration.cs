/*
 * Configuration types for the permissions section. The section exposes a roles collection. Each
 * rights collection holds module elements, keyed by module name, whose Rights attribute lists
 * right names. The allow and deny subclasses give the two lists separate types.
 */
using System.Configuration;

namespace Dashboard.PermissionsConfiguration
{
    public class ModuleConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// Both attributes are required, so an element missing either one fails when the
        /// configuration loads.
        /// </summary>
        [ConfigurationProperty("module", IsRequired = true)]
        public string Module
        {
            get { return (string)base["module"]; }
            set { base["module"] = value; }
        }

        /// <summary>
        /// Holds comma-separated right names; WebConfigPermissionRightsByUserGetter splits, trims
        /// and parses them as RightTypes.
        /// </summary>
        [ConfigurationProperty("rights", IsRequired = true)]
        public string Rights
        {
            get { return (string)base["rights"]; }
            set { base["rights"] = value; }
        }
    }

    public class PermissionControlConfiguration : ConfigurationSection
    {
        [ConfigurationProperty("roles")]
        public RolesConfigurationCollection RolesConfiguration
        {
            get { return (RolesConfigurationCollection)this["roles"]; }
        }
    }

    [ConfigurationCollection(typeof(ModuleConfigurationElement))]
    public class RightsConfigurationCollections : ConfigurationElementCollection
    {

        protected override ConfigurationElement CreateNewElement()
        {
            return new ModuleConfigurationElement();
        }

        /// <summary>
        /// Elements are keyed by module name, which makes the module the identity of an entry
        /// within one collection.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ModuleConfigurationElement)element).Module;
        }
    }

    /// <summary>
    /// These two subclasses add no members; they only make allow and deny collections distinct
    /// types.
    /// </summary>
    public class AllowRightsConfigurationCollections : RightsConfigurationCollections
    {

    }

    public class DenyRightsConfigurationCollections : RightsConfigurationCollections
    {

    }

}
