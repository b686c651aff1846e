// Stand-in: the SQL generator of an EF 6 provider for MariaDB/MySQL (no such provider is served).
// It turns the command trees EF hands over (queries, inserts, updates, deletes) into MariaDB SQL.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;
using MySqlConnector;

namespace EntityFramework.MySqlConnector
{
    /// <summary>
    /// Значение в SQL: столбец (Sql) или запись из именованных полей (Fields).
    /// </summary>
    internal class Sym
    {
        public string Sql;
        public List<KeyValuePair<string, Sym>> Fields;

        public Sym Field(string name)
        {
            return Fields.First(f => f.Key == name).Value;
        }
    }

    /// <summary>
    /// Один SELECT; следующие операторы дерева добавляются в него, пока порядок предложений SQL это позволяет.
    /// </summary>
    internal class Stmt
    {
        public string From;
        public bool IsJoin, Grouped, Distinct;
        public List<string> Where = new List<string>(), Having = new List<string>(), GroupBy = new List<string>(), OrderBy = new List<string>();
        /// <summary>Список выборки; null - ещё не задан.</summary>
        public List<string> Select;
        /// <summary>Строка результата выражениями, действующими внутри этого SELECT.</summary>
        public Sym Row;
        /// <summary>Строка результата именами столбцов Select.</summary>
        public Sym Out;
        public string Limit, Offset;

        public bool Plain
        {
            get { return Select == null && Where.Count == 0 && OrderBy.Count == 0 && Limit == null && Offset == null; }
        }
    }

    /// <summary>
    /// Строит текст SQL по дереву команды EF.
    /// </summary>
    internal class SqlGenerator
    {
        private readonly Dictionary<string, Sym> vars = new Dictionary<string, Sym>();
        // Для DML константы уходят в параметры; в запросах они пишутся литералами.
        private readonly List<MySqlParameter> parameters;
        private int aliases;

        public SqlGenerator(List<MySqlParameter> parameters)
        {
            this.parameters = parameters;
        }

        public static string Q(string name)
        {
            return "`" + name + "`";
        }

        public string Query(DbQueryCommandTree tree)
        {
            var s = Rel(tree.Query, "t0");
            Seal(s);
            return ToSql(s);
        }

        public string Modification(DbModificationCommandTree tree)
        {
            var set = ((DbScanExpression)tree.Target.Expression).Target;
            var table = Q(set.Table ?? set.Name);
            vars[tree.Target.VariableName] = Columns(set.ElementType, "");
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                var columns = clauses.Select(c => Sql(c.Property)).ToList();
                var values = clauses.Select(c => Sql(c.Value)).ToList();
                var sql = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")";
                if (insert.Returning == null)
                {
                    return sql;
                }
                // Ключ новой строки: заданные значения, а автоинкрементный столбец - LAST_INSERT_ID().
                var key = set.ElementType.KeyMembers.Select(k =>
                {
                    var i = columns.IndexOf(Q(k.Name));
                    return Q(k.Name) + " = " + (i >= 0 ? values[i] : "LAST_INSERT_ID()");
                });
                return sql + ";\nSELECT " + Returning(insert.Returning) + " FROM " + table + " WHERE " + string.Join(" AND ", key);
            }
            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                var sets = update.SetClauses.Cast<DbSetClause>().Select(c => Sql(c.Property) + " = " + Sql(c.Value)).ToList();
                if (sets.Count == 0)
                {
                    var k = Q(set.ElementType.KeyMembers[0].Name);
                    sets.Add(k + " = " + k);
                }
                // Столбцов, вычисляемых сервером при изменении, в моделях нет: UPDATE ничего не возвращает.
                return "UPDATE " + table + " SET " + string.Join(", ", sets) + " WHERE " + Sql(update.Predicate);
            }
            return "DELETE FROM " + table + " WHERE " + Sql(((DbDeleteCommandTree)tree).Predicate);
        }

        private string Returning(DbExpression returning)
        {
            return string.Join(", ", ((DbNewInstanceExpression)returning).Arguments.Select(Sql));
        }

        private static Sym Columns(EntityTypeBase type, string prefix)
        {
            return new Sym { Fields = type.Members.OfType<EdmProperty>().Select(p => Field(p.Name, new Sym { Sql = prefix + Q(p.Name) })).ToList() };
        }

        private static KeyValuePair<string, Sym> Field(string name, Sym value)
        {
            return new KeyValuePair<string, Sym>(name, value);
        }

        private string Alias()
        {
            return "t" + ++aliases;
        }

        // ---------------- Реляционные выражения ----------------

        private Stmt Rel(DbExpression e, string alias)
        {
            Stmt s;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    var set = ((DbScanExpression)e).Target;
                    return new Stmt { From = Q(set.Table ?? set.Name) + " AS " + Q(alias), Row = Columns(set.ElementType, Q(alias) + ".") };
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    s = Input(filter.Input, x => !x.Distinct && x.Limit == null && x.Offset == null);
                    (s.Grouped ? s.Having : s.Where).Add(Sql(filter.Predicate));
                    return s;
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    s = Input(project.Input, x => !x.Distinct);
                    SetSelect(s, Value(project.Projection));
                    return s;
                case DbExpressionKind.Sort:
                    var sort = (DbSortExpression)e;
                    s = Input(sort.Input, x => x.Limit == null && x.Offset == null);
                    s.OrderBy = sort.SortOrder.Select(Key).ToList();
                    return s;
                case DbExpressionKind.Skip:
                    var skip = (DbSkipExpression)e;
                    s = Input(skip.Input, x => x.Limit == null && x.Offset == null);
                    s.OrderBy = skip.SortOrder.Select(Key).ToList();
                    s.Offset = Sql(skip.Count);
                    return s;
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    s = Rel(limit.Argument, alias);
                    if (s.Limit != null)
                    {
                        s = Wrap(s, alias);
                    }
                    s.Limit = Sql(limit.Limit);
                    return s;
                case DbExpressionKind.Distinct:
                    s = Rel(((DbDistinctExpression)e).Argument, alias);
                    if (s.Limit != null || s.Offset != null)
                    {
                        s = Wrap(s, alias);
                    }
                    Seal(s);
                    s.Distinct = true;
                    return s;
                case DbExpressionKind.GroupBy:
                    return GroupBy((DbGroupByExpression)e);
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                    var join = (DbJoinExpression)e;
                    s = new Stmt { IsJoin = true, Row = new Sym { Fields = new List<KeyValuePair<string, Sym>>() } };
                    s.From = FromItem(join.Left, s) + (e.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : " LEFT OUTER JOIN ")
                        + FromItem(join.Right, s) + " ON " + Sql(join.JoinCondition);
                    return s;
                case DbExpressionKind.CrossJoin:
                    s = new Stmt { IsJoin = true, Row = new Sym { Fields = new List<KeyValuePair<string, Sym>>() } };
                    s.From = string.Join(" CROSS JOIN ", ((DbCrossJoinExpression)e).Inputs.Select(b => FromItem(b, s)).ToList());
                    return s;
                case DbExpressionKind.CrossApply:
                case DbExpressionKind.OuterApply:
                    return Apply((DbApplyExpression)e);
                case DbExpressionKind.UnionAll:
                case DbExpressionKind.Intersect:
                case DbExpressionKind.Except:
                    var binary = (DbBinaryExpression)e;
                    var left = Rel(binary.Left, Alias());
                    Seal(left);
                    var right = Rel(binary.Right, Alias());
                    Seal(right);
                    var op = e.ExpressionKind == DbExpressionKind.UnionAll ? " UNION ALL " : e.ExpressionKind == DbExpressionKind.Intersect ? " INTERSECT " : " EXCEPT ";
                    return new Stmt { From = "((" + ToSql(left) + ")" + op + "(" + ToSql(right) + ")) AS " + Q(alias), Row = Requalify(left.Out, Q(alias) + ".") };
                case DbExpressionKind.NewInstance:
                    // Коллекция из перечисленных элементов (например, одна строка SingleRowTable).
                    var rows = ((DbNewInstanceExpression)e).Arguments.Select(a =>
                    {
                        var row = new Stmt();
                        SetSelect(row, Value(a));
                        return row;
                    }).ToList();
                    return new Stmt { From = "(" + string.Join(" UNION ALL ", rows.Select(r => ToSql(r))) + ") AS " + Q(alias), Row = Requalify(rows[0].Out, Q(alias) + ".") };
                default:
                    throw new NotSupportedException("MariaDB: выражение " + e.ExpressionKind + " не поддерживается");
            }
        }

        // Вход оператора: дописывается в тот же SELECT, если можно, иначе становится подзапросом.
        private Stmt Input(DbExpressionBinding input, Func<Stmt, bool> canMerge)
        {
            var s = Rel(input.Expression, input.VariableName);
            if (!canMerge(s))
            {
                s = Wrap(s, input.VariableName);
            }
            vars[input.VariableName] = s.Row;
            return s;
        }

        private Stmt GroupBy(DbGroupByExpression g)
        {
            var s = Rel(g.Input.Expression, g.Input.VariableName);
            if (s.Grouped || s.Distinct || s.Limit != null || s.Offset != null)
            {
                s = Wrap(s, g.Input.VariableName);
            }
            vars[g.Input.VariableName] = vars[g.Input.GroupVariableName] = s.Row;
            s.OrderBy.Clear();
            var names = ((RowType)((CollectionType)g.ResultType.EdmType).TypeUsage.EdmType).Properties;
            var fields = new List<KeyValuePair<string, Sym>>();
            foreach (var key in g.Keys)
            {
                var sql = Sql(key);
                // Число в GROUP BY MariaDB поняла бы как номер столбца.
                if (!(key is DbConstantExpression))
                {
                    s.GroupBy.Add(sql);
                }
                fields.Add(Field(names[fields.Count].Name, new Sym { Sql = sql }));
            }
            foreach (DbFunctionAggregate a in g.Aggregates)
            {
                var name = a.Function.Name == "BigCount" ? "COUNT" : a.Function.Name.ToUpperInvariant();
                var sql = name + "(" + (a.Distinct ? "DISTINCT " : "") + string.Join(", ", a.Arguments.Select(Sql)) + ")";
                fields.Add(Field(names[fields.Count].Name, new Sym { Sql = sql }));
            }
            SetSelect(s, new Sym { Fields = fields });
            s.Grouped = true;
            return s;
        }

        // В MariaDB нет LATERAL: правая часть APPLY (не больше одной строки) становится скалярными
        // подзапросами, по одному на каждый её столбец.
        private Stmt Apply(DbApplyExpression apply)
        {
            var s = Rel(apply.Input.Expression, apply.Input.VariableName);
            if (!s.Plain)
            {
                s = Wrap(s, apply.Input.VariableName);
            }
            vars[apply.Input.VariableName] = s.Row;
            var right = Rel(apply.Apply.Expression, apply.Apply.VariableName);
            if (right.Offset != null || right.Limit != "1" && !(right.Grouped && right.GroupBy.Count == 0))
            {
                throw new NotSupportedException("MariaDB: APPLY с несколькими строками справа не поддерживается");
            }
            var values = Scalars(right, right.Row);
            if (apply.ExpressionKind == DbExpressionKind.CrossApply)
            {
                Seal(right);
                s.Where.Add("EXISTS (" + ToSql(right) + ")");
            }
            s.Row = new Sym { Fields = new List<KeyValuePair<string, Sym>> { Field(apply.Input.VariableName, s.Row), Field(apply.Apply.VariableName, values) } };
            return s;
        }

        private static Sym Scalars(Stmt s, Sym value)
        {
            return value.Fields == null
                ? new Sym { Sql = "(" + ToSql(s, value.Sql + " AS `C1`") + ")" }
                : new Sym { Fields = value.Fields.Select(f => Field(f.Key, Scalars(s, f.Value))).ToList() };
        }

        private string FromItem(DbExpressionBinding input, Stmt join)
        {
            var s = Rel(input.Expression, input.VariableName);
            string from;
            if (s.Plain)
            {
                from = s.IsJoin ? "(" + s.From + ")" : s.From;
            }
            else
            {
                s = Wrap(s, input.VariableName);
                from = s.From;
            }
            vars[input.VariableName] = s.Row;
            join.Row.Fields.Add(Field(input.VariableName, s.Row));
            return from;
        }

        private Stmt Wrap(Stmt s, string alias)
        {
            Seal(s);
            // MariaDB не хранит порядок строк подзапроса без LIMIT: сортировка уходит во внешний SELECT
            // через дополнительные столбцы подзапроса.
            var order = new List<string>();
            if (s.Limit == null && s.Offset == null)
            {
                foreach (var key in s.OrderBy)
                {
                    var i = key.LastIndexOf(' ');
                    var name = "O" + (s.Select.Count + 1);
                    s.Select.Add(key.Substring(0, i) + " AS " + Q(name));
                    order.Add(Q(alias) + "." + Q(name) + key.Substring(i));
                }
                s.OrderBy = new List<string>();
            }
            return new Stmt { From = "(" + ToSql(s) + ") AS " + Q(alias), Row = Requalify(s.Out, Q(alias) + "."), OrderBy = order };
        }

        private static Sym Requalify(Sym names, string prefix)
        {
            return names.Fields == null
                ? new Sym { Sql = prefix + Q(names.Sql) }
                : new Sym { Fields = names.Fields.Select(f => Field(f.Key, Requalify(f.Value, prefix))).ToList() };
        }

        private static void Seal(Stmt s)
        {
            if (s.Select == null)
            {
                SetSelect(s, s.Row);
            }
        }

        // Столбцы называются по порядку (C1, C2, ...): EF читает результат по номерам столбцов.
        private static void SetSelect(Stmt s, Sym value)
        {
            s.Select = new List<string>();
            s.Row = value;
            s.Out = Flatten(value, s.Select);
        }

        private static Sym Flatten(Sym value, List<string> select)
        {
            if (value.Fields == null)
            {
                var name = "C" + (select.Count + 1);
                select.Add(value.Sql + " AS " + Q(name));
                return new Sym { Sql = name };
            }
            return new Sym { Fields = value.Fields.Select(f => Field(f.Key, Flatten(f.Value, select))).ToList() };
        }

        private static string ToSql(Stmt s, string select = null)
        {
            var sql = new StringBuilder("SELECT ");
            if (s.Distinct)
            {
                sql.Append("DISTINCT ");
            }
            sql.Append(select ?? string.Join(", ", s.Select));
            if (s.From != null)
            {
                sql.Append(" FROM ").Append(s.From);
            }
            Clause(sql, " WHERE ", s.Where, " AND ");
            Clause(sql, " GROUP BY ", s.GroupBy, ", ");
            Clause(sql, " HAVING ", s.Having, " AND ");
            Clause(sql, " ORDER BY ", s.OrderBy, ", ");
            if (s.Limit != null || s.Offset != null)
            {
                sql.Append(" LIMIT ").Append(s.Limit ?? "18446744073709551615");
            }
            if (s.Offset != null)
            {
                sql.Append(" OFFSET ").Append(s.Offset);
            }
            return sql.ToString();
        }

        private static void Clause(StringBuilder sql, string keyword, List<string> items, string separator)
        {
            if (items.Count > 0)
            {
                sql.Append(keyword).Append(string.Join(separator, separator == ", " ? items : items.Select(i => "(" + i + ")")));
            }
        }

        private string Key(DbSortClause key)
        {
            return Sql(key.Expression) + (key.Ascending ? " ASC" : " DESC");
        }

        // ---------------- Скалярные выражения ----------------

        private Sym Value(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.VariableReference:
                    return vars[((DbVariableReferenceExpression)e).VariableName];
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)e;
                    return Value(property.Instance).Field(property.Property.Name);
                case DbExpressionKind.NewInstance:
                    if (e.ResultType.EdmType is RowType)
                    {
                        var n = (DbNewInstanceExpression)e;
                        var props = ((RowType)e.ResultType.EdmType).Properties;
                        return new Sym { Fields = n.Arguments.Select((a, i) => Field(props[i].Name, Value(a))).ToList() };
                    }
                    break;
            }
            return new Sym { Sql = Sql(e) };
        }

        private string Sql(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return Literal(((DbConstantExpression)e).Value);
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.VariableReference:
                case DbExpressionKind.Property:
                    var sym = Value(e);
                    if (sym.Sql == null)
                    {
                        throw new NotSupportedException("MariaDB: запись вместо значения");
                    }
                    return sym.Sql;
                case DbExpressionKind.Equals: return Binary(e, " = ");
                case DbExpressionKind.NotEquals: return Binary(e, " <> ");
                case DbExpressionKind.GreaterThan: return Binary(e, " > ");
                case DbExpressionKind.GreaterThanOrEquals: return Binary(e, " >= ");
                case DbExpressionKind.LessThan: return Binary(e, " < ");
                case DbExpressionKind.LessThanOrEquals: return Binary(e, " <= ");
                case DbExpressionKind.And: return Binary(e, " AND ");
                case DbExpressionKind.Or: return Binary(e, " OR ");
                case DbExpressionKind.Plus: return Arithmetic(e, " + ");
                case DbExpressionKind.Minus: return Arithmetic(e, " - ");
                case DbExpressionKind.Multiply: return Arithmetic(e, " * ");
                case DbExpressionKind.Modulo: return Arithmetic(e, " % ");
                case DbExpressionKind.Divide:
                    var kind = ((PrimitiveType)e.ResultType.EdmType).PrimitiveTypeKind;
                    var integer = kind == PrimitiveTypeKind.Int32 || kind == PrimitiveTypeKind.Int64 || kind == PrimitiveTypeKind.Int16 || kind == PrimitiveTypeKind.Byte;
                    return Arithmetic(e, integer ? " DIV " : " / ");
                case DbExpressionKind.UnaryMinus:
                    return "(-" + Sql(((DbArithmeticExpression)e).Arguments[0]) + ")";
                case DbExpressionKind.Not:
                    return "(NOT " + Sql(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Like:
                    var like = (DbLikeExpression)e;
                    return "(" + Sql(like.Argument) + " LIKE " + Sql(like.Pattern)
                        + (like.Escape.ExpressionKind == DbExpressionKind.Null ? "" : " ESCAPE " + Sql(like.Escape)) + ")";
                case DbExpressionKind.In:
                    var @in = (DbInExpression)e;
                    return @in.List.Count == 0 ? "0" : "(" + Sql(@in.Item) + " IN (" + string.Join(", ", @in.List.Select(Sql)) + "))";
                case DbExpressionKind.Case:
                    var @case = (DbCaseExpression)e;
                    var sql = new StringBuilder("CASE");
                    for (int i = 0; i < @case.When.Count; i++)
                    {
                        sql.Append(" WHEN ").Append(Sql(@case.When[i])).Append(" THEN ").Append(Sql(@case.Then[i]));
                    }
                    return sql.Append(" ELSE ").Append(Sql(@case.Else)).Append(" END").ToString();
                case DbExpressionKind.Cast:
                    return Cast(Sql(((DbCastExpression)e).Argument), e.ResultType);
                case DbExpressionKind.Function:
                    return Function((DbFunctionExpression)e);
                case DbExpressionKind.Element:
                    return "(" + Subquery(((DbElementExpression)e).Argument) + ")";
                case DbExpressionKind.IsEmpty:
                    return "(NOT EXISTS (" + Subquery(((DbIsEmptyExpression)e).Argument) + "))";
                default:
                    throw new NotSupportedException("MariaDB: выражение " + e.ExpressionKind + " не поддерживается");
            }
        }

        private string Subquery(DbExpression e)
        {
            var s = Rel(e, Alias());
            Seal(s);
            return ToSql(s);
        }

        private string Binary(DbExpression e, string op)
        {
            var b = (DbBinaryExpression)e;
            return "(" + Sql(b.Left) + op + Sql(b.Right) + ")";
        }

        private string Arithmetic(DbExpression e, string op)
        {
            var a = ((DbArithmeticExpression)e).Arguments;
            return "(" + Sql(a[0]) + op + Sql(a[1]) + ")";
        }

        private string Literal(object value)
        {
            if (parameters != null)
            {
                var p = new MySqlParameter("p" + parameters.Count, value);
                parameters.Add(p);
                return "@" + p.ParameterName;
            }
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            if (value is string)
            {
                return "'" + ((string)value).Replace("\\", "\\\\").Replace("'", "''") + "'";
            }
            if (value is DateTime)
            {
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "'";
            }
            if (value is Guid)
            {
                return "'" + value + "'";
            }
            if (value is double || value is float)
            {
                return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string Cast(string arg, TypeUsage type)
        {
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64:
                    return "CAST(" + arg + " AS SIGNED)";
                case PrimitiveTypeKind.Decimal:
                    Facet precision, scale;
                    var p = type.Facets.TryGetValue("Precision", false, out precision) && precision.Value != null ? precision.Value : 38;
                    var s = type.Facets.TryGetValue("Scale", false, out scale) && scale.Value != null ? scale.Value : 10;
                    return "CAST(" + arg + " AS DECIMAL(" + p + ", " + s + "))";
                case PrimitiveTypeKind.Double: return "CAST(" + arg + " AS DOUBLE)";
                case PrimitiveTypeKind.String: return "CAST(" + arg + " AS CHAR)";
                case PrimitiveTypeKind.Guid: return "CAST(" + arg + " AS CHAR(36))";
                case PrimitiveTypeKind.DateTime: return "CAST(" + arg + " AS DATETIME(6))";
                default: return arg;
            }
        }

        // Канонические функции EF (пространство Edm) в функции MariaDB.
        private string Function(DbFunctionExpression f)
        {
            var a = f.Arguments.Select(Sql).ToList();
            var all = string.Join(", ", a);
            var name = f.Function.Name;
            switch (name)
            {
                case "Concat": return "CONCAT(" + all + ")";
                case "Contains": return "(LOCATE(" + a[1] + ", " + a[0] + ") > 0)";
                case "StartsWith": return "(LEFT(" + a[0] + ", CHAR_LENGTH(" + a[1] + ")) = " + a[1] + ")";
                case "EndsWith": return "(RIGHT(" + a[0] + ", CHAR_LENGTH(" + a[1] + ")) = " + a[1] + ")";
                case "IndexOf": return "LOCATE(" + all + ")";
                case "Length": return "CHAR_LENGTH(" + all + ")";
                case "ToLower": return "LOWER(" + all + ")";
                case "ToUpper": return "UPPER(" + all + ")";
                case "CurrentDateTime": return "NOW(6)";
                default:
                    // Year, Month, Day, DayOfYear, Substring, Trim, LTrim, RTrim, Replace, Abs, Round называются в MariaDB так же.
                    return name.ToUpperInvariant() + "(" + all + ")";
            }
        }
    }
}
