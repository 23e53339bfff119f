/*
 * Buchungsstapel pairs each DATEV column number with a lambda that reads one of these properties,
 * and its config-based output keeps only the columns whose switch is true, in ascending column
 * order. A switched-off column is dropped, not left empty, so the kept columns close up: with only
 * Konto and Gegenkonto on, a record is two fields such as 10001;3101. Title line and record line
 * up only when both calls get a config with the same switch states. A new column needs a field
 * here, a property and a matching Spalte entry in Buchungsstapel.
 */
using System;
using System.ComponentModel;

namespace DatevSchnittstelle
{
    /// <summary>
    /// The Individual Config: one switch per column of the booking batch, saying whether
    /// Buchungsstapel.getDatensatzBAsedOnSmartConfig and getDatensatzHeadersBAsedOnSmartConfig
    /// write that column. Used when PropertiesForDatev.NutzeSmartConfig is on. Every column starts
    /// switched on. Stored with BinaryFormatter, so the private fields form the stored shape.
    /// </summary>
    [Serializable]
    public class BuchungsstapelConfig
    {
        /// <summary>
        /// Each initializer matches its property's DefaultValue(true), which the property grid uses
        /// for bolding and Reset, so the two must change together; BinaryFormatter restores values
        /// by field name, so a renamed field no longer lines up with configs saved earlier.
        /// </summary>
        private bool umsatz = true;
        private bool sollHabenKennzeichen = true;
        private bool konto = true;
        private bool gegenkontoOhneBU = true;
        private bool belegdatum = true;
        private bool belegfeld1 = true;
        private bool belegfeld2 = true;
        private bool buchungstext = true;
        private bool beleginfoArt1 = true;
        private bool beleginfoInhalt1 = true;
        private bool kost1Kostenstelle = true;
        private bool kost2Kostenstelle = true;
        private bool zusatzinformationArt1 = true;
        private bool zusatzinformationInhalt1 = true;
        private bool festschreibung = true;
        private bool generalumkehr = true;

        /// <summary>
        /// Column 1 is written unquoted, as the caller formatted it; with this off the amount
        /// leaves both title and record, and every later kept column moves one place left.
        /// </summary>
        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Umsatz (ohne Soll/Haben-Kz)")]
        [Description("Spalte 1 des DATEV-Buchungsstapels \"Umsatz (ohne Soll/Haben-Kz)\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Umsatz { get => umsatz; set => umsatz = value; }

        /// <summary>
        /// The only quoted field among the first columns; a value such as S is written as "S".
        /// </summary>
        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Soll/Haben-Kennzeichen")]
        [Description("Spalte 2 des DATEV-Buchungsstapels \"Soll/Haben-Kennzeichen\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Soll_haben_Kennzeichen { get => sollHabenKennzeichen; set => sollHabenKennzeichen = value; }

        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Konto")]
        [Description("Spalte 7 des DATEV-Buchungsstapels \"Konto\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Konto { get => konto; set => konto = value; }

        /// <summary>
        /// Written unquoted like Konto; the two switches are independent, so turning one off leaves
        /// a record with a single account column.
        /// </summary>
        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Gegenkonto (ohne BU-Schlüssel)")]
        [Description("Spalte 8 des DATEV-Buchungsstapels \"Gegenkonto (ohne BU-Schlüssel)\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Gegenkonto_ohne_BU { get => gegenkontoOhneBU; set => gegenkontoOhneBU = value; }

        /// <summary>
        /// Written unquoted as the caller formatted it, e.g. 3101.
        /// </summary>
        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Belegdatum")]
        [Description("Spalte 10 des DATEV-Buchungsstapels \"Belegdatum\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Belegdatum { get => belegdatum; set => belegdatum = value; }

        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Belegfeld 1")]
        [Description("Spalte 11 des DATEV-Buchungsstapels \"Belegfeld 1\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Belegfeld1 { get => belegfeld1; set => belegfeld1 = value; }

        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Belegfeld 2")]
        [Description("Spalte 12 des DATEV-Buchungsstapels \"Belegfeld 2\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Belegfeld2 { get => belegfeld2; set => belegfeld2 = value; }

        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Buchungstext")]
        [Description("Spalte 14 des DATEV-Buchungsstapels \"Buchungstext\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Buchungstext { get => buchungstext; set => buchungstext = value; }

        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Beleginfo - Art 1")]
        [Description("Spalte 21 des DATEV-Buchungsstapels \"Beleginfo - Art 1\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Beleginfo_Art_1 { get => beleginfoArt1; set => beleginfoArt1 = value; }

        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Beleginfo - Inhalt 1")]
        [Description("Spalte 22 des DATEV-Buchungsstapels \"Beleginfo - Inhalt 1\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Beleginfo_Inhalt_1 { get => beleginfoInhalt1; set => beleginfoInhalt1 = value; }

        /// <summary>
        /// KOST1 and KOST2 go through the text path even when the cost centre is a number, so 100
        /// is written as "100".
        /// </summary>
        [Category("Spalten des Buchungsstapels")]
        [DisplayName("KOST1 - Kostenstelle")]
        [Description("Spalte 37 des DATEV-Buchungsstapels \"KOST1 - Kostenstelle\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Kost1_Kostenstelle { get => kost1Kostenstelle; set => kost1Kostenstelle = value; }

        [Category("Spalten des Buchungsstapels")]
        [DisplayName("KOST2 - Kostenstelle")]
        [Description("Spalte 38 des DATEV-Buchungsstapels \"KOST2 - Kostenstelle\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Kost2_Kostenstelle { get => kost2Kostenstelle; set => kost2Kostenstelle = value; }

        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Zusatzinformation - Art 1")]
        [Description("Spalte 48 des DATEV-Buchungsstapels \"Zusatzinformation - Art 1\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Zusatzinformation_Art1 { get => zusatzinformationArt1; set => zusatzinformationArt1 = value; }

        /// <summary>
        /// The display name keeps the DATEV spelling without a blank before the hyphen, matching
        /// the title Buchungsstapel writes for column 49.
        /// </summary>
        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Zusatzinformation- Inhalt 1")]
        [Description("Spalte 49 des DATEV-Buchungsstapels \"Zusatzinformation- Inhalt 1\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Zusatzinformation_Inhalt1 { get => zusatzinformationInhalt1; set => zusatzinformationInhalt1 = value; }

        /// <summary>
        /// Written unquoted; when switched on, an empty flag still gives an empty field rather than
        /// a dropped column.
        /// </summary>
        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Festschreibung")]
        [Description("Spalte 114 des DATEV-Buchungsstapels \"Festschreibung\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Festschreibung { get => festschreibung; set => festschreibung = value; }

        /// <summary>
        /// Column 118 is the last column either export writes; with this off, the config-based
        /// record ends at the highest kept column below it.
        /// </summary>
        [Category("Spalten des Buchungsstapels")]
        [DisplayName("Generalumkehr (GU)")]
        [Description("Spalte 118 des DATEV-Buchungsstapels \"Generalumkehr (GU)\" in die Datei schreiben.")]
        [DefaultValue(true)]
        public bool Generalumkehr { get => generalumkehr; set => generalumkehr = value; }
    }
}
