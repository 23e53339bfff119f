using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Tariff (course, membership or product tariff) that a participant tariff refers to.
    /// </summary>
    public class tblMitgliedschaft : XPBaseObject
    {
        public enum tarifArt
        {
            /// <summary>Course or membership tariff (default).</summary>
            Standard,
            /// <summary>Sale of products; the items are in tblOrders.</summary>
            Produktverkauf
        }

        public tblMitgliedschaft(Session session) : base(session) { }

        [Key(true)]
        public int AutoIDMitgliedschaft { get; set; }

        public string Description { get; set; }
        public string InternalShortCode { get; set; }

        /// <summary>Revenue account and cost centre come from the course.</summary>
        public bool AsDefinedByCourse { get; set; }

        public string ErloeskontoGrundumsatz { get; set; }
        public string KostenstelleGrundumsatz { get; set; }

        /// <summary>VAT rate in percent: 0, 7 or 19.</summary>
        public int UmsatzsteuerWert { get; set; }
    }
}
