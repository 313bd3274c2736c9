// Stand-in for the team server's query engine: the WIQL this project writes, evaluated for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    /// <summary>
    /// SELECT ... FROM WorkItems [WHERE c AND c ...] [ORDER BY ...], each condition being
    /// [field] = v, [field] &lt;&gt; v or [field] IN (v, ...); a value is quoted text (doubled quotes
    /// inside), an integer or @name from the context. Text compares without regard to case.
    /// </summary>
    internal sealed class WiqlQuery
    {
        private static readonly Regex Token = new Regex(@"\s*(\[[^\]]+\]|'(?:[^']|'')*'|@\w+|-?\d+|<>|[=(),]|\w+)", RegexOptions.Compiled);

        private sealed class Condition
        {
            public string Field;
            public bool Negated;
            public List<string> Values = new List<string>();
        }

        private readonly List<Condition> conditions = new List<Condition>();

        /// <summary>
        /// Only a subset of WIQL parses here. OR, parentheses and any operator other than =,
        /// &lt;&gt; or IN throw ArgumentException, whereas the real store accepts full WIQL. The
        /// SELECT list and ORDER BY are read past and ignored, so results keep the order of the
        /// state file.
        /// </summary>
        internal WiqlQuery(string wiql, IDictionary context)
        {
            List<string> tokens = Tokenise(wiql);
            int position = tokens.FindIndex(t => t.Equals("FROM", StringComparison.OrdinalIgnoreCase));
            if (position < 0 || position + 1 >= tokens.Count || !tokens[position + 1].Equals("WorkItems", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The query must select FROM WorkItems: " + wiql);
            }
            position += 2;
            if (position < tokens.Count && tokens[position].Equals("WHERE", StringComparison.OrdinalIgnoreCase))
            {
                do
                {
                    position++;
                    var condition = new Condition { Field = Expect(tokens, ref position, t => t.StartsWith("["), "a [field]").Trim('[', ']') };
                    string op = Expect(tokens, ref position, t => t == "=" || t == "<>" || t.Equals("IN", StringComparison.OrdinalIgnoreCase), "=, <> or IN");
                    condition.Negated = op == "<>";
                    if (op == "=" || op == "<>")
                    {
                        condition.Values.Add(Value(Expect(tokens, ref position, t => true, "a value"), context));
                    }
                    else
                    {
                        Expect(tokens, ref position, t => t == "(", "(");
                        do
                        {
                            condition.Values.Add(Value(Expect(tokens, ref position, t => true, "a value"), context));
                        }
                        while (Expect(tokens, ref position, t => t == "," || t == ")", ", or )") == ",");
                    }
                    conditions.Add(condition);
                }
                while (position < tokens.Count && tokens[position].Equals("AND", StringComparison.OrdinalIgnoreCase));
            }
            if (position < tokens.Count && !tokens[position].Equals("ORDER", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Unexpected '" + tokens[position] + "' in query: " + wiql);
            }
        }

        private static List<string> Tokenise(string wiql)
        {
            var tokens = new List<string>();
            int index = 0;
            while (index < wiql.Length && wiql.Substring(index).Trim().Length > 0)
            {
                Match match = Token.Match(wiql, index);
                if (!match.Success || match.Index != index)
                {
                    throw new ArgumentException("Cannot read the query at position " + index + ": " + wiql);
                }
                tokens.Add(match.Groups[1].Value);
                index += match.Length;
            }
            return tokens;
        }

        private static string Expect(List<string> tokens, ref int position, Func<string, bool> accepts, string what)
        {
            if (position >= tokens.Count || !accepts(tokens[position]))
            {
                throw new ArgumentException("Expected " + what + " in query at token " + position);
            }
            return tokens[position++];
        }

        private static string Value(string token, IDictionary context)
        {
            if (token.StartsWith("'"))
            {
                return token.Substring(1, token.Length - 2).Replace("''", "'");
            }
            if (token.StartsWith("@"))
            {
                string name = token.Substring(1);
                // Macros such as @Me and @Today, which the real store fills in itself, throw here
                // unless the context supplies them.
                if (context == null || !context.Contains(name))
                {
                    throw new ArgumentException("The query names @" + name + ", which the context does not give.");
                }
                return Convert.ToString(context[name], CultureInfo.InvariantCulture);
            }
            return token;
        }

        internal bool Matches(WorkItem workItem)
        {
            foreach (Condition condition in conditions)
            {
                string actual = workItem.Fields.Contains(condition.Field)
                    ? Convert.ToString(workItem[condition.Field], CultureInfo.InvariantCulture) ?? ""
                    : "";
                bool found = condition.Values.Contains(actual, StringComparer.OrdinalIgnoreCase);
                if (found == condition.Negated)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
