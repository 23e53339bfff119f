using System;
using System.Windows.Forms;

namespace K3Daten
{
    /// <summary>
    /// Window text translation.
    /// </summary>
    public static class LocalizeExtension
    {
        /// <summary>
        /// Translates the texts of the window c into the user's language.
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
