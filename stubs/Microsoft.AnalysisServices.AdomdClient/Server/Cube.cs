// Stand-in for the Analysis Services server: cube Dashboard read from Dashboard.cube (dimensions, measure groups,
// measures, calculated measures over tables in MariaDB) and the fact rows and members it loads for one query.
// The [Dates] hierarchies are computed from each group's date by the production calendar (SystemExt.DateTimeExt).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MySqlConnector;

namespace Microsoft.AnalysisServices.AdomdClient.Server
{
    /// <summary>
    /// Измерение файла куба: таблица (FROM), ключ связи и иерархии-атрибуты.
    /// </summary>
    internal class DimensionDef
    {
        public string Name;
        public string From;
        public string Key;
        public List<HierarchyDef> Hierarchies = new List<HierarchyDef>();
    }

    /// <summary>
    /// Иерархия: выражения SQL ключа и подписи.
    /// </summary>
    internal class HierarchyDef
    {
        public string Name;
        public string KeyExpr;
        public string CaptionExpr;
    }

    /// <summary>
    /// Мера: агрегат (sum, distinct) выражения строк группы.
    /// </summary>
    internal class MeasureDef
    {
        public string Aggregate;
        public string Expr;
        public GroupDef Group;
    }

    /// <summary>
    /// Группа мер: строки фактов (FROM), дата для иерархий [Dates], связи с измерениями, свои иерархии и меры.
    /// </summary>
    internal class GroupDef
    {
        public string From;
        public string Date;
        public List<KeyValuePair<DimensionDef, string>> Links = new List<KeyValuePair<DimensionDef, string>>();
        public List<HierarchyDef> Hierarchies = new List<HierarchyDef>();
        public List<MeasureDef> Measures = new List<MeasureDef>();
    }

    /// <summary>
    /// Описание куба из файла Dashboard.cube.
    /// </summary>
    internal class CubeDef
    {
        public string DefaultMeasure;
        public List<DimensionDef> Dimensions = new List<DimensionDef>();
        public List<GroupDef> Groups = new List<GroupDef>();
        public Dictionary<string, MeasureDef> Measures = new Dictionary<string, MeasureDef>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, Node> Calculations = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);

        private static readonly Lazy<CubeDef> Instance = new Lazy<CubeDef>(Load);

        public static CubeDef Dashboard
        {
            get { return Instance.Value; }
        }

        /// <summary>
        /// Читает файл куба: строки "слово имя выражение", "#" - комментарий (формат - в начале файла).
        /// </summary>
        private static CubeDef Load()
        {
            var cube = new CubeDef();
            DimensionDef dimension = null;
            GroupDef group = null;
            using (var reader = new StreamReader(typeof(CubeDef).Assembly.GetManifestResourceStream("Dashboard.cube")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    var word = line.Split(' ')[0];
                    var rest = line.Substring(word.Length).Trim();
                    string name = null;
                    if (word != "from" && word != "key" && word != "date")
                    {
                        var end = rest.StartsWith("[") ? rest.IndexOf("] ", StringComparison.Ordinal) + 1 : rest.IndexOf(' ');
                        name = end > 0 ? rest.Substring(0, end) : rest;
                        rest = end > 0 ? rest.Substring(end).Trim() : "";
                        if (word == "measure" || word == "calc")
                        {
                            name = name.Trim('[', ']');
                        }
                    }
                    switch (word)
                    {
                        case "dimension":
                            dimension = new DimensionDef { Name = name };
                            group = null;
                            cube.Dimensions.Add(dimension);
                            break;
                        case "group":
                            group = new GroupDef();
                            dimension = null;
                            cube.Groups.Add(group);
                            break;
                        case "from":
                            if (group != null)
                            {
                                group.From = rest;
                            }
                            else
                            {
                                dimension.From = rest;
                            }
                            break;
                        case "key":
                            dimension.Key = rest;
                            break;
                        case "date":
                            group.Date = rest;
                            break;
                        case "link":
                            group.Links.Add(new KeyValuePair<DimensionDef, string>(cube.Dimensions.Single(d => d.Name == name), rest));
                            break;
                        case "hierarchy":
                            var parts = rest.Split('|');
                            var hierarchy = new HierarchyDef
                            {
                                Name = group != null ? name : dimension.Name + "." + name,
                                KeyExpr = parts[0].Trim(),
                                CaptionExpr = (parts.Length > 1 ? parts[1] : parts[0]).Trim()
                            };
                            (group != null ? group.Hierarchies : dimension.Hierarchies).Add(hierarchy);
                            break;
                        case "measure":
                            var aggregate = rest.Split(' ')[0];
                            var measure = new MeasureDef { Aggregate = aggregate, Expr = rest.Substring(aggregate.Length).Trim(), Group = group };
                            group.Measures.Add(measure);
                            cube.Measures.Add(name, measure);
                            cube.DefaultMeasure = cube.DefaultMeasure ?? name;
                            break;
                        case "calc":
                            cube.Calculations.Add(name, MdxParser.ParseExpression(rest));
                            break;
                        default:
                            throw new InvalidDataException("Dashboard.cube: неизвестная строка \"" + line + "\"");
                    }
                }
            }
            return cube;
        }
    }

    /// <summary>
    /// Строка фактов группы: дата, ключи иерархий группы, значения мер.
    /// </summary>
    internal class FactRow
    {
        public DateTime? Date;
        public string[] Keys;
        public object[] Values;
    }

    /// <summary>
    /// Строки фактов одной группы мер и их индексы по ключам иерархий.
    /// </summary>
    internal class GroupData
    {
        public GroupDef Def;
        public List<FactRow> Rows = new List<FactRow>();
        public Dictionary<string, int> Columns = new Dictionary<string, int>();
        private readonly Dictionary<int, Dictionary<string, List<FactRow>>> _indexes = new Dictionary<int, Dictionary<string, List<FactRow>>>();
        private List<FactRow> _byDate;

        /// <summary>
        /// Строки с датой с from по to включительно.
        /// </summary>
        public List<FactRow> Between(DateTime from, DateTime to)
        {
            if (_byDate == null)
            {
                _byDate = Rows.Where(r => r.Date.HasValue).OrderBy(r => r.Date.Value).ToList();
            }
            var start = FirstNotBefore(from);
            return _byDate.GetRange(start, FirstNotBefore(to.AddDays(1)) - start);
        }

        private int FirstNotBefore(DateTime date)
        {
            int low = 0, high = _byDate.Count;
            while (low < high)
            {
                var middle = (low + high) / 2;
                if (_byDate[middle].Date.Value < date)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle;
                }
            }
            return low;
        }

        /// <summary>
        /// Строки с ключом иерархии column.
        /// </summary>
        public Dictionary<string, List<FactRow>> Index(int column)
        {
            Dictionary<string, List<FactRow>> index;
            if (!_indexes.TryGetValue(column, out index))
            {
                index = new Dictionary<string, List<FactRow>>();
                foreach (var row in Rows.Where(r => r.Keys[column] != null))
                {
                    List<FactRow> rows;
                    if (!index.TryGetValue(row.Keys[column], out rows))
                    {
                        index.Add(row.Keys[column], rows = new List<FactRow>());
                    }
                    rows.Add(row);
                }
                _indexes.Add(column, index);
            }
            return index;
        }
    }

    /// <summary>
    /// Куб для одного запроса: иерархии и члены, строки фактов, загружаемые из базы по мере надобности.
    /// </summary>
    internal class Cube
    {
        public readonly CubeDef Def;
        private readonly MySqlConnection _connection;
        private readonly Dictionary<string, Hierarchy> _hierarchies = new Dictionary<string, Hierarchy>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<GroupDef, GroupData> _groups = new Dictionary<GroupDef, GroupData>();
        private readonly Dictionary<DimensionDef, Dictionary<string, string[]>> _dimensions = new Dictionary<DimensionDef, Dictionary<string, string[]>>();

        private Cube(CubeDef def, MySqlConnection connection)
        {
            Def = def;
            _connection = connection;
            Measures = Add(new Hierarchy("[Measures]") { IsMeasures = true });
            foreach (var level in DateLevels.Levels)
            {
                Add(new Hierarchy("[Dates].[" + level + "]") { DateLevel = level });
            }
            foreach (var user in DateLevels.UserHierarchies)
            {
                Add(new Hierarchy(user.Key) { MonthLevel = user.Value });
            }
            foreach (var dimension in def.Dimensions)
            {
                foreach (var h in dimension.Hierarchies)
                {
                    Add(new Hierarchy(h.Name) { Dimension = dimension });
                }
            }
            foreach (var h in def.Groups.SelectMany(g => g.Hierarchies).Where(h => !_hierarchies.ContainsKey(h.Name)))
            {
                Add(new Hierarchy(h.Name));
            }
        }

        /// <summary>
        /// Куб Dashboard над базой открытого соединения.
        /// </summary>
        public static Cube Get(MySqlConnection connection)
        {
            // A new Cube with empty caches is made for each ExecuteCellSet, so dimension and fact
            // rows are read from MariaDB again on every command and changes in the tables show at
            // once; a processed Analysis Services cube in MOLAP storage answers from its stored
            // data and shows such changes only after it is processed again.
            return new Cube(CubeDef.Dashboard, connection);
        }

        /// <summary>
        /// Иерархия мер.
        /// </summary>
        public Hierarchy Measures { get; private set; }

        private Hierarchy Add(Hierarchy hierarchy)
        {
            _hierarchies.Add(hierarchy.Name, hierarchy);
            hierarchy.Cube = this;
            return hierarchy;
        }

        /// <summary>
        /// Иерархия по уникальному имени "[Измерение].[Иерархия]" или null.
        /// </summary>
        public Hierarchy FindHierarchy(string name)
        {
            Hierarchy hierarchy;
            return _hierarchies.TryGetValue(name, out hierarchy) ? hierarchy : null;
        }

        /// <summary>
        /// Строки фактов группы.
        /// </summary>
        public GroupData Group(GroupDef def)
        {
            GroupData data;
            if (!_groups.TryGetValue(def, out data))
            {
                _groups.Add(def, data = LoadGroup(def));
            }
            return data;
        }

        /// <summary>
        /// Группы, в которых есть иерархия (для своих иерархий групп).
        /// </summary>
        public IEnumerable<GroupDef> GroupsOf(Hierarchy hierarchy)
        {
            return Def.Groups.Where(g => g.Hierarchies.Any(h => h.Name.Equals(hierarchy.Name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Члены иерархии измерения: ключ и подпись из таблицы измерения, по ключу.
        /// </summary>
        public List<Member> LoadDimensionMembers(Hierarchy hierarchy)
        {
            var def = hierarchy.Dimension.Hierarchies.First(h => h.Name.Equals(hierarchy.Name, StringComparison.OrdinalIgnoreCase));
            return Distinct(hierarchy, Query("SELECT DISTINCT " + def.KeyExpr + ", " + def.CaptionExpr + " FROM " + hierarchy.Dimension.From)
                .Select(r => new[] { r[0], r[1] }));
        }

        /// <summary>
        /// Члены своей иерархии групп: ключи и подписи из строк фактов.
        /// </summary>
        public List<Member> LoadGroupMembers(Hierarchy hierarchy)
        {
            var pairs = new List<string[]>();
            foreach (var data in GroupsOf(hierarchy).Select(Group))
            {
                var column = data.Columns[hierarchy.Name];
                pairs.AddRange(data.Rows.Select(r => new[] { r.Keys[column], r.Keys[column + 1] }));
            }
            return Distinct(hierarchy, pairs);
        }

        private static List<Member> Distinct(Hierarchy hierarchy, IEnumerable<string[]> pairs)
        {
            var members = new Dictionary<string, Member>();
            foreach (var pair in pairs.Where(p => p[0] != null && !members.ContainsKey(p[0])))
            {
                members.Add(pair[0], new Member(hierarchy, pair[0], pair[1] ?? pair[0]));
            }
            var list = members.Values.ToList();
            list.Sort((a, b) => KeyComparer.Compare(a.Key, b.Key));
            return list;
        }

        /// <summary>
        /// Строки фактов группы; ключи иерархий измерений - через таблицу измерения по ключу связи.
        /// Колонки ключей: сначала иерархии измерений связей, затем свои иерархии (ключ, подпись).
        /// </summary>
        private GroupData LoadGroup(GroupDef def)
        {
            var data = new GroupData { Def = def };
            var select = new List<string> { def.Date ?? "NULL" };
            select.AddRange(def.Links.Select(l => l.Value));
            var column = 0;
            foreach (var link in def.Links)
            {
                foreach (var h in link.Key.Hierarchies)
                {
                    data.Columns.Add(h.Name, column++);
                }
            }
            foreach (var h in def.Hierarchies)
            {
                data.Columns.Add(h.Name, column);
                column += 2;
                select.Add(h.KeyExpr);
                select.Add(h.CaptionExpr);
            }
            select.AddRange(def.Measures.Select(m => m.Expr));
            var dimensions = def.Links.Select(l => Dimension(l.Key)).ToArray();
            foreach (var values in Query("SELECT " + string.Join(", ", select) + " FROM " + def.From))
            {
                var row = new FactRow { Keys = new string[column], Values = new object[def.Measures.Count] };
                row.Date = values[0] == null ? (DateTime?)null : DateTime.ParseExact(values[0], "s", CultureInfo.InvariantCulture);
                var position = 0;
                for (var i = 0; i < dimensions.Length; i++)
                {
                    string[] attributes;
                    // A fact row whose link key is null or has no row in the dimension table is
                    // kept, with null keys for every hierarchy of that dimension; Analysis
                    // Services, under its default error configuration, stops processing on the
                    // first key it does not find.
                    var found = values[1 + i] != null && dimensions[i].TryGetValue(values[1 + i], out attributes) ? attributes : null;
                    for (var a = 0; a < def.Links[i].Key.Hierarchies.Count; a++)
                    {
                        row.Keys[position++] = found == null ? null : found[a];
                    }
                }
                var offset = 1 + dimensions.Length - position;
                for (; position < column; position++)
                {
                    row.Keys[position] = values[offset + position];
                }
                for (var m = 0; m < def.Measures.Count; m++)
                {
                    var value = values[offset + column + m];
                    row.Values[m] = value == null || def.Measures[m].Aggregate == "distinct" ? value : (object)double.Parse(value, CultureInfo.InvariantCulture);
                }
                data.Rows.Add(row);
            }
            return data;
        }

        /// <summary>
        /// Ключи атрибутов измерения по ключу связи.
        /// </summary>
        private Dictionary<string, string[]> Dimension(DimensionDef def)
        {
            Dictionary<string, string[]> rows;
            if (!_dimensions.TryGetValue(def, out rows))
            {
                rows = new Dictionary<string, string[]>();
                var select = def.Key + ", " + string.Join(", ", def.Hierarchies.Select(h => h.KeyExpr));
                foreach (var values in Query("SELECT " + select + " FROM " + def.From).Where(v => v[0] != null))
                {
                    // When a dimension table has several rows with the same key, the last row read
                    // wins without an error, while Analysis Services reports duplicate attribute
                    // keys while processing.
                    rows[values[0]] = values.Skip(1).ToArray();
                }
                _dimensions.Add(def, rows);
            }
            return rows;
        }

        /// <summary>
        /// Строки запроса; значения - строки в инвариантной культуре, даты - "yyyy-MM-ddTHH:mm:ss", NULL - null.
        /// </summary>
        private List<string[]> Query(string sql)
        {
            var rows = new List<string[]>();
            using (var command = new MySqlCommand(sql, _connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var values = new string[reader.FieldCount];
                    for (var i = 0; i < values.Length; i++)
                    {
                        var value = reader.GetValue(i);
                        values[i] = value is DBNull ? null
                            : value is DateTime ? ((DateTime)value).ToString("s", CultureInfo.InvariantCulture)
                            : Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                    rows.Add(values);
                }
            }
            return rows;
        }
    }

    /// <summary>
    /// Порядок ключей: числа - по значению, остальное - по строке.
    /// </summary>
    internal static class KeyComparer
    {
        public static int Compare(string a, string b)
        {
            decimal x, y;
            if (decimal.TryParse(a, NumberStyles.Number, CultureInfo.InvariantCulture, out x)
                && decimal.TryParse(b, NumberStyles.Number, CultureInfo.InvariantCulture, out y))
            {
                return x.CompareTo(y);
            }
            return string.CompareOrdinal(a, b);
        }
    }
}
