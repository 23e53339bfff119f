using System.Collections.Generic;
using System.Linq;

namespace DatevSchnittstelle
{
    /// <summary>
    /// One debtor or creditor of a DATEV EXTF master data file (Datenkategorie 16,
    /// Debitoren/Kreditoren). getDatensatz writes the columns 1 to 100 of the DATEV format, from
    /// "Konto" up to "Steuernummer", the last column the export fills; the columns nothing sets
    /// stay empty. The account number is written as it is, every other field is text in double
    /// quotes. Every field starts as an empty string, so callers can work on a field they have
    /// not set.
    /// </summary>
    public class Stammdaten
    {
        public string Kontonummer { get; set; } = string.Empty;
        public string Name_Adressattyp_Unternehmen { get; set; } = string.Empty;
        public string Name_Adresstyp_Natrl_Person { get; set; } = string.Empty;
        public string Vorname_Adresstyp_Natrl_Person { get; set; } = string.Empty;
        public string Adresstyp { get; set; } = string.Empty;
        public string EU_Land { get; set; } = string.Empty;
        public string EU_UStID { get; set; } = string.Empty;
        public string Anrede { get; set; } = string.Empty;
        public string Adressart { get; set; } = string.Empty;
        public string Strasse { get; set; } = string.Empty;
        public string Postleitzahl { get; set; } = string.Empty;
        public string Ort { get; set; } = string.Empty;
        public string Land { get; set; } = string.Empty;
        public string Bankbezeichnung1 { get; set; } = string.Empty;
        public string IBAN_Nr1 { get; set; } = string.Empty;
        public string Kundennummer { get; set; } = string.Empty;
        public string Steuernummer { get; set; } = string.Empty;

        /// <summary>
        /// The DATEV column titles 1 to 100, in format order.
        /// </summary>
        private static readonly string[] Ueberschriften = ErzeugeUeberschriften();

        /// <summary>
        /// All 100 columns, ending in "\r\n" (callers append the records one after the other and
        /// cut the last line break off at the end).
        /// </summary>
        public string getDatensatz()
        {
            string[] felder = Enumerable.Repeat(string.Empty, Ueberschriften.Length).ToArray();
            felder[0] = Kontonummer ?? string.Empty;                    // 1 Konto
            felder[1] = Text(Name_Adressattyp_Unternehmen);             // 2 Name (Adressatentyp Unternehmen)
            felder[3] = Text(Name_Adresstyp_Natrl_Person);              // 4 Name (Adressatentyp natürl. Person)
            felder[4] = Text(Vorname_Adresstyp_Natrl_Person);           // 5 Vorname (Adressatentyp natürl. Person)
            felder[6] = Text(Adresstyp);                                // 7 Adressatentyp
            felder[8] = Text(EU_Land);                                  // 9 EU-Land
            felder[9] = Text(EU_UStID);                                 // 10 EU-UStID
            felder[10] = Text(Anrede);                                  // 11 Anrede
            felder[14] = Text(Adressart);                               // 15 Adressart
            felder[15] = Text(Strasse);                                 // 16 Straße
            felder[17] = Text(Postleitzahl);                            // 18 Postleitzahl
            felder[18] = Text(Ort);                                     // 19 Ort
            felder[19] = Text(Land);                                    // 20 Land
            felder[41] = Text(Bankbezeichnung1);                        // 42 Bankbezeichnung 1
            felder[44] = Text(IBAN_Nr1);                                // 45 IBAN-Nr. 1
            felder[98] = Text(Kundennummer);                            // 99 Kunden-/Lief.-Nr.
            felder[99] = Text(Steuernummer);                            // 100 Steuernummer
            return string.Join(";", felder) + "\r\n";
        }

        /// <summary>
        /// The title line that matches getDatensatz, without a line break at the end.
        /// </summary>
        public static string getUeberschrift()
        {
            return string.Join(";", Ueberschriften.Select(Text));
        }

        private static string[] ErzeugeUeberschriften()
        {
            List<string> titel = new List<string>
            {
                "Konto", "Name (Adressatentyp Unternehmen)", "Unternehmensgegenstand",
                "Name (Adressatentyp natürl. Person)", "Vorname (Adressatentyp natürl. Person)",
                "Name (Adressatentyp keine Angabe)", "Adressatentyp", "Kurzbezeichnung", "EU-Land", "EU-UStID",
                "Anrede", "Titel/Akad. Grad", "Adelstitel", "Namensvorsatz", "Adressart", "Straße", "Postfach",
                "Postleitzahl", "Ort", "Land", "Versandzusatz", "Adresszusatz", "Abweichende Anrede",
                "Abw. Zustellbezeichnung 1", "Abw. Zustellbezeichnung 2", "Kennz. Korrespondenzadresse",
                "Adresse Gültig von", "Adresse Gültig bis", "Telefon", "Bemerkung (Telefon)", "Telefon GL",
                "Bemerkung (Telefon GL)", "E-Mail", "Bemerkung (E-Mail)", "Internet", "Bemerkung (Internet)", "Fax",
                "Bemerkung (Fax)", "Sonstige", "Bemerkung (Sonstige)"
            };
            // Five bank connections of eleven columns each (columns 41 to 95).
            for (int i = 1; i <= 5; i++)
            {
                titel.AddRange(new[]
                {
                    "Bankleitzahl " + i, "Bankbezeichnung " + i, "Bank-Kontonummer " + i, "Länderkennzeichen " + i,
                    "IBAN-Nr. " + i, "Leerfeld", "SWIFT-Code " + i, "Abw. Kontoinhaber " + i,
                    "Kennz. Hauptbankverb. " + i, "Bankverb " + i + " Gültig von", "Bankverb " + i + " Gültig bis"
                });
            }
            titel.AddRange(new[] { "Leerfeld", "Briefanrede", "Grußformel", "Kunden-/Lief.-Nr.", "Steuernummer" });
            return titel.ToArray();
        }

        /// <summary>
        /// DATEV text field: in double quotes, a quote inside doubled. An empty value stays an
        /// empty field.
        /// </summary>
        private static string Text(string wert) => string.IsNullOrEmpty(wert) ? string.Empty : "\"" + wert.Replace("\"", "\"\"") + "\"";
    }
}
