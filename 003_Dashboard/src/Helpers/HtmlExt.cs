/*
 * Helpers for views that emit values as JavaScript: one serializes any object to JSON and writes
 * it without HTML encoding, the other builds an object literal from an enum's members.
 */
using System;
using System.Text;
using System.Web.Mvc;

namespace Dashboard.Helpers
{
    public static class HtmlExt
    {
        public static System.Web.IHtmlString JsonRaw<T>(this HtmlHelper<T> helper, object value)
        {
            return helper.Raw(Newtonsoft.Json.JsonConvert.SerializeObject(value));
        }

        public static string EnumToJsDictionary<T>() where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum) throw new ArgumentException("T должен быть enum");

            var sb = new StringBuilder("{");
            foreach (var val in Enum.GetValues(typeof(T)))
            {
                // Each member becomes "name: number,", so an enum with A = 0 and B = 1 yields {A:
                // 0,B: 1,}.
                sb.Append($"{val}: {(int)val},");
            }
            sb.Append('}');
            return sb.ToString();
        }
    }
}
