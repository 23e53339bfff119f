using System;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Ein Kurs (Kopfeintrag der Kurszeitleiste), mit seinem Veranstalter und seinen Konten.
    /// </summary>
    public class tblKursTimelineMainEntry : XPBaseObject
    {
        public tblKursTimelineMainEntry(Session session) : base(session) { }

        [Key(true)]
        public Guid GuidID { get; set; }

        public string Kursnummer { get; set; }
        public tblTeilnehmer VeranstalterAdresse { get; set; }
        public tblKursPool KursIDReftblKursPool { get; set; }

        /// <summary>Erlöskonto des Kurses; 0 = nicht gepflegt.</summary>
        public int revenueAccount { get; set; }

        /// <summary>Kostenstelle des Kurses; 0 = nicht gepflegt.</summary>
        public int CostCentre { get; set; }
    }

    /// <summary>
    /// Ein Termin (Zeitraum) eines Kurses.
    /// </summary>
    public class tblKursTimeline : XPBaseObject
    {
        public tblKursTimeline(Session session) : base(session) { }

        [Key(true)]
        public int AutoID { get; set; }

        public tblKursTimelineMainEntry GuidKursID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    /// <summary>
    /// Kursvorlage im Kurspool, mit Erlöskonto und Umsatzsteuersatz.
    /// </summary>
    public class tblKursPool : XPBaseObject
    {
        public tblKursPool(Session session) : base(session) { }

        [Key(true)]
        public int AutoID { get; set; }

        public string ErloeskontoGrundumsatz { get; set; }

        /// <summary>Umsatzsteuersatz in Prozent (19) oder als Anteil (0.19); siehe Helpers.vatTranslator.</summary>
        public decimal UmsatzsteuerWert { get; set; }
    }
}
