using System;
using System.Collections.Generic;
using System.Linq;

namespace DatevSchnittstelle
{
    /// <summary>
    /// One booking line of a DATEV EXTF booking batch (Datenkategorie 21). getDatensatz writes the
    /// columns 1 to 118 of the DATEV format, from "Umsatz (ohne Soll/Haben-Kz)" up to
    /// "Generalumkehr (GU)", the last column the export fills; the columns nothing sets stay
    /// empty. Amounts, account numbers, dates and the Festschreibung flag are written as the
    /// caller formatted them (e.g. "119,00", "10001", "3101"); text fields go in double quotes.
    /// No line ends in a line break; callers add "\r\n" themselves.
    /// </summary>
    public class Buchungsstapel
    {
        public string Umsatz { get; set; }
        public string Soll_haben_Kennzeichen { get; set; }
        public string Konto { get; set; }
        public string Gegenkonto_ohne_BU { get; set; }
        public string Belegdatum { get; set; }
        public string Belegfeld1 { get; set; }
        public string Belegfeld2 { get; set; }
        public string Buchungstext { get; set; }
        public string Beleginfo_Art_1 { get; set; }
        public string Beleginfo_Inhalt_1 { get; set; }
        public string Kost1_Kostenstelle { get; set; }
        public string Kost2_Kostenstelle { get; set; }
        public string Zusatzinformation_Art1 { get; set; }
        public string Zusatzinformation_Inhalt1 { get; set; }
        public string Festschreibung { get; set; }
        public string Generalumkehr { get; set; }

        /// <summary>
        /// The DATEV column titles 1 to 118, in format order.
        /// </summary>
        private static readonly string[] Ueberschriften = ErzeugeUeberschriften();

        /// <summary>
        /// The columns this record fills, by DATEV column number, with the switch of the
        /// Individual Config that decides whether the column is written there.
        /// </summary>
        private static readonly Spalte[] Spalten = new Spalte[]
        {
            new Spalte(1, b => Zahl(b.Umsatz), c => c.Umsatz),
            new Spalte(2, b => Text(b.Soll_haben_Kennzeichen), c => c.Soll_haben_Kennzeichen),
            new Spalte(7, b => Zahl(b.Konto), c => c.Konto),
            new Spalte(8, b => Zahl(b.Gegenkonto_ohne_BU), c => c.Gegenkonto_ohne_BU),
            new Spalte(10, b => Zahl(b.Belegdatum), c => c.Belegdatum),
            new Spalte(11, b => Text(b.Belegfeld1), c => c.Belegfeld1),
            new Spalte(12, b => Text(b.Belegfeld2), c => c.Belegfeld2),
            new Spalte(14, b => Text(b.Buchungstext), c => c.Buchungstext),
            new Spalte(21, b => Text(b.Beleginfo_Art_1), c => c.Beleginfo_Art_1),
            new Spalte(22, b => Text(b.Beleginfo_Inhalt_1), c => c.Beleginfo_Inhalt_1),
            new Spalte(37, b => Text(b.Kost1_Kostenstelle), c => c.Kost1_Kostenstelle),
            new Spalte(38, b => Text(b.Kost2_Kostenstelle), c => c.Kost2_Kostenstelle),
            new Spalte(48, b => Text(b.Zusatzinformation_Art1), c => c.Zusatzinformation_Art1),
            new Spalte(49, b => Text(b.Zusatzinformation_Inhalt1), c => c.Zusatzinformation_Inhalt1),
            new Spalte(114, b => Zahl(b.Festschreibung), c => c.Festschreibung),
            new Spalte(118, b => Text(b.Generalumkehr), c => c.Generalumkehr)
        };

        /// <summary>
        /// All 118 columns of the DATEV format.
        /// </summary>
        public string getDatensatz()
        {
            string[] felder = Enumerable.Repeat(string.Empty, Ueberschriften.Length).ToArray();
            foreach (Spalte spalte in Spalten)
            {
                felder[spalte.Nummer - 1] = spalte.Wert(this);
            }
            return string.Join(";", felder);
        }

        /// <summary>
        /// The title line that matches getDatensatz.
        /// </summary>
        public static string getUeberschriften()
        {
            return string.Join(";", Ueberschriften.Select(Text));
        }

        /// <summary>
        /// Only the columns switched on in the Individual Config, in DATEV order.
        /// </summary>
        public string getDatensatzBAsedOnSmartConfig(BuchungsstapelConfig config)
        {
            return string.Join(";", Spalten.Where(s => s.Schalter(config)).Select(s => s.Wert(this)));
        }

        /// <summary>
        /// The title line that matches getDatensatzBAsedOnSmartConfig with the same config.
        /// </summary>
        public static string getDatensatzHeadersBAsedOnSmartConfig(BuchungsstapelConfig config)
        {
            return string.Join(";", Spalten.Where(s => s.Schalter(config)).Select(s => Text(Ueberschriften[s.Nummer - 1])));
        }

        private static string[] ErzeugeUeberschriften()
        {
            List<string> titel = new List<string>
            {
                "Umsatz (ohne Soll/Haben-Kz)", "Soll/Haben-Kennzeichen", "WKZ Umsatz", "Kurs", "Basis-Umsatz",
                "WKZ Basis-Umsatz", "Konto", "Gegenkonto (ohne BU-Schlüssel)", "BU-Schlüssel", "Belegdatum",
                "Belegfeld 1", "Belegfeld 2", "Skonto", "Buchungstext", "Postensperre", "Diverse Adressnummer",
                "Geschäftspartnerbank", "Sachverhalt", "Zinssperre", "Beleglink"
            };
            for (int i = 1; i <= 8; i++)
            {
                titel.Add("Beleginfo - Art " + i);
                titel.Add("Beleginfo - Inhalt " + i);
            }
            titel.AddRange(new[]
            {
                "KOST1 - Kostenstelle", "KOST2 - Kostenstelle", "Kost-Menge", "EU-Mitgliedstaat u. UStID (Bestimmung)",
                "EU-Steuersatz (Bestimmung)", "Abw. Versteuerungsart", "Sachverhalt L+L", "Funktionsergänzung L+L",
                "BU 49 Hauptfunktionstyp", "BU 49 Hauptfunktionsnummer", "BU 49 Funktionsergänzung"
            });
            // DATEV writes these titles without a blank before the hyphen of "Inhalt".
            for (int i = 1; i <= 20; i++)
            {
                titel.Add("Zusatzinformation - Art " + i);
                titel.Add("Zusatzinformation- Inhalt " + i);
            }
            titel.AddRange(new[]
            {
                "Stück", "Gewicht", "Zahlweise", "Forderungsart", "Veranlagungsjahr", "Zugeordnete Fälligkeit",
                "Skontotyp", "Auftragsnummer", "Buchungstyp", "USt-Schlüssel (Anzahlungen)",
                "EU-Mitgliedstaat (Anzahlungen)", "Sachverhalt L+L (Anzahlungen)", "EU-Steuersatz (Anzahlungen)",
                "Erlöskonto (Anzahlungen)", "Herkunft-Kz", "Buchungs GUID", "KOST-Datum", "SEPA-Mandatsreferenz",
                "Skontosperre", "Gesellschaftername", "Beteiligtennummer", "Identifikationsnummer", "Zeichnernummer",
                "Postensperre bis", "Bezeichnung SoBil-Sachverhalt", "Kennzeichen SoBil-Buchung", "Festschreibung",
                "Leistungsdatum", "Datum Zuord. Steuerperiode", "Fälligkeit", "Generalumkehr (GU)"
            });
            return titel.ToArray();
        }

        /// <summary>
        /// DATEV text field: in double quotes, a quote inside doubled. An empty value stays an
        /// empty field.
        /// </summary>
        private static string Text(string wert) => string.IsNullOrEmpty(wert) ? string.Empty : "\"" + wert.Replace("\"", "\"\"") + "\"";

        private static string Zahl(string wert) => wert ?? string.Empty;

        private sealed class Spalte
        {
            public Spalte(int nummer, Func<Buchungsstapel, string> wert, Func<BuchungsstapelConfig, bool> schalter)
            {
                Nummer = nummer;
                Wert = wert;
                Schalter = schalter;
            }

            public int Nummer { get; }
            public Func<Buchungsstapel, string> Wert { get; }
            public Func<BuchungsstapelConfig, bool> Schalter { get; }
        }
    }
}
