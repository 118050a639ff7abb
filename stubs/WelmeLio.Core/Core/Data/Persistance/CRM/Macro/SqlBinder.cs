// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace WelmeLio.Core.Data.Persistance.CRM.Macro
{
    /// <summary>One statement ready to run: its text and its (already converted) parameter values.</summary>
    internal sealed class BoundStatement
    {
        internal BoundStatement(string sql)
        {
            Sql = sql;
            Parameters = new List<KeyValuePair<string, object>>();
        }

        internal string Sql { get; }

        internal List<KeyValuePair<string, object>> Parameters { get; }
    }

    /// <summary>
    /// Binds a parameter object (anonymous object or ExpandoObject/dictionary) to the @names of a statement.
    /// Names match regardless of case; each @name is renamed @pN so the database sees one spelling.
    /// A list value (any IEnumerable but string and byte[]) expands "IN @list" to "IN (@pN_0, @pN_1, ...)";
    /// a list longer than ChunkSize after IN (not NOT IN) splits the statement into one run per chunk.
    /// </summary>
    internal static class SqlBinder
    {
        /// <summary>Above the callers' own 950-item batches, so a batch is never split (GROUP BY/COUNT stay whole).</summary>
        internal const int ChunkSize = 1000;

        internal static List<KeyValuePair<string, object>> GetOrderedValues(object param)
        {
            var values = new List<KeyValuePair<string, object>>();

            if (param == null)
                return values;

            if (param is IEnumerable<KeyValuePair<string, object>> pairs)
            {
                values.AddRange(pairs);
                return values;
            }

            IEnumerable<PropertyInfo> properties = param.GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(property => property.GetIndexParameters().Length == 0)
                .OrderBy(property => property.MetadataToken);

            foreach (PropertyInfo property in properties)
            {
                values.Add(new KeyValuePair<string, object>(property.Name, property.GetValue(param)));
            }

            return values;
        }

        internal static IEnumerable<BoundStatement> Bind(string sql, object param, bool allowChunks)
        {
            List<Token> tokens = FindParameters(sql);

            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, object> pair in GetOrderedValues(param))
            {
                values[pair.Key] = pair.Value;
            }

            // number the names found in the statement that have a value
            var numbers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            var lists = new Dictionary<int, List<object>>();
            var scalars = new Dictionary<int, object>();
            foreach (Token token in tokens)
            {
                if (numbers.ContainsKey(token.Name) || !values.TryGetValue(token.Name, out object value))
                    continue;

                int number = numbers.Count;
                numbers.Add(token.Name, number);

                if (value is IEnumerable enumerable && !(value is string) && !(value is byte[]))
                    lists.Add(number, enumerable.Cast<object>().ToList());
                else
                    scalars.Add(number, value);
            }

            int chunked = -1;
            if (allowChunks)
            {
                foreach (KeyValuePair<int, List<object>> list in lists)
                {
                    if (list.Value.Count > ChunkSize &&
                        tokens.Where(token => numbers.TryGetValue(token.Name, out int number) && number == list.Key).All(token => IsAfterIn(sql, token.Start)))
                    {
                        chunked = list.Key;
                        break;
                    }
                }
            }

            if (chunked < 0)
            {
                yield return Build(sql, tokens, numbers, scalars, lists);
                yield break;
            }

            List<object> all = lists[chunked];
            for (int offset = 0; offset < all.Count; offset += ChunkSize)
            {
                lists[chunked] = all.GetRange(offset, Math.Min(ChunkSize, all.Count - offset));
                yield return Build(sql, tokens, numbers, scalars, lists);
            }
        }

        private static BoundStatement Build(string sql, List<Token> tokens, Dictionary<string, int> numbers,
            Dictionary<int, object> scalars, Dictionary<int, List<object>> lists)
        {
            var text = new StringBuilder(sql.Length + 64);
            var parameters = new List<KeyValuePair<string, object>>();
            var added = new HashSet<int>();
            int position = 0;

            foreach (Token token in tokens)
            {
                if (!numbers.TryGetValue(token.Name, out int number))
                    continue; // no value: left as written, the database names it

                text.Append(sql, position, token.Start - position);
                position = token.Start + token.Length;

                if (lists.TryGetValue(number, out List<object> items))
                {
                    text.Append('(');
                    for (int i = 0; i < items.Count; i++)
                    {
                        string name = "@p" + number + "_" + i;
                        text.Append(i == 0 ? name : ", " + name);
                        if (!added.Contains(number))
                            parameters.Add(new KeyValuePair<string, object>(name, DbValue.ToDb(items[i])));
                    }
                    text.Append(')');
                }
                else
                {
                    string name = "@p" + number;
                    text.Append(name);
                    if (!added.Contains(number))
                        parameters.Add(new KeyValuePair<string, object>(name, DbValue.ToDb(scalars[number])));
                }

                added.Add(number);
            }

            text.Append(sql, position, sql.Length - position);

            var statement = new BoundStatement(text.ToString());
            statement.Parameters.AddRange(parameters);
            return statement;
        }

        private readonly struct Token
        {
            internal Token(int start, int length, string name)
            {
                Start = start;
                Length = length;
                Name = name;
            }

            internal int Start { get; }

            internal int Length { get; }

            internal string Name { get; }
        }

        /// <summary>The @names of a statement, outside quotes, [identifiers] and comments.</summary>
        private static List<Token> FindParameters(string sql)
        {
            var tokens = new List<Token>();
            int i = 0;

            while (i < sql.Length)
            {
                char c = sql[i];
                char next = i + 1 < sql.Length ? sql[i + 1] : '\0';

                if (c == '\'' || c == '"' || c == '`')
                {
                    i = SkipQuoted(sql, i, c);
                }
                else if (c == '[')
                {
                    int end = sql.IndexOf(']', i + 1);
                    i = end < 0 ? sql.Length : end + 1;
                }
                else if (c == '-' && next == '-')
                {
                    int end = sql.IndexOf('\n', i);
                    i = end < 0 ? sql.Length : end + 1;
                }
                else if (c == '/' && next == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                }
                else if (c == '@' && (char.IsLetter(next) || next == '_') && (i == 0 || !(IsNameChar(sql[i - 1]) || sql[i - 1] == '@')))
                {
                    int end = i + 1;
                    while (end < sql.Length && IsNameChar(sql[end]))
                    {
                        end++;
                    }
                    tokens.Add(new Token(i, end - i, sql.Substring(i + 1, end - i - 1)));
                    i = end;
                }
                else
                {
                    i++;
                }
            }

            return tokens;
        }

        private static int SkipQuoted(string sql, int start, char quote)
        {
            int i = start + 1;
            while (i < sql.Length)
            {
                if (sql[i] == quote)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == quote)
                    {
                        i += 2; // doubled quote inside the literal
                        continue;
                    }
                    return i + 1;
                }
                i++;
            }
            return sql.Length;
        }

        private static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        /// <summary>True when the words before the position are "IN" and not "NOT IN".</summary>
        private static bool IsAfterIn(string sql, int position)
        {
            string word = PreviousWord(sql, ref position);
            if (!string.Equals(word, "IN", StringComparison.OrdinalIgnoreCase))
                return false;

            return !string.Equals(PreviousWord(sql, ref position), "NOT", StringComparison.OrdinalIgnoreCase);
        }

        private static string PreviousWord(string sql, ref int position)
        {
            int end = position;
            while (end > 0 && char.IsWhiteSpace(sql[end - 1]))
            {
                end--;
            }

            int start = end;
            while (start > 0 && char.IsLetter(sql[start - 1]))
            {
                start--;
            }

            position = start;
            return sql.Substring(start, end - start);
        }
    }
}
