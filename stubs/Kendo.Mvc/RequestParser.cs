// Stand-in for Kendo.Mvc (not served here): reads the sort and filter texts a Kendo grid sends.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Kendo.Mvc.UI
{
    /// <summary>
    /// A filter: either a condition (Member Operator Value) or Logic ("and"/"or") over Children.
    /// </summary>
    internal class FilterNode
    {
        public string Logic;
        public List<FilterNode> Children;
        public string Member;
        public string Operator;
        public object Value;
    }

    /// <summary>
    /// Parsers of the grid's texts.
    /// </summary>
    internal static class RequestParser
    {
        private static readonly string[] UnaryOperators = { "isnull", "isnotnull", "isempty", "isnotempty" };

        /// <summary>
        /// "name-asc~id-desc" to its descriptors; null for an empty text.
        /// </summary>
        public static IList<SortDescriptor> ParseSorts(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            return text.Split('~').Select(el =>
            {
                var dash = el.LastIndexOf('-');
                var direction = dash < 0 ? "asc" : el.Substring(dash + 1);
                return new SortDescriptor
                {
                    Member = dash < 0 ? el : el.Substring(0, dash),
                    SortDirection = direction == "desc" ? ListSortDirection.Descending : ListSortDirection.Ascending
                };
            }).ToList();
        }

        /// <summary>
        /// "name~contains~'abc'~and~(id~gt~3~or~id~eq~null)" to its tree; null for an empty text.
        /// Values: 'text' (with '' for a quote), numbers and words as written, null, datetime'2020-01-31T00-00-00'.
        /// </summary>
        public static FilterNode ParseFilter(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            var position = 0;
            return ParseOr(Tokenize(text), ref position);
        }

        private static FilterNode ParseOr(List<object> tokens, ref int position)
        {
            return ParseLogic(tokens, ref position, "or");
        }

        private static FilterNode ParseLogic(List<object> tokens, ref int position, string logic)
        {
            var node = logic == "or" ? ParseLogic(tokens, ref position, "and") : ParsePrimary(tokens, ref position);
            while (position < tokens.Count && IsWord(tokens[position], logic))
            {
                position++;
                var right = logic == "or" ? ParseLogic(tokens, ref position, "and") : ParsePrimary(tokens, ref position);
                node = new FilterNode { Logic = logic, Children = new List<FilterNode> { node, right } };
            }
            return node;
        }

        private static FilterNode ParsePrimary(List<object> tokens, ref int position)
        {
            // The filter grammar here has no "not" before a condition or a bracket, while Kendo's
            // own filter parser accepts it.
            if (IsWord(tokens[position], "("))
            {
                position++;
                var inner = ParseOr(tokens, ref position);
                // The token after a bracketed filter is skipped whatever it is, while Kendo's
                // parser throws unless it is a closing bracket.
                position++;
                return inner;
            }
            var node = new FilterNode
            {
                Member = ((Word)tokens[position]).Text,
                Operator = ((Word)tokens[position + 1]).Text.ToLowerInvariant()
            };
            position += 2;
            var hasValue = position < tokens.Count && !IsWord(tokens[position], "and") && !IsWord(tokens[position], "or") && !IsWord(tokens[position], ")");
            if (!UnaryOperators.Contains(node.Operator) || hasValue)
            {
                var value = tokens[position++];
                var word = value as Word;
                // Numbers and true or false stay text here, and only the word null becomes null;
                // ToDataSourceResult later converts the text to the member's type, whereas Kendo's
                // parser reads numbers and booleans as typed values.
                node.Value = word == null ? value : word.Text == "null" ? null : word.Text;
            }
            return node;
        }

        private static bool IsWord(object token, string text)
        {
            var word = token as Word;
            return word != null && word.Text == text;
        }

        /// <summary>
        /// Words and brackets as Word, quoted text as string, datetime'...' as DateTime.
        /// </summary>
        private static List<object> Tokenize(string text)
        {
            var tokens = new List<object>();
            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                if (c == '~')
                {
                    i++;
                }
                else if (c == '(' || c == ')')
                {
                    tokens.Add(new Word(c.ToString()));
                    i++;
                }
                else if (c == '\'')
                {
                    tokens.Add(ReadQuoted(text, ref i));
                }
                else
                {
                    var start = i;
                    while (i < text.Length && text[i] != '~' && text[i] != '(' && text[i] != ')' && text[i] != '\'')
                    {
                        i++;
                    }
                    var word = text.Substring(start, i - start);
                    if (word == "datetime" && i < text.Length && text[i] == '\'')
                    {
                        var date = ReadQuoted(text, ref i);
                        tokens.Add(DateTime.ParseExact(date, "yyyy-MM-ddTHH-mm-ss", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        tokens.Add(new Word(word));
                    }
                }
            }
            return tokens;
        }

        private static string ReadQuoted(string text, ref int i)
        {
            var value = new StringBuilder();
            for (i++; i < text.Length; i++)
            {
                if (text[i] == '\'')
                {
                    if (i + 1 == text.Length || text[i + 1] != '\'')
                    {
                        break;
                    }
                    i++;
                }
                value.Append(text[i]);
            }
            i++;
            return value.ToString();
        }

        private class Word
        {
            public Word(string text)
            {
                Text = text;
            }

            public readonly string Text;
        }
    }
}
