using System.Globalization;
using System.Linq;
using Dashboard.DB;

namespace Dashboard.OLAP.DAL
{
    public partial class BasicMaterialFormat
    {
        /// <summary>
        /// JSON-массив сырья в порядке IndexNumber: {"name":"...", "краткое имя типа цены":"последняя цена", ...}.
        /// Последняя цена типа - с наибольшей датой применения (или создания).
        /// </summary>
        private string GenerateStringByPriceType(DashboardDB db)
        {
            _stringBuilder.Append("[");
            foreach (var material in db.BasicMaterials.OrderBy(m => m.IndexNumber).ToArray())
            {
                _stringBuilder.Append(_stringBuilder.Length > 1 ? ",{" : "{");
                AddField("name", material.Name);
                foreach (var price in material.BasicMaterialPrices.GroupBy(p => p.BasicMaterialPriceType)
                                              .Select(g => g.OrderBy(p => p.ApplyDate ?? p.CreatedDate).Last()))
                {
                    _stringBuilder.Append(",");
                    AddField(price.BasicMaterialPriceType.ShortName, price.Price.ToString(CultureInfo.InvariantCulture));
                }
                _stringBuilder.Append("}");
            }
            _stringBuilder.Append("]");
            return _stringBuilder.ToString();
        }
    }
}
