// Stand-in for the DevExpress library (DevExpress.Data.Filtering), written from this project's callers.
// It knows the two criteria forms the callers write: "Name like 'text'" (% and _ as wildcards,
// case-insensitive) and "Name = false|true|number|'text'".
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        private static readonly Regex Syntax = new Regex(
            @"^\s*(?<name>\w+)\s*(?<op>=|\blike\b)\s*(?<value>'(?:[^']|'')*'|[^\s']+)\s*$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// The parameters argument is ignored in this stub, unlike DevExpress, which puts its
        /// values in place of the ? placeholders in order. Only a single "Name like 'text'" or
        /// "Name = value" comparison parses here; anything else, such as an and/or combination or
        /// another operator, throws FormatException, where DevExpress accepts its full criteria
        /// language.
        /// </summary>
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            Match m = Syntax.Match(criteria ?? string.Empty);
            if (!m.Success)
                throw new FormatException("Criteria not understood: " + criteria);

            string name = m.Groups["name"].Value;
            string token = m.Groups["value"].Value;
            object value;
            if (token.StartsWith("'"))
                value = token.Substring(1, token.Length - 2).Replace("''", "'");
            else if (bool.TryParse(token, out bool flag))
                value = flag;
            else if (decimal.TryParse(token, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number))
                value = number;
            else
                throw new FormatException("Criteria value not understood: " + criteria);

            if (m.Groups["op"].Value == "=")
                return new EqualsOperator(name, value);
            return new LikeOperator(name, (string)value);
        }

        /// <summary>True when the object meets the criteria.</summary>
        internal abstract bool Fit(object target);

        protected static object ValueOf(object target, string name)
        {
            return target.GetType().GetProperty(name).GetValue(target, null);
        }

        private sealed class LikeOperator : CriteriaOperator
        {
            private readonly string name;
            private readonly Regex pattern;

            public LikeOperator(string name, string text)
            {
                this.name = name;
                StringBuilder sb = new StringBuilder("^");
                foreach (char c in text)
                {
                    if (c == '%') sb.Append(".*");
                    else if (c == '_') sb.Append('.');
                    else sb.Append(Regex.Escape(c.ToString()));
                }
                sb.Append('$');
                pattern = new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
            }

            internal override bool Fit(object target)
            {
                object value = ValueOf(target, name);
                return value != null && pattern.IsMatch(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        private sealed class EqualsOperator : CriteriaOperator
        {
            private readonly string name;
            private readonly object value;

            public EqualsOperator(string name, object value)
            {
                this.name = name;
                this.value = value;
            }

            internal override bool Fit(object target)
            {
                object actual = ValueOf(target, name);
                if (value is decimal && actual != null && !(actual is bool))
                    return Convert.ToDecimal(actual, CultureInfo.InvariantCulture) == (decimal)value;
                return Equals(actual, value);
            }
        }
    }
}
