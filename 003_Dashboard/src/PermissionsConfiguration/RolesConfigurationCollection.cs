/*
 * Configuration collection of role elements, keyed by role name and written directly as role tags.
 * It uses a basic map, so the add, remove and clear tags do not apply. The indexer gives
 * positional access.
 */
using System;
using System.Configuration;

namespace Dashboard.PermissionsConfiguration
{
    [ConfigurationCollection(typeof(RoleConfigurationElement))]
    public class RolesConfigurationCollection : ConfigurationElementCollection
    {
        internal const string PropertyName = "role";

        protected override ConfigurationElement CreateNewElement()
        {
            return new RoleConfigurationElement();
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // BasicMapAlternate means role elements appear directly, without add or remove
                // tags, and elements inherited from parent configuration files come after local
                // ones.
                return ConfigurationElementCollectionType.BasicMapAlternate;
            }
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((RoleConfigurationElement)element).Name;
        }

        /// <summary>
        /// ElementName together with IsElementName makes the parser treat each "role" tag as an
        /// item of this collection.
        /// </summary>
        protected override string ElementName
        {
            get
            {
                return PropertyName;
            }
        }

        /// <summary>
        /// Returning false lets this collection be modified at runtime.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        protected override bool IsElementName(string elementName)
        {
            // The tag name is matched case-insensitively, so "Role" and "ROLE" are accepted as
            // well.
            return elementName.Equals(PropertyName, StringComparison.InvariantCultureIgnoreCase);
        }

        public RoleConfigurationElement this[int idx]
        {
            get
            {
                return (RoleConfigurationElement)BaseGet(idx);
            }
        }
    }
}
