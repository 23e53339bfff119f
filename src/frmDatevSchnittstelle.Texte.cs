/*
 * Declares shared message texts and two enums for the frmDatevSchnittstelle form, as one part of
 * that partial class. The messages are static fields rather than constants, so code can still
 * replace them at run time. TLS_KeineDebitorennummer is the only text with a format placeholder;
 * every other text is shown as it stands.
 */
using K3Daten;
using System.Windows.Forms;
using System.Data.OleDb;
using DevExpress.Xpo;

namespace DatevSchnittstelle
{
    public partial class frmDatevSchnittstelle : DevExpress.XtraEditors.XtraForm
    {
        private static string TLS_GrundeinstellungenDatev = "Bitte nehmen Sie erst die Grundeinstellungen für den Datev Export vor";
        private static string TLS_GrundeinstellungenKontenRahmen = "Bitte nehmen Sie erst die Grundeinstellungen des Kontenrahmens vor";
        private static string TLS_GrundeinstellungenSmartConfig = "Bitte nehmen Sie erst die Grundeinstellungen der SmartConfig vor";
        private static string TLS_Grundlagendatenerstellen = "Sie müssen erst die Grundlagendaten erstellen";
        private static string TLS_Verarbeitungbeendet = "Verarbeitung beendet";
        private static string TLS_KannFunktionnichtabbrechen = "Sie können diese Funktion nicht abbrechen";
        private static string TLS_erstBuchungsjahrundmonatwaehlen = "Sie müssen erst das Buchungsjahr und den Monat auswählen";
        private static string TLS_Buchungsmonatwaehlen = "Sie müssen erst einen Buchungsmonat auswählen";
        private static string TLS_Jahrwaehlen = "Bitte wählen sie erst ein Jahr aus";
        /// <summary>
        /// The {0} slot must be filled through string.Format with one argument; calling
        /// string.Format on it with no argument throws a FormatException.
        /// </summary>
        private static string TLS_KeineDebitorennummer = "Bei der Buchung für: {0} liegt keine Debitorennummer vor. Der Export wird abgebrochen";
        private static string TLS_Erlöskontenueberpruefen = "Bitte überprüfen Sie die Erlöskonten und Kostenstellen in der Kursplanung";
        private static string TLS_Datensindvalide = "Die Daten sind valide - Erlöskonten und Kostenstellen Daten sind in der Kursplanung hinterlegt.";
        private static string TLS_AlleK3Nutzerabmelden = "Diese Funktion sollte nur ausgeführt werden, wenn alle Benutzer des k:3 abgemeldet sind.";
        private static string TLS_FlascheValidierungsdaten = "Falsche Validierungsdaten";
        /// <summary>
        /// Default numbering applies, so intern is 0 and extern1 is 1.
        /// </summary>
        public enum internExtern { intern, extern1 };

        /// <summary>
        /// Januar is set to 1 and each following member counts up by one, so März is 3 and Dezember
        /// is 12, the same range as DateTime.Month. Casting a month number such as (buchungsMonat)5
        /// gives Mai, while 0 or 13 still compiles but names no member.
        /// </summary>
        public enum buchungsMonat
        {
            Januar = 1,
            Februar,
            März,
            April,
            Mai,
            Juni,
            Juli,
            August,
            September,
            Oktober,
            November,
            Dezember,
        }
    }
}
