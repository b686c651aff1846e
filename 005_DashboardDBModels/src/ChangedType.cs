/*
 * Three kinds of record change, numbered 0 to 2 by position.
 */
namespace Dashboard.DB.Models
{
    public enum ChangedType
    {
        Create,
        Edit,
        Delete
    }
 }
