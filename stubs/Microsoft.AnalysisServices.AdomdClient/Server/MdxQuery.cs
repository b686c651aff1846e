// Stand-in for the Analysis Services server: evaluates one MDX query of cube Dashboard. Each cell is the value of
// its coordinates (slicer, column tuple, row tuple): a measure aggregates the fact rows that match every coordinate
// of a hierarchy its group has (others are ignored), a calculated measure evaluates its expression there.
// Supported: members by key, ranges, Children, level Members, CurrentMember, Lag, Parent, Count, tuples, sets and
// crossjoins, NON EMPTY, NonEmpty, WHERE, WITH MEMBER/SET, arithmetic, IIf, IsEmpty, Sum, Avg, Divide, Round,
// TopCount, Order, Generate, PeriodsToDate, Properties("KEY").
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AnalysisServices.AdomdClient.Server
{
    /// <summary>
    /// Координаты ячейки: члены (или множества членов из среза) по иерархиям и текущая мера.
    /// </summary>
    internal class Context
    {
        public readonly Dictionary<string, Member[]> Coordinates = new Dictionary<string, Member[]>(StringComparer.OrdinalIgnoreCase);
        public Member Measure;

        /// <summary>
        /// Контекст, в котором члены кортежа заменяют координаты своих иерархий.
        /// </summary>
        public Context With(IEnumerable<Member> tuple)
        {
            var context = Copy();
            foreach (var member in tuple)
            {
                context.Set(member.Hierarchy, new[] { member });
            }
            return context;
        }

        /// <summary>
        /// Контекст, в котором каждая иерархия произведения множеств берёт все члены своего множителя.
        /// </summary>
        public Context With(List<List<Member>> factors)
        {
            var context = Copy();
            foreach (var factor in factors)
            {
                context.Set(factor[0].Hierarchy, factor.ToArray());
            }
            return context;
        }

        private Context Copy()
        {
            var context = new Context { Measure = Measure };
            foreach (var coordinate in Coordinates)
            {
                context.Coordinates.Add(coordinate.Key, coordinate.Value);
            }
            return context;
        }

        private void Set(Hierarchy hierarchy, Member[] members)
        {
            if (hierarchy.IsMeasures)
            {
                Measure = members[0];
            }
            else if (hierarchy.MonthLevel != null)
            {
                Coordinates.Remove("[Dates].[Date]");
                Coordinates.Remove("[Dates].[" + hierarchy.MonthLevel + "]");
            }
            else if (members.Any(m => m.IsAll))
            {
                Coordinates.Remove(hierarchy.Name);
            }
            else
            {
                Coordinates[hierarchy.Name] = members;
            }
        }

        /// <summary>
        /// Текущий член иерархии: единственный член её координаты или All.
        /// </summary>
        public Member Current(Hierarchy hierarchy)
        {
            Member[] members;
            if (hierarchy.MonthLevel != null)
            {
                foreach (var level in new[] { "Date", hierarchy.MonthLevel })
                {
                    if (Coordinates.TryGetValue("[Dates].[" + level + "]", out members) && members.Length == 1)
                    {
                        return DateLevels.Make(members[0].Hierarchy, members[0].From, hierarchy);
                    }
                }
                return hierarchy.All;
            }
            return Coordinates.TryGetValue(hierarchy.Name, out members) && members.Length == 1 ? members[0] : hierarchy.All;
        }
    }

    /// <summary>
    /// Множество кортежей; у произведения множеств членов одной иерархии каждое - Factors (кортежи строятся по запросу).
    /// </summary>
    internal class SetValue
    {
        private List<Member[]> _tuples;

        public List<List<Member>> Factors;

        public SetValue(List<Member[]> tuples)
        {
            _tuples = tuples;
        }

        public SetValue(List<List<Member>> factors)
        {
            Factors = factors;
        }

        public static SetValue Of(IEnumerable<Member> members)
        {
            return new SetValue(new List<List<Member>> { members.ToList() });
        }

        public List<Member[]> Tuples
        {
            get
            {
                if (_tuples == null)
                {
                    IEnumerable<Member[]> tuples = new[] { new Member[0] };
                    foreach (var factor in Factors)
                    {
                        var current = factor;
                        tuples = tuples.SelectMany(t => current.Select(m => t.Concat(new[] { m }).ToArray()));
                    }
                    _tuples = Factors.Any(f => f.Count == 0) ? new List<Member[]>() : tuples.ToList();
                }
                return _tuples;
            }
        }
    }

    /// <summary>
    /// Выполнение одного запроса MDX над кубом.
    /// </summary>
    internal class MdxQuery
    {
        private readonly ParsedQuery _query;
        private readonly Cube _cube;
        private readonly Dictionary<string, Node> _members;
        private readonly Dictionary<string, Node> _setNodes = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, SetValue> _sets = new Dictionary<string, SetValue>(StringComparer.OrdinalIgnoreCase);
        private Context _slicer = new Context();

        public MdxQuery(string text, Cube cube)
        {
            _query = MdxParser.ParseQuery(text);
            _cube = cube;
            _members = new Dictionary<string, Node>(cube.Def.Calculations, StringComparer.OrdinalIgnoreCase);
            foreach (var member in _query.Members)
            {
                _members[member.Key.Segments.Last().Name] = member.Value;
            }
            foreach (var set in _query.Sets)
            {
                _setNodes[set.Key.Segments.Last().Name] = set.Value;
            }
        }

        /// <summary>
        /// Оси (кортежи без пустых при NON EMPTY) и ячейки.
        /// </summary>
        public CellSet Execute()
        {
            if (_query.Where != null)
            {
                _slicer = _slicer.With(AsSet(Eval(_query.Where, _slicer)).Factors);
            }
            var axes = _query.Axes.Select(a => AsSet(Eval(a.Set, _slicer)).Tuples).ToList();
            var columns = axes.Count > 0 ? axes[0] : new List<Member[]> { new Member[0] };
            var rows = axes.Count > 1 ? axes[1] : new List<Member[]> { new Member[0] };
            var values = rows.Select(r => columns.Select(c => CellValue(_slicer.With(c).With(r))).ToArray()).ToList();
            if (axes.Count > 1 && _query.Axes[1].NonEmpty)
            {
                var keep = Enumerable.Range(0, rows.Count).Where(r => values[r].Any(v => v != null)).ToList();
                rows = keep.Select(r => rows[r]).ToList();
                values = keep.Select(r => values[r]).ToList();
            }
            if (axes.Count > 0 && _query.Axes[0].NonEmpty)
            {
                var keep = Enumerable.Range(0, columns.Count).Where(c => values.Any(r => r[c] != null)).ToList();
                columns = keep.Select(c => columns[c]).ToList();
                values = values.Select(r => keep.Select(c => r[c]).ToArray()).ToList();
            }
            var result = new List<Axis>();
            if (axes.Count > 0)
            {
                result.Add(ToAxis(columns));
            }
            if (axes.Count > 1)
            {
                result.Add(ToAxis(rows));
            }
            return new CellSet(result, values.SelectMany(r => r).ToArray(), columns.Count);
        }

        private static Axis ToAxis(List<Member[]> tuples)
        {
            return new Axis(tuples.Select(t => new Tuple(t.Select(m => new AdomdClient.Member(m.Caption)).ToList())).ToList());
        }

        /// <summary>
        /// Значение ячейки: мера контекста (по умолчанию - первая мера куба); null - пусто.
        /// </summary>
        private object CellValue(Context context)
        {
            var measure = context.Measure != null ? context.Measure.Key : _cube.Def.DefaultMeasure;
            Node calculation;
            return _members.TryGetValue(measure, out calculation) ? Value(calculation, context) : Aggregate(_cube.Def.Measures[measure], context);
        }

        /// <summary>
        /// Агрегат меры по строкам фактов её группы, подходящим под координаты связанных с группой иерархий.
        /// </summary>
        private object Aggregate(MeasureDef measure, Context context)
        {
            var data = _cube.Group(measure.Group);
            var index = measure.Group.Measures.IndexOf(measure);
            var rows = Matching(data, context, false);
            if (measure.Aggregate == "distinct")
            {
                var distinct = rows.Select(r => r.Values[index]).Where(v => v != null).Distinct().Count();
                return distinct == 0 ? null : (object)distinct;
            }
            var values = rows.Select(r => r.Values[index]).Where(v => v != null).Cast<double>().ToList();
            return values.Count == 0 ? null : (object)values.Sum();
        }

        /// <summary>
        /// Строки группы под координатами контекста; strict - null, если у группы нет какой-то из иерархий контекста.
        /// </summary>
        private IEnumerable<FactRow> Matching(GroupData data, Context context, bool strict)
        {
            var checks = new List<Func<FactRow, bool>>();
            List<FactRow> candidates = null;
            foreach (var coordinate in context.Coordinates)
            {
                var members = coordinate.Value;
                int column;
                if (members[0].Hierarchy.DateLevel != null)
                {
                    if (data.Def.Date == null)
                    {
                        if (strict)
                        {
                            return null;
                        }
                        continue;
                    }
                    checks.Add(r => r.Date.HasValue && members.Any(m => m.From <= r.Date.Value && r.Date.Value <= m.To));
                    candidates = Smaller(candidates, data.Between(members.Min(m => m.From), members.Max(m => m.To)));
                }
                else if (data.Columns.TryGetValue(coordinate.Key, out column))
                {
                    var keys = new HashSet<string>(members.Select(m => m.Key));
                    checks.Add(r => r.Keys[column] != null && keys.Contains(r.Keys[column]));
                    var index = data.Index(column);
                    List<FactRow> found;
                    candidates = Smaller(candidates, keys.SelectMany(k => index.TryGetValue(k, out found) ? found : Enumerable.Empty<FactRow>()).ToList());
                }
                else if (strict)
                {
                    return null;
                }
            }
            return (candidates ?? data.Rows).Where(r => checks.All(c => c(r)));
        }

        private static List<FactRow> Smaller(List<FactRow> a, List<FactRow> b)
        {
            return a == null || b.Count < a.Count ? b : a;
        }

        /// <summary>
        /// Есть ли строки фактов под координатами в какой-нибудь группе, связанной со всеми ними (NonEmpty без мер).
        /// </summary>
        private bool Exists(Context context)
        {
            return _cube.Def.Groups.Any(g =>
            {
                var rows = Matching(_cube.Group(g), context, true);
                return rows != null && rows.Any();
            });
        }

        /// <summary>
        /// Значение выражения: число, строка, логическое или null.
        /// </summary>
        private object Value(Node node, Context context)
        {
            return ValueOf(Eval(node, context), context);
        }

        /// <summary>
        /// Значение вычисленного узла: член, кортеж или множество из одного кортежа дают значение ячейки.
        /// </summary>
        private object ValueOf(object result, Context context)
        {
            var member = result as Member;
            if (member != null)
            {
                return CellValue(context.With(new[] { member }));
            }
            var tuple = result as Member[];
            if (tuple != null)
            {
                return CellValue(context.With(tuple));
            }
            var hierarchy = result as Hierarchy;
            if (hierarchy != null)
            {
                return CellValue(context.With(new[] { hierarchy.All }));
            }
            var set = result as SetValue;
            if (set != null)
            {
                return CellValue(context.With(set.Tuples.Single()));
            }
            return result;
        }

        private double? Number(Node node, Context context)
        {
            return ToNumber(Value(node, context));
        }

        private static double? ToNumber(object value)
        {
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            return value == null ? (double?)null : Convert.ToDouble(value);
        }

        private bool Truth(Node node, Context context)
        {
            var value = Number(node, context);
            return value.HasValue && value.Value != 0;
        }

        /// <summary>
        /// Вычисляет узел: член, кортеж (Member[]), множество, иерархия, уровень или значение.
        /// </summary>
        private object Eval(Node node, Context context)
        {
            var literal = node as Literal;
            if (literal != null)
            {
                return literal.Value;
            }
            var path = node as PathNode;
            if (path != null)
            {
                return Resolve(path, context);
            }
            var list = node as ListNode;
            if (list != null)
            {
                if (list.Set)
                {
                    return Union(list.Items.Select(i => AsSet(Eval(i, context))).ToList());
                }
                return list.Items.SelectMany(i => AsTuple(Eval(i, context))).ToArray();
            }
            var call = node as CallNode;
            if (call != null)
            {
                return Call(call.Name.ToUpperInvariant(), call.Args, context);
            }
            var unary = node as UnaryNode;
            if (unary != null)
            {
                return -Number(unary.Operand, context);
            }
            var binary = (BinaryNode)node;
            switch (binary.Op)
            {
                case ":":
                    return Range(AsMember(Eval(binary.Left, context)), AsMember(Eval(binary.Right, context)));
            }
            var left = Eval(binary.Left, context);
            if (binary.Op == "*" && (left is SetValue || binary.Right is ListNode && ((ListNode)binary.Right).Set))
            {
                return Crossjoin(AsSet(left), AsSet(Eval(binary.Right, context)));
            }
            var a = ToNumber(ValueOf(left, context));
            var b = Number(binary.Right, context);
            switch (binary.Op)
            {
                case "-": return a == null && b == null ? null : (object)((a ?? 0) - (b ?? 0));
                case "*": return a * b;
                // A zero divisor gives an empty cell in this stub, while Analysis Services returns
                // infinity for a nonzero number divided by zero.
                default: return b == 0 ? null : a / b;
            }
        }

        private object Call(string name, List<Node> args, Context context)
        {
            switch (name)
            {
                case "SUM":
                    return Sum(AsSet(Eval(args[0], context)), args[1], context);
                case "AVG":
                    var values = Values(AsSet(Eval(args[0], context)), args[1], context).Where(v => v != null).ToList();
                    return values.Count == 0 ? null : values.Average();
                case "DIVIDE":
                    var divisor = Number(args[1], context);
                    if (divisor == null || divisor == 0)
                    {
                        return args.Count > 2 ? Number(args[2], context) : null;
                    }
                    return Number(args[0], context) / divisor;
                case "ROUND":
                    var value = Number(args[0], context);
                    return value.HasValue ? Math.Round(value.Value, (int)Number(args[1], context).Value, MidpointRounding.AwayFromZero) : (double?)null;
                case "IIF":
                    return Value(Truth(args[0], context) ? args[1] : args[2], context);
                case "ISEMPTY":
                    return Value(args[0], context) == null;
                case "NONEMPTY":
                    var set = AsSet(Eval(args[0], context));
                    // Without a second argument this stub keeps a tuple only if some group that
                    // relates to all the coordinates has fact rows under them; the server instead
                    // evaluates against the measure in the current context.
                    var measures = args.Count > 1 ? AsSet(Eval(args[1], context)).Tuples : null;
                    return new SetValue(set.Tuples.Where(t => measures == null
                        ? Exists(context.With(t))
                        : measures.Any(m => CellValue(context.With(t).With(m)) != null)).ToList());
                case "TOPCOUNT":
                    var top = AsSet(Eval(args[0], context)).Tuples;
                    if (args.Count > 2)
                    {
                        top = top.OrderByDescending(t => Number(args[2], context.With(t)) ?? double.MinValue).ToList();
                    }
                    return new SetValue(top.Take((int)Number(args[1], context).Value).ToList());
                case "ORDER":
                    var tuples = AsSet(Eval(args[0], context)).Tuples;
                    Func<Member[], object> key = t => Value(args[1], context.With(t));
                    var comparer = Comparer<object>.Create(CompareValues);
                    // The third argument is read without a check, so Order with two arguments
                    // fails here, whereas MDX sorts ascending when the direction is omitted.
                    var descending = Eval(args[2], context).ToString().ToUpperInvariant().EndsWith("DESC");
                    return new SetValue((descending ? tuples.OrderByDescending(key, comparer) : tuples.OrderBy(key, comparer)).ToList());
                case "GENERATE":
                    var generated = new List<Member[]>();
                    var seen = new HashSet<string>();
                    foreach (var tuple in AsSet(Eval(args[0], context)).Tuples)
                    {
                        generated.AddRange(AsSet(Eval(args[1], context.With(tuple))).Tuples.Where(t => seen.Add(string.Join("|", t.Select(m => m.Id)))));
                    }
                    return new SetValue(generated);
                case "PERIODSTODATE":
                    var levelName = ((Level)Eval(args[0], context)).Name;
                    var member = AsMember(Eval(args[1], context));
                    if (member == null || member.IsAll || member.Hierarchy.DateLevel == null)
                    {
                        return SetValue.Of(new Member[0]);
                    }
                    return SetValue.Of(DateLevels.Range(member.Hierarchy, DateLevels.Begin(levelName, member.From), member.From, member.User));
                default:
                    throw new NotSupportedException("Функция " + name + " не поддерживается");
            }
        }

        /// <summary>
        /// Порядок значений в Order: пустые первыми, строки (ключи членов) - как ключи, числа - по величине.
        /// </summary>
        private static int CompareValues(object a, object b)
        {
            if (a == null || b == null)
            {
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            }
            return a is string ? KeyComparer.Compare((string)a, (string)b) : Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
        }

        private object Sum(SetValue set, Node expression, Context context)
        {
            MeasureDef measure;
            int sign;
            if (set.Factors != null && set.Factors.All(f => f.Count > 0 && !f[0].Hierarchy.IsMeasures)
                && AdditiveMeasure(expression, context, out measure, out sign))
            {
                var total = Aggregate(measure, context.With(set.Factors));
                return total == null ? null : (object)(sign * Convert.ToDouble(total));
            }
            var values = Values(set, expression, context).Where(v => v != null).ToList();
            return values.Count == 0 ? null : (object)values.Sum();
        }

        /// <summary>
        /// Выражение - мера с агрегатом sum (возможно, со знаком минус или через вычисляемую меру-синоним):
        /// её сумма по множеству - агрегат по строкам всех его членов сразу.
        /// </summary>
        private bool AdditiveMeasure(Node expression, Context context, out MeasureDef measure, out int sign)
        {
            measure = null;
            sign = 1;
            var unary = expression as UnaryNode;
            if (unary != null)
            {
                var result = AdditiveMeasure(unary.Operand, context, out measure, out sign);
                sign = -sign;
                return result;
            }
            var path = expression as PathNode;
            if (path == null || path.Segments[0].Name != "Measures" || path.Segments.Count != 2)
            {
                return false;
            }
            var name = path.Segments[1].Name;
            Node calculation;
            if (_members.TryGetValue(name, out calculation))
            {
                return AdditiveMeasure(calculation, context, out measure, out sign);
            }
            return _cube.Def.Measures.TryGetValue(name, out measure) && measure.Aggregate == "sum";
        }

        private IEnumerable<double?> Values(SetValue set, Node expression, Context context)
        {
            return set.Tuples.Select(t => Number(expression, context.With(t)));
        }

        /// <summary>
        /// Путь: мера, иерархия, член по ключу, уровень, именованное множество и методы после них.
        /// </summary>
        private object Resolve(PathNode path, Context context)
        {
            var segments = path.Segments;
            object current;
            var i = 1;
            if (segments.Count == 1 && !segments[0].Bracketed)
            {
                // A lone unbracketed name evaluates to its own text here, which is how flags such
                // as DESC reach Order; MDX looks up such a name as a cube object, the same as a
                // bracketed name.
                return segments[0].Name;
            }
            Hierarchy hierarchy = null;
            if (segments.Count > 1 && segments[1].Bracketed && !segments[1].Key)
            {
                hierarchy = _cube.FindHierarchy("[" + segments[0].Name + "].[" + segments[1].Name + "]");
            }
            if (segments[0].Name == "Measures" && segments.Count > 1)
            {
                current = new Member(_cube.Measures, segments[1].Name, segments[1].Name);
                i = 2;
            }
            else if (hierarchy != null)
            {
                current = hierarchy;
                i = 2;
                var keys = segments.Skip(2).TakeWhile(s => s.Key).Select(s => s.Name).ToArray();
                if (keys.Length > 0)
                {
                    current = hierarchy.Find(keys);
                    i += keys.Length;
                }
                else if (segments.Count > 2 && segments[2].Bracketed)
                {
                    current = new Level { Hierarchy = hierarchy, Name = segments[2].Name };
                    i = 3;
                }
            }
            else if (segments.Count == 1 && _setNodes.ContainsKey(segments[0].Name))
            {
                SetValue set;
                if (!_sets.TryGetValue(segments[0].Name, out set))
                {
                    _sets.Add(segments[0].Name, set = AsSet(Eval(_setNodes[segments[0].Name], _slicer)));
                }
                current = set;
            }
            else
            {
                throw new InvalidOperationException("Объект " + string.Join(".", segments.Select(s => s.Bracketed ? "[" + s.Name + "]" : s.Name)) + " не найден в кубе");
            }
            for (; i < segments.Count; i++)
            {
                current = Method(current, segments[i], context);
            }
            return current;
        }

        private object Method(object target, Segment segment, Context context)
        {
            var name = segment.Name.ToUpperInvariant();
            var hierarchy = target as Hierarchy;
            if (hierarchy != null)
            {
                switch (name)
                {
                    case "CURRENTMEMBER": return context.Current(hierarchy);
                    case "CHILDREN": return SetValue.Of(hierarchy.Members);
                }
            }
            var level = target as Level;
            if (level != null && name == "MEMBERS")
            {
                return SetValue.Of(level.Hierarchy.Members);
            }
            var set = target as SetValue;
            if (set != null && name == "COUNT")
            {
                return set.Tuples.Count;
            }
            var member = target as Member;
            if (member != null)
            {
                switch (name)
                {
                    case "LAG": return member.Lag((int)Number(segment.Args[0], context).Value);
                    case "PARENT": return member.Parent();
                    case "CHILDREN": return SetValue.Of(member.Children());
                    // Any property name gives the member key here; in MDX, Properties returns the
                    // property that is named, such as the caption or name.
                    case "PROPERTIES": return member.Key;
                }
            }
            throw new NotSupportedException("Метод " + segment.Name + " не поддерживается");
        }

        private static Member AsMember(object value)
        {
            var hierarchy = value as Hierarchy;
            if (hierarchy != null)
            {
                // A hierarchy always converts to its All member here; Analysis Services uses the
                // hierarchy's default member, which is All unless the cube defines another.
                return hierarchy.All;
            }
            var tuple = value as Member[];
            return tuple != null && tuple.Length == 1 ? tuple[0] : (Member)value;
        }

        private static Member[] AsTuple(object value)
        {
            return value as Member[] ?? (value is SetValue ? ((SetValue)value).Tuples.Single() : new[] { AsMember(value) });
        }

        private static SetValue AsSet(object value)
        {
            var set = value as SetValue;
            if (set != null)
            {
                return set;
            }
            var tuple = value as Member[];
            if (tuple != null)
            {
                return new SetValue(tuple.Select(m => new List<Member> { m }).ToList());
            }
            var member = AsMember(value);
            return member == null ? SetValue.Of(new Member[0]) : SetValue.Of(new[] { member });
        }

        /// <summary>
        /// Объединение множеств в порядке перечисления; множества членов одной иерархии остаются одним множителем.
        /// </summary>
        private static SetValue Union(List<SetValue> sets)
        {
            if (sets.Count == 1)
            {
                return sets[0];
            }
            var members = sets.Where(s => s.Factors != null && s.Factors.Count == 1).SelectMany(s => s.Factors[0]).ToList();
            if (sets.All(s => s.Factors != null && s.Factors.Count == 1) && members.Select(m => m.Hierarchy).Distinct().Count() <= 1)
            {
                return SetValue.Of(members);
            }
            return new SetValue(sets.SelectMany(s => s.Tuples).ToList());
        }

        private static SetValue Crossjoin(SetValue a, SetValue b)
        {
            if (a.Factors != null && b.Factors != null)
            {
                return new SetValue(a.Factors.Concat(b.Factors).ToList());
            }
            return new SetValue(a.Tuples.SelectMany(x => b.Tuples.Select(y => x.Concat(y).ToArray())).ToList());
        }

        /// <summary>
        /// Диапазон from:to: периоды дат или члены иерархии с ключами между ключами концов.
        /// </summary>
        private static SetValue Range(Member from, Member to)
        {
            if (from == null || to == null)
            {
                return SetValue.Of(new Member[0]);
            }
            if (from.Hierarchy.DateLevel != null)
            {
                return SetValue.Of(DateLevels.Range(from.Hierarchy, from.From, to.From, from.User));
            }
            return SetValue.Of(from.Hierarchy.Members.Where(m => KeyComparer.Compare(from.Key, m.Key) <= 0 && KeyComparer.Compare(m.Key, to.Key) <= 0));
        }
    }
}
