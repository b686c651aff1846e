// Stand-in for the Analysis Services server: parser of the MDX that lib/OLAP.Mdx (MdxBuilder.cs describes the form)
// and the project's texts send: WITH MEMBER/SET, SELECT axes with NON EMPTY, FROM, WHERE; sets, tuples, ranges,
// member paths with keys and methods, function calls, arithmetic.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Microsoft.AnalysisServices.AdomdClient.Server
{
    /// <summary>
    /// Узел выражения MDX.
    /// </summary>
    internal abstract class Node
    {
    }

    /// <summary>
    /// Число, строка или NULL (Value = null).
    /// </summary>
    internal class Literal : Node
    {
        public object Value;
    }

    /// <summary>
    /// Часть пути: имя ("[Dates]", "Children"), ключ ("&amp;[2024]") или вызов метода ("Lag(1)").
    /// </summary>
    internal class Segment
    {
        public string Name;
        public bool Bracketed;
        public bool Key;
        public List<Node> Args;
    }

    /// <summary>
    /// Путь к иерархии, члену, уровню, мере или множеству с методами.
    /// </summary>
    internal class PathNode : Node
    {
        public List<Segment> Segments = new List<Segment>();
    }

    /// <summary>
    /// Вызов функции "Name(args)".
    /// </summary>
    internal class CallNode : Node
    {
        public string Name;
        public List<Node> Args;
    }

    /// <summary>
    /// Множество "{a, b}" (Set) или скобки/кортеж "(a, b)".
    /// </summary>
    internal class ListNode : Node
    {
        public bool Set;
        public List<Node> Items;
    }

    /// <summary>
    /// Двуместная операция: - * / и : (диапазон).
    /// </summary>
    internal class BinaryNode : Node
    {
        public string Op;
        public Node Left;
        public Node Right;
    }

    /// <summary>
    /// Унарный минус.
    /// </summary>
    internal class UnaryNode : Node
    {
        public Node Operand;
    }

    /// <summary>
    /// Ось запроса.
    /// </summary>
    internal class AxisSpec
    {
        public bool NonEmpty;
        public Node Set;
    }

    /// <summary>
    /// Разобранный запрос.
    /// </summary>
    internal class ParsedQuery
    {
        public List<KeyValuePair<PathNode, Node>> Members = new List<KeyValuePair<PathNode, Node>>();
        public List<KeyValuePair<PathNode, Node>> Sets = new List<KeyValuePair<PathNode, Node>>();
        public List<AxisSpec> Axes = new List<AxisSpec>();
        public Node Where;
    }

    /// <summary>
    /// Разбор текста MDX.
    /// </summary>
    internal class MdxParser
    {
        private class Token
        {
            public char Kind; // i - имя, b - имя в скобках, n - число, s - строка, o - знак, e - конец
            public string Text;
        }

        private readonly List<Token> _tokens = new List<Token>();
        private int _position;

        private MdxParser(string text)
        {
            Tokenize(text);
        }

        /// <summary>
        /// Разбирает запрос.
        /// </summary>
        public static ParsedQuery ParseQuery(string text)
        {
            return new MdxParser(text).Query();
        }

        /// <summary>
        /// Разбирает выражение (вычисляемые меры файла куба).
        /// </summary>
        public static Node ParseExpression(string text)
        {
            var parser = new MdxParser(text);
            var node = parser.Expression();
            parser.Expect("", 'e');
            return node;
        }

        private void Tokenize(string text)
        {
            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '[')
                {
                    var name = new StringBuilder();
                    i++;
                    while (i < text.Length)
                    {
                        if (text[i] == ']')
                        {
                            if (i + 1 < text.Length && text[i + 1] == ']')
                            {
                                name.Append(']');
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        name.Append(text[i++]);
                    }
                    Add('b', name.ToString());
                }
                else if (c == '"')
                {
                    // Only double-quoted strings are read here; MDX also accepts single-quoted
                    // strings, and in this stub a single quote becomes an operator token instead.
                    var end = text.IndexOf(c, i + 1);
                    Add('s', text.Substring(i + 1, end - i - 1));
                    i = end + 1;
                }
                else if (char.IsDigit(c))
                {
                    var start = i;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                    {
                        i++;
                    }
                    Add('n', text.Substring(start, i - start));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    var start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                    {
                        i++;
                    }
                    Add('i', text.Substring(start, i - start));
                }
                else
                {
                    Add('o', c.ToString());
                    i++;
                }
            }
            Add('e', "");
        }

        private void Add(char kind, string text)
        {
            _tokens.Add(new Token { Kind = kind, Text = text });
        }

        private Token Peek(int ahead = 0)
        {
            return _tokens[Math.Min(_position + ahead, _tokens.Count - 1)];
        }

        private bool IsWord(string word, int ahead = 0)
        {
            var token = Peek(ahead);
            return token.Kind == 'i' && string.Equals(token.Text, word, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsOp(string op)
        {
            return Peek().Kind == 'o' && Peek().Text == op;
        }

        private bool Accept(string text)
        {
            if (IsOp(text) || IsWord(text))
            {
                _position++;
                return true;
            }
            return false;
        }

        private void Expect(string text, char kind = 'o')
        {
            var token = Peek();
            if (token.Kind == 'e' && kind == 'e' || token.Kind != 'e' && (IsOp(text) || IsWord(text)))
            {
                _position++;
                return;
            }
            throw Error("ожидалось \"" + text + "\", а не \"" + token.Text + "\"");
        }

        private Exception Error(string message)
        {
            return new InvalidOperationException("Ошибка разбора MDX: " + message);
        }

        private ParsedQuery Query()
        {
            var query = new ParsedQuery();
            if (Accept("WITH"))
            {
                while (IsWord("MEMBER") || IsWord("SET"))
                {
                    var isSet = IsWord("SET");
                    _position++;
                    var name = (PathNode)Primary();
                    Expect("AS");
                    var item = new KeyValuePair<PathNode, Node>(name, Expression());
                    (isSet ? query.Sets : query.Members).Add(item);
                }
            }
            Expect("SELECT");
            while (!IsWord("FROM"))
            {
                var axis = new AxisSpec();
                if (Accept("NON"))
                {
                    Expect("EMPTY");
                    axis.NonEmpty = true;
                }
                axis.Set = Expression();
                Expect("ON");
                // Any single token after ON is taken as the axis name without checking it, so the
                // AXIS(n) form that MDX allows fails to parse in this stub.
                _position++;
                query.Axes.Add(axis);
                Accept(",");
            }
            Expect("FROM");
            // The cube name is parsed and dropped, so any name is accepted, whereas the server
            // reports a cube it does not know; a subselect in FROM does not parse here.
            Primary();
            if (Accept("WHERE"))
            {
                query.Where = Expression();
            }
            Expect("", 'e');
            return query;
        }

        private Node Expression()
        {
            var left = Multiplicative();
            // Only subtraction is handled at this level; the + operator, comparisons and
            // AND/OR/NOT that MDX allows are not recognised, so an expression using them fails to
            // parse.
            while (Accept("-"))
            {
                left = new BinaryNode { Op = "-", Left = left, Right = Multiplicative() };
            }
            return left;
        }

        private Node Multiplicative()
        {
            var left = Unary();
            while (IsOp("*") || IsOp("/"))
            {
                var op = Peek().Text;
                _position++;
                left = new BinaryNode { Op = op, Left = left, Right = Unary() };
            }
            return left;
        }

        private Node Unary()
        {
            if (Accept("-"))
            {
                return new UnaryNode { Operand = Unary() };
            }
            var node = Primary();
            if (Accept(":"))
            {
                return new BinaryNode { Op = ":", Left = node, Right = Primary() };
            }
            return node;
        }

        private Node Primary()
        {
            var token = Peek();
            if (Accept("{"))
            {
                return new ListNode { Set = true, Items = List("}") };
            }
            if (Accept("("))
            {
                var items = List(")");
                return items.Count == 1 ? items[0] : new ListNode { Items = items };
            }
            if (token.Kind == 'n' || token.Kind == 's')
            {
                _position++;
                return new Literal { Value = token.Kind == 'n' ? (object)double.Parse(token.Text, CultureInfo.InvariantCulture) : token.Text };
            }
            if (IsWord("NULL"))
            {
                _position++;
                return new Literal();
            }
            if (token.Kind == 'i' && Peek(1).Kind == 'o' && Peek(1).Text == "(")
            {
                _position += 2;
                return new CallNode { Name = token.Text, Args = List(")") };
            }
            if (token.Kind != 'i' && token.Kind != 'b')
            {
                throw Error("неожиданное \"" + token.Text + "\"");
            }
            _position++;
            var path = new PathNode();
            path.Segments.Add(new Segment { Name = token.Text, Bracketed = token.Kind == 'b' });
            return Postfix(path);
        }

        /// <summary>
        /// Продолжение пути: ".имя", ".&amp;[ключ]", "&amp;[ключ]", ".Метод(аргументы)".
        /// </summary>
        private Node Postfix(PathNode path)
        {
            while (IsOp(".") || IsOp("&"))
            {
                var key = Accept("&") || Accept(".") && Accept("&");
                var token = Peek();
                _position++;
                var segment = new Segment { Name = token.Text, Bracketed = token.Kind == 'b', Key = key };
                if (!key && token.Kind == 'i' && Accept("("))
                {
                    segment.Args = List(")");
                }
                path.Segments.Add(segment);
            }
            return path;
        }

        private List<Node> List(string close)
        {
            var items = new List<Node>();
            if (Accept(close))
            {
                return items;
            }
            do
            {
                items.Add(Expression());
            }
            while (Accept(","));
            Expect(close);
            return items;
        }
    }
}
