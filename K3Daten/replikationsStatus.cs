using System;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// A replication entry: which record (repGuid) of which kind changed, and how.
    /// Written only if globaleWerte.nutzeReplikation is set
    /// (streamHelper.setReplikationsEintraege).
    /// </summary>
    public class replikationsStatus : XPBaseObject
    {
        public enum propClass
        {
            tblCashTermin,
            Kasse,
            tblCashTermine_Data,
            tblmnCashTermine
        }

        public enum repStatus
        {
            geaendert,
            ManuelleRepKasse
        }

        public replikationsStatus(Session session) : base(session) { }

        [Key(true)]
        public int AutoID { get; set; }

        public propClass Klasse { get; set; }
        public repStatus Status { get; set; }
        public Guid repGuid { get; set; }
        public DateTime Zeitpunkt { get; set; }
        public string Benutzer { get; set; }
    }
}
