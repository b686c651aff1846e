// Stand-in for the Analysis Services server: hierarchies and members of cube Dashboard. Members of dimension and
// group hierarchies come from the tables (Cube); the [Dates] hierarchies are periods computed by the production
// calendar of SystemExt.DateTimeExt, with the keys of OLAP.Mdx DateMdxHelper and the captions the consumers parse.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SystemExt;

namespace Microsoft.AnalysisServices.AdomdClient.Server
{
    /// <summary>
    /// Иерархия куба: мер, дат ([Dates].[уровень] или пользовательская с уровнем месяцев), измерения или группы.
    /// </summary>
    internal class Hierarchy
    {
        private List<Member> _members;
        private Dictionary<string, Member> _byKey;

        public Hierarchy(string name)
        {
            Name = name;
            All = new Member(this, null, "All");
        }

        public string Name { get; private set; }
        public Cube Cube;
        public bool IsMeasures;
        public string DateLevel;
        public string MonthLevel;
        public DimensionDef Dimension;

        /// <summary>
        /// Член по умолчанию (все).
        /// </summary>
        public Member All { get; private set; }

        /// <summary>
        /// Члены по порядку ключей (без All).
        /// </summary>
        public List<Member> Members
        {
            get
            {
                if (_members == null)
                {
                    _members = Dimension != null ? Cube.LoadDimensionMembers(this) : Cube.LoadGroupMembers(this);
                    _byKey = _members.ToDictionary(m => m.Key);
                }
                return _members;
            }
        }

        /// <summary>
        /// Член по ключу (частям составного ключа). Ключа нет в данных - член с подписью-ключом (пустой).
        /// </summary>
        public Member Find(string[] keys)
        {
            if (DateLevel != null)
            {
                return DateLevels.FromKey(this, keys);
            }
            var key = string.Join("&", keys);
            var members = Members;
            Member member;
            return _byKey.TryGetValue(key, out member) ? member : new Member(this, key, key);
        }
    }

    /// <summary>
    /// Уровень пользовательской иерархии (или уровень атрибута).
    /// </summary>
    internal class Level
    {
        public Hierarchy Hierarchy;
        public string Name;
    }

    /// <summary>
    /// Член иерархии; у членов [Dates] - период From..To, User - пользовательская иерархия, через которую он получен.
    /// </summary>
    internal class Member
    {
        public Member(Hierarchy hierarchy, string key, string caption)
        {
            Hierarchy = hierarchy;
            Key = key;
            Caption = caption;
        }

        public Hierarchy Hierarchy { get; private set; }
        public string Key { get; private set; }
        public string Caption { get; private set; }
        public DateTime From;
        public DateTime To;
        public Hierarchy User;

        public bool IsAll
        {
            get { return Key == null; }
        }

        /// <summary>
        /// Уникальное имя (для сравнения членов).
        /// </summary>
        public string Id
        {
            get { return Hierarchy.Name + "&" + Key; }
        }

        /// <summary>
        /// Член на count позиций раньше; за краем списка - null.
        /// </summary>
        public Member Lag(int count)
        {
            if (Hierarchy.DateLevel != null && !IsAll)
            {
                var member = this;
                for (; count > 0; count--)
                {
                    member = DateLevels.Make(Hierarchy, member.From.AddDays(-1), User);
                }
                return member;
            }
            var members = Hierarchy.Members;
            var index = members.FindIndex(m => m.Key == Key) - count;
            return IsAll || index < 0 || index >= members.Count ? null : members[index];
        }

        /// <summary>
        /// Родитель: для дня пользовательской иерархии дат - месяц её уровня, иначе All.
        /// </summary>
        public Member Parent()
        {
            if (User != null && Hierarchy.DateLevel == "Date")
            {
                return DateLevels.Make(Hierarchy.Cube.FindHierarchy("[Dates].[" + User.MonthLevel + "]"), From, User);
            }
            return Hierarchy.All;
        }

        /// <summary>
        /// Дети: у All - члены иерархии, у месяца пользовательской иерархии дат - его дни.
        /// </summary>
        public List<Member> Children()
        {
            if (IsAll)
            {
                return Hierarchy.Members;
            }
            if (User != null && Hierarchy.DateLevel == User.MonthLevel)
            {
                return DateLevels.Range(Hierarchy.Cube.FindHierarchy("[Dates].[Date]"), From, To, User);
            }
            return new List<Member>();
        }
    }

    /// <summary>
    /// Периоды иерархий [Dates]: начало периода, ключ, подпись.
    /// </summary>
    internal static class DateLevels
    {
        public static readonly string[] Levels = { "Date", "Pr Week", "Cal Month", "Pr Month", "Quartal", "Half Year", "Year", "Fw Month" };

        /// <summary>
        /// Пользовательские иерархии: месяц - день.
        /// </summary>
        public static readonly Dictionary<string, string> UserHierarchies = new Dictionary<string, string>
        {
            { "[Dates].[Календарная]", "Cal Month" },
            { "[Dates].[Производственная]", "Pr Month" }
        };

        private static readonly CultureInfo Russian = CultureInfo.GetCultureInfo("ru-RU");

        /// <summary>
        /// Первый день периода уровня, содержащего дату.
        /// </summary>
        public static DateTime Begin(string level, DateTime date)
        {
            switch (level)
            {
                case "Date": return date.Date;
                case "Pr Week": return date.BeginWeek();
                case "Cal Month": return date.BeginOfMonth();
                case "Quartal": return date.BeginQuarter();
                case "Half Year": return date.BeginHalfYear();
                case "Year": return date.BeginYear();
                default: return date.BeginProductionMonth();
            }
        }

        /// <summary>
        /// Первый день следующего периода.
        /// </summary>
        private static DateTime Next(string level, DateTime begin)
        {
            switch (level)
            {
                case "Date": return begin.AddDays(1);
                case "Pr Week": return begin.AddDays(7);
                case "Cal Month": return begin.AddMonths(1);
                case "Quartal": return begin.AddMonths(3);
                case "Half Year": return begin.AddMonths(6);
                case "Year": return begin.AddYears(1);
                default: return begin.NextProductionMonth();
            }
        }

        /// <summary>
        /// Член уровня иерархии, содержащий дату.
        /// </summary>
        public static Member Make(Hierarchy hierarchy, DateTime date, Hierarchy user = null)
        {
            var level = hierarchy.DateLevel;
            var from = Begin(level, date);
            string[] key;
            string caption;
            switch (level)
            {
                case "Date":
                    key = new[] { from.ToString("s", CultureInfo.InvariantCulture) };
                    caption = from.ToString("yyyy.MM.dd", CultureInfo.InvariantCulture);
                    break;
                case "Pr Week":
                    key = Key(from.ProductionYear(), from.ProductionWeekNumber());
                    caption = from.ProductionYear() + "." + from.ProductionWeekNumber().ToString("00");
                    break;
                case "Cal Month":
                    key = Key(from.Year, from.Month);
                    caption = Russian.TextInfo.ToTitleCase(from.ToString("MMMM", Russian.DateTimeFormat)) + " " + from.Year;
                    break;
                case "Quartal":
                    key = Key(from.Year, from.GetQuarter());
                    caption = from.GetQuarter() + "." + from.Year;
                    break;
                case "Half Year":
                    key = Key(from.Year, from.GetHalfYear());
                    caption = from.GetHalfYear() + " полугодие " + from.Year;
                    break;
                case "Year":
                    key = new[] { from.Year.ToString() };
                    caption = from.Year.ToString();
                    break;
                default:
                    key = Key(from.ProductionYear(), from.ProductionMonthNumber());
                    caption = from.ProductionMonthNumber() + "." + from.ProductionYear();
                    break;
            }
            return new Member(hierarchy, string.Join("&", key), caption) { From = from, To = Next(level, from).AddDays(-1), User = user };
        }

        private static string[] Key(int year, int number)
        {
            return new[] { year.ToString(), number.ToString() };
        }

        /// <summary>
        /// Член по ключу: [Date] - "yyyy-MM-ddTHH:mm:ss", [Year] - {год}, остальные - {год, номер};
        /// ключ-дата на любом уровне - период, содержащий эту дату.
        /// </summary>
        public static Member FromKey(Hierarchy hierarchy, string[] keys)
        {
            var level = hierarchy.DateLevel;
            DateTime date;
            if (keys.Length == 1 && keys[0].Contains("-"))
            {
                date = DateTime.Parse(keys[0], CultureInfo.InvariantCulture);
            }
            else
            {
                var year = int.Parse(keys[0]);
                var number = keys.Length > 1 ? int.Parse(keys[1]) : 1;
                switch (level)
                {
                    case "Pr Week": date = ("1." + year).ParseProductionMonth().AddDays(7 * (number - 1)); break;
                    case "Cal Month": date = new DateTime(year, number, 1); break;
                    case "Quartal": date = new DateTime(year, number * 3 - 2, 1); break;
                    case "Half Year": date = new DateTime(year, number * 6 - 5, 1); break;
                    case "Year": date = new DateTime(year, 1, 1); break;
                    default: date = (number + "." + year).ParseProductionMonth(); break;
                }
            }
            return Make(hierarchy, date);
        }

        /// <summary>
        /// Члены уровня иерархии с периода, содержащего from, по период, содержащий to.
        /// </summary>
        public static List<Member> Range(Hierarchy hierarchy, DateTime from, DateTime to, Hierarchy user = null)
        {
            var members = new List<Member>();
            for (var date = Begin(hierarchy.DateLevel, from); date <= to; date = Next(hierarchy.DateLevel, date))
            {
                members.Add(Make(hierarchy, date, user));
            }
            return members;
        }
    }
}
