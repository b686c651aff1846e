// Stand-in for WebGrease (not served here): the IsNullOrWhiteSpace extension of Microsoft.Ajax.Utilities, the only member the code calls.
namespace Microsoft.Ajax.Utilities
{
    /// <summary>
    /// Extensions over strings.
    /// </summary>
    public static class AjaxMinExtensions
    {
        /// <summary>
        /// True when the string is null, empty or only white space.
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
