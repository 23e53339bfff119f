using System;
using System.Windows.Forms;

namespace K3Daten
{
    /// <summary>
    /// Übersetzung der Fenstertexte.
    /// </summary>
    public static class LocalizeExtension
    {
        /// <summary>
        /// Übersetzt die Texte des Fensters c in die Sprache des Benutzers.
        /// </summary>
        public static void LocalizeNow(this Control c)
        {
            if (c == null)
            {
                throw new ArgumentNullException(nameof(c));
            }
            // The forms are written in German and this project holds no translation data, so the
            // texts stay as written.
        }
    }
}
