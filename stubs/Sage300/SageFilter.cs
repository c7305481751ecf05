// Stand-in for the Sage 300 .NET view API (ACCPAC.Advantage): turns a view browse filter, such as
// ITEMNO = "A1" AND (QTY > 5 OR QTY = 0), into a WHERE clause whose values are parameters.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ACCPAC.Advantage
{
    internal static class SageFilter
    {
        private static readonly Regex Token = new Regex(
            @"\s*(?:(?<str>""(?:[^""]|"""")*""|'(?:[^']|'')*')|(?<num>-?\d+(?:\.\d+)?)|(?<op><=|>=|<>|!=|=|<|>)|(?<par>[()])|(?<word>[A-Za-z_][A-Za-z0-9_]*))\s*");

        /// <summary>
        /// The WHERE clause of the filter; a name is given to column() to check it, a value is added
        /// to values as parameter $n
        /// </summary>
        internal static string ToSql(string filter, Func<string, string> column, List<object> values)
        {
            StringBuilder sql = new StringBuilder();
            int position = 0;
            while (position < filter.Length)
            {
                Match match = Token.Match(filter, position);
                if (!match.Success || match.Index != position || match.Length == 0)
                {
                    throw new FormatException(string.Format("Invalid filter at '{0}'.", filter.Substring(position)));
                }
                position += match.Length;
                if (match.Groups["str"].Success)
                {
                    string text = match.Groups["str"].Value;
                    char quote = text[0];
                    sql.AppendFormat(" ${0}", values.Count);
                    values.Add(text.Substring(1, text.Length - 2).Replace(new string(quote, 2), quote.ToString()));
                }
                else if (match.Groups["num"].Success)
                {
                    sql.AppendFormat(" ${0}", values.Count);
                    values.Add(double.Parse(match.Groups["num"].Value, System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (match.Groups["op"].Success)
                {
                    sql.Append(' ').Append(match.Groups["op"].Value == "!=" ? "<>" : match.Groups["op"].Value);
                }
                else if (match.Groups["par"].Success)
                {
                    sql.Append(' ').Append(match.Groups["par"].Value);
                }
                else
                {
                    string word = match.Groups["word"].Value;
                    string upper = word.ToUpperInvariant();
                    sql.Append(' ').Append(upper == "AND" || upper == "OR" ? upper : "[" + column(word) + "]");
                }
            }
            return sql.ToString().Trim();
        }
    }
}
