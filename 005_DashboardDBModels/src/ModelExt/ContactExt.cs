/*
 * Query helpers for contacts: projection to ShortContact, lookup by id and filtering to report
 * contacts. The IQueryable methods compose into the provider's query, while ToShortContact works
 * on one loaded entity.
 */
using System.Linq;
using Dashboard.Models.ModelExt;

namespace Dashboard.DB.Models.ModelExt
{
    public static class ContactExt
    {
        public static IQueryable<ShortContact> ToShortContacts(this IQueryable<Contact> contacts)
        {
            return contacts.Select(el => new ShortContact()
            {
                id = el.id
                , name = el.fullName
                , key = el.contactKey
            });
        }

        public static Contact ById( this IQueryable<Contact> contacts, int contact_id)
        {
            // Runs the query at once and returns null when no contact has that id.
            return contacts.FirstOrDefault(el => el.id == contact_id);
        }

        public static ShortContact ToShortContact(this Contact contact)
        {
            // Throws NullReferenceException when contact is null.
            return new ShortContact() { id = contact.id, name = contact.fullName, key = contact.contactKey };
        }

        public static IQueryable<Contact> IsReport(this IQueryable<Contact> contacts)
        {
            // A null isReport is excluded, the same as false.
            return (from c in contacts
                    where c.isReport != null && c.isReport.Value
                    select c);
        }

    }
}
