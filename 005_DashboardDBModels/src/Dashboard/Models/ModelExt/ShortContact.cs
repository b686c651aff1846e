/*
 * Carries a contact's id, name and key as settable properties.
 */
namespace Dashboard.Models.ModelExt
{
    public class ShortContact
    {
        public int id { get; set; }
        public string name { get; set; }
        public string key { get; set; }
    }
}
