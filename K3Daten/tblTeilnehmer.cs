using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Person, organisation or organiser (isVeranstalter). Addresses, banks and
    /// debtor/creditor numbers are attached through associations.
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
        /// Name the participant is shown under; for organisers also the suffix of the settings
        /// files (datev\datev{DisplayName}.pop).
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>Customer number (master data: Kundennummer, Belegfeld 2).</summary>
        public string ZusatzID { get; set; }

        public bool isVeranstalter { get; set; }
        public bool internerMitarbeiter { get; set; }

        /// <summary>Anonymised participants are left out of the master data.</summary>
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

        /// <summary>Country code as on a car number plate: "D", "F", ...</summary>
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
