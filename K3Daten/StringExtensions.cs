using System.Text;

namespace K3Daten
{
    /// <summary>
    /// Text helpers for DATEV file fields.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Spells out umlauts: ä→ae, ö→oe, ü→ue, Ä→Ae, Ö→Oe, Ü→Ue, ß→ss (ẞ→SS).
        /// null gives an empty text.
        /// </summary>
        public static string Umlaute(this string s)
        {
            if (s == null)
            {
                return string.Empty;
            }
            return s.Replace("ä", "ae").Replace("ö", "oe").Replace("ü", "ue")
                .Replace("Ä", "Ae").Replace("Ö", "Oe").Replace("Ü", "Ue")
                .Replace("ß", "ss").Replace("ẞ", "SS");
        }

        /// <summary>
        /// Keeps only characters DATEV accepts in document and text fields: the letters A-Z and
        /// a-z, the digits, the space and $ &amp; % * + - / (as the document fields allow them).
        /// Everything else, including quotes, semicolon, line break and umlauts (apply Umlaute()
        /// first), is dropped. null gives an empty text.
        /// </summary>
        public static string replaceUnSupportedSigns(this string s)
        {
            if (s == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || "$&%*+-/ ".IndexOf(c) >= 0)
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
