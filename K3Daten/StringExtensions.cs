using System.Text;

namespace K3Daten
{
    /// <summary>
    /// Texthilfen für die Felder der DATEV-Dateien.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Schreibt die Umlaute aus: ä→ae, ö→oe, ü→ue, Ä→Ae, Ö→Oe, Ü→Ue, ß→ss (ẞ→SS).
        /// null ergibt einen leeren Text.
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
        /// Lässt nur Zeichen stehen, die DATEV in Beleg- und Textfeldern annimmt: die Buchstaben
        /// A-Z und a-z, die Ziffern, das Leerzeichen und $ &amp; % * + - / (so wie die Belegfelder
        /// sie erlauben). Alles andere, auch Anführungszeichen, Semikolon, Zeilenumbruch und
        /// Umlaute (vorher Umlaute() anwenden), fällt weg. null ergibt einen leeren Text.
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
