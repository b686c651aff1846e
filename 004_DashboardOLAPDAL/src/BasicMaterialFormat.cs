/*
 * Builds a JSON string of basic materials from a new DashboardDB instance. AddField writes into
 * the single StringBuilder this instance owns, so text builds up across calls on the same object.
 */
using Dashboard.DB;
using System.Linq;
using System.Text;

namespace Dashboard.OLAP.DAL
{
    public partial class BasicMaterialFormat
    {
        private StringBuilder _stringBuilder;

        public BasicMaterialFormat()
        {
            _stringBuilder = new StringBuilder();
        }

        public string GetBasicMaterialsJson()
        {
            var db = DashboardDB.Create();
            return GenerateStringByPriceType(db);
        }

        /// <summary>
        /// Writes "key":"value" with both sides in double quotes and no separator before or after.
        /// </summary>
        private void AddField(string key, string value)
        {
            Slash();
            _stringBuilder.Append(key);
            Slash();
            _stringBuilder.Append(":");
            Slash();
            _stringBuilder.Append(value);
            Slash();
        }

        private void Slash()
        {
            _stringBuilder.Append(@"""");
        }

    }
}
