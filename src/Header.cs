namespace DatevSchnittstelle
{
    /// <summary>
    /// The first line of every DATEV EXTF file. getDatensatz writes the header fields 1 to 22 in
    /// the order of the DATEV format, from the format mark "EXTF" up to the currency (WKZ). The
    /// fields that nothing here sets (Exportiert von, Importiert von, Diktatkürzel, Buchungstyp,
    /// Rechnungslegungszweck) stay empty. Every value is written as the caller formatted it.
    /// </summary>
    public class Header
    {
        /// <summary>
        /// The value of each member is the DATEV number of the data category.
        /// </summary>
        public enum datenkategorie
        {
            Debitoren_Kreditoren = 16,
            Buchungsstapel = 21
        }

        /// <summary>
        /// Written as the DATEV format name, e.g. Debitoren_Kreditoren as "Debitoren/Kreditoren".
        /// </summary>
        public enum Formatname
        {
            Buchungsstapel,
            Debitoren_Kreditoren
        }

        public string DATEV_Format_KZ { get; set; }
        public string Versionsnummer { get; set; }
        public datenkategorie Datenkategorie { get; set; }
        public Formatname FormatName { get; set; }
        public int FormatVersion { get; set; }
        public string Erzeugt_am { get; set; }
        public string Importiert { get; set; }
        public string Herkunft { get; set; }
        public string Berater { get; set; }
        public string Mandant { get; set; }
        public string WJ_Beginn { get; set; }
        public string Sachkontenlaenge { get; set; }
        public string Datum_von { get; set; }
        public string Datum_bis { get; set; }
        public string Bezeichnung { get; set; }
        public string Festschreibeinformationen { get; set; }
        public string WKZ { get; set; }

        /// <summary>
        /// One line without a line break at the end; callers add "\r\n" themselves.
        /// Example: "EXTF";141;21;"Buchungsstapel";1;20240305140509237;;"RE";;;1001;1;20240101;4;20240101;20240131;"RE Januar 2024";;;;0;"EUR"
        /// </summary>
        public string getDatensatz()
        {
            string[] felder = new string[]
            {
                Text(DATEV_Format_KZ),                  // 1 DATEV-Format-KZ
                Zahl(Versionsnummer),                   // 2 Versionsnummer
                ((int)Datenkategorie).ToString(),       // 3 Datenkategorie
                Text(FormatNameText(FormatName)),       // 4 Formatname
                FormatVersion.ToString(),               // 5 Formatversion
                Zahl(Erzeugt_am),                       // 6 Erzeugt am
                Zahl(Importiert),                       // 7 Importiert
                Text(Herkunft),                         // 8 Herkunft
                string.Empty,                           // 9 Exportiert von
                string.Empty,                           // 10 Importiert von
                Zahl(Berater),                          // 11 Beraternummer
                Zahl(Mandant),                          // 12 Mandantennummer
                Zahl(WJ_Beginn),                        // 13 WJ-Beginn
                Zahl(Sachkontenlaenge),                 // 14 Sachkontenlänge
                Zahl(Datum_von),                        // 15 Datum vom
                Zahl(Datum_bis),                        // 16 Datum bis
                Text(Bezeichnung),                      // 17 Bezeichnung
                string.Empty,                           // 18 Diktatkürzel
                string.Empty,                           // 19 Buchungstyp
                string.Empty,                           // 20 Rechnungslegungszweck
                Zahl(Festschreibeinformationen),        // 21 Festschreibung
                Text(WKZ)                               // 22 WKZ
            };
            return string.Join(";", felder);
        }

        private static string FormatNameText(Formatname formatName)
        {
            switch (formatName)
            {
                case Formatname.Debitoren_Kreditoren:
                    return "Debitoren/Kreditoren";
                default:
                    return formatName.ToString();
            }
        }

        /// <summary>
        /// DATEV text field: in double quotes, a quote inside doubled. An empty value stays an
        /// empty field.
        /// </summary>
        private static string Text(string wert) => string.IsNullOrEmpty(wert) ? string.Empty : "\"" + wert.Replace("\"", "\"\"") + "\"";

        private static string Zahl(string wert) => wert ?? string.Empty;
    }
}
