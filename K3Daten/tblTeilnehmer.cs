using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Person, Organisation oder Veranstalter (isVeranstalter). Adressen, Banken und
    /// Debitoren-/Kreditorennummern hängen über Assoziationen daran.
    /// </summary>
    public class tblTeilnehmer : XPBaseObject
    {
        public tblTeilnehmer(Session session) : base(session) { }

        [Key(true)]
        public int TNID { get; set; }

        public string Anrede { get; set; }
        public string Vorname { get; set; }
        public string Nachname { get; set; }
        public string OrganisationName { get; set; }
        public string FirmenzusatzText { get; set; }

        /// <summary>
        /// Name, unter dem der Teilnehmer angezeigt wird; für Veranstalter auch der Zusatz der
        /// Einstellungsdateien (datev\datev{DisplayName}.pop).
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>Kundennummer des Teilnehmers (Stammdaten: Kundennummer, Belegfeld 2).</summary>
        public string ZusatzID { get; set; }

        public bool isVeranstalter { get; set; }
        public bool internerMitarbeiter { get; set; }

        /// <summary>Anonymisierte Teilnehmer werden nicht in die Stammdaten übernommen.</summary>
        public bool IsMystified { get; set; }

        [Association("Teilnehmer-Adressen")]
        public XPCollection<tblTeilnehmerAdresse> TeilnehmerAdresse => GetCollection<tblTeilnehmerAdresse>(nameof(TeilnehmerAdresse));

        [Association("Teilnehmer-Banken")]
        public XPCollection<tblTeilnehmerBank> TeilnehmerBank => GetCollection<tblTeilnehmerBank>(nameof(TeilnehmerBank));

        [Association("Teilnehmer-DebitorenKreditoren")]
        public XPCollection<tblDebitorenKreditorenManagement> DebitorenKreditoren => GetCollection<tblDebitorenKreditorenManagement>(nameof(DebitorenKreditoren));
    }

    public class tblTeilnehmerAdresse : XPBaseObject
    {
        public tblTeilnehmerAdresse(Session session) : base(session) { }

        [Key(true)]
        public int AutoID { get; set; }

        [Association("Teilnehmer-Adressen")]
        public tblTeilnehmer Teilnehmer { get; set; }

        public string Strasse { get; set; }
        public string Hausnummer { get; set; }
        public string PLZ { get; set; }
        public string Ort { get; set; }

        /// <summary>Länderkennzeichen wie auf dem Kfz-Schild: "D", "F", ...</summary>
        public string Landeskennzeichen { get; set; }
    }

    public class tblTeilnehmerBank : XPBaseObject
    {
        public tblTeilnehmerBank(Session session) : base(session) { }

        [Key(true)]
        public int AutoID { get; set; }

        [Association("Teilnehmer-Banken")]
        public tblTeilnehmer Teilnehmer { get; set; }

        public string Bank { get; set; }
        public string IBANCode { get; set; }
    }
}
