/*
 * Gives each hierarchy name a fixed integer from 1 to 21, so code can refer to a hierarchy by
 * number.
 */
namespace Dashboard.DAL {
    using Dashboard.DB.Models;

    /// <summary>
    /// Every value is written out explicitly, so a stored or passed integer keeps its meaning even
    /// if members are reordered or inserted.
    /// </summary>
    public enum MdxHierarchies
    {
        Good_BKG = 1,
        Good_brend = 2,
        Good_GroupNMK = 3,
        Good_kindPacking = 4,
        Good_subGroupNMK = 5,
        Good_name = 6,
        Contact_FirstLevel = 7,
        Contact_MainManager = 8,
        Contact_Manager = 9,
        Contact_Region = 10,
        Contact_Category = 11,
        Contact_name = 12,
        Contact_Group = 13,
        Contact_SecondLevel = 14,
        Contact_ThirdLevel = 15,
        Ent_Regions = 16,
        FirstLevels_FirstLevel = 17,
        Ent_RegionsId = 18,
        Contact_RegionId = 19,
        Contact_Agreement = 20,
        Contact_Document = 21
    }
}
