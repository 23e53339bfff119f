using System;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// A course (head entry of the course timeline), with its organiser and its accounts.
    /// </summary>
    public class tblKursTimelineMainEntry : XPBaseObject
    {
        public tblKursTimelineMainEntry(Session session) : base(session) { }

        [Key(true)]
        public Guid GuidID { get; set; }

        public string Kursnummer { get; set; }
        public tblTeilnehmer VeranstalterAdresse { get; set; }
        public tblKursPool KursIDReftblKursPool { get; set; }

        /// <summary>Revenue account of the course; 0 = unset.</summary>
        public int revenueAccount { get; set; }

        /// <summary>Cost centre of the course; 0 = unset.</summary>
        public int CostCentre { get; set; }
    }

    /// <summary>
    /// One date (time span) of a course.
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
    /// Course pool template, with revenue account and VAT rate.
    /// </summary>
    public class tblKursPool : XPBaseObject
    {
        public tblKursPool(Session session) : base(session) { }

        [Key(true)]
        public int AutoID { get; set; }

        public string ErloeskontoGrundumsatz { get; set; }

        /// <summary>VAT rate in percent (19) or as a fraction (0.19); see Helpers.vatTranslator.</summary>
        public decimal UmsatzsteuerWert { get; set; }
    }
}
