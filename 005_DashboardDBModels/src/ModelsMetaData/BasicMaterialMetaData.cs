/*
 * Display metadata for basic materials, giving only Name a label; id carries no attributes.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models.ModelsMetaData
{
    public class BasicMaterialMetaData
    {
        public int id { get; set; }

        [DisplayName("Сырьё")]
        public string Name { get; set; }




    }
}
