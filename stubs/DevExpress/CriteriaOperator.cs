// Stand-in for the DevExpress library (DevExpress.Data.Filtering), written from this project's callers.
// It knows the two criteria forms the callers write: "Name like 'text'" and
// "Name = false|true|number|'text'" (a ? takes the next of the parameters).
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        private static readonly Regex Syntax = new Regex(
            @"^\s*\[?(?<name>[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)*)\]?\s*(?<op>=|\blike\b)\s*(?<value>'(?:[^']|'')*'|\?|[^\s']+)\s*$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            Match m = Syntax.Match(criteria ?? string.Empty);
            if (!m.Success)
                throw new FormatException("Criteria not understood: " + criteria);

            string name = m.Groups["name"].Value;
            string token = m.Groups["value"].Value;
            object value;
            if (token == "?")
            {
                if (parameters == null || parameters.Length == 0)
                    throw new FormatException("Criteria parameter missing: " + criteria);
                value = parameters[0];
            }
            else if (token.StartsWith("'"))
                value = token.Substring(1, token.Length - 2).Replace("''", "'");
            else if (string.Equals(token, "true", StringComparison.OrdinalIgnoreCase))
                value = true;
            else if (string.Equals(token, "false", StringComparison.OrdinalIgnoreCase))
                value = false;
            else if (decimal.TryParse(token, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number))
                value = number;
            else
                throw new FormatException("Criteria value not understood: " + criteria);

            if (m.Groups["op"].Value == "=")
                return new EqualsOperator(name, value);
            return new LikeOperator(name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>True when the object meets the criteria.</summary>
        internal abstract bool Fit(object target);

        /// <summary>Value of a property path (Name or Ref.Name) of the object, null when a step is null.</summary>
        protected static object ValueOf(object target, string path)
        {
            object current = target;
            foreach (string part in path.Split('.'))
            {
                if (current == null)
                    return null;
                PropertyInfo property = current.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance);
                if (property == null)
                    throw new InvalidOperationException("Property " + part + " not found on " + current.GetType().Name);
                current = property.GetValue(current, null);
            }
            return current;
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
                if (actual == null || value == null)
                    return actual == null && value == null;
                if (actual is Enum && value is string)
                    return string.Equals(actual.ToString(), (string)value, StringComparison.Ordinal);
                if (actual is Enum)
                    actual = Convert.ToInt64(actual, CultureInfo.InvariantCulture);
                if (IsNumber(actual) && IsNumber(value))
                    return Convert.ToDecimal(actual, CultureInfo.InvariantCulture) == Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                if (actual is Guid && value is string)
                    return Guid.TryParse((string)value, out Guid g) && g.Equals(actual);
                return actual.Equals(value);
            }

            private static bool IsNumber(object o)
            {
                return o is int || o is long || o is short || o is byte || o is decimal || o is double || o is float
                    || o is uint || o is ulong || o is ushort || o is sbyte;
            }
        }
    }
}
