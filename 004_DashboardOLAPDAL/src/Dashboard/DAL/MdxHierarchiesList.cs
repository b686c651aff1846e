/*
 * String constants whose values equal their own names, in a Good_ group and a Contact_ group named
 * for hierarchies. Because they are const fields, their values are copied into calling assemblies
 * at compile time, so changing one needs those callers rebuilt.
 */
namespace Dashboard.DAL
{
    public class MdxHierarchiesList
    {
        public const string Good_BKG = "Good_BKG";
        public const string Good_brend = "Good_brend";
        public const string Good_GroupNMK = "Good_GroupNMK";
        public const string Good_kindPacking = "Good_kindPacking";
        public const string Good_subGroupNMK = "Good_subGroupNMK";
        public const string Good_name = "Good_name";
        public const string Contact_FirstLevel = "Contact_FirstLevel";
        public const string Contact_SecondLevel = "Contact_SecondLevel";
        public const string Contact_ThirdLevel = "Contact_ThirdLevel";
        public const string Contact_MainManager = "Contact_MainManager";
        public const string Contact_Manager = "Contact_Manager";
        public const string Contact_Region = "Contact_Region";
        public const string Contact_Category = "Contact_Category";
        public const string Contact_name = "Contact_name";
        public const string Contact_Group = "Contact_Group";
        public const string Contact_RegionId = "Contact_RegionId";
    }
}
