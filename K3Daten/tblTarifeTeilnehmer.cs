using System;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Tariff of a participant: which tariff, for which course, in which period.
    /// </summary>
    public class tblTarifeTeilnehmer : XPBaseObject
    {
        public tblTarifeTeilnehmer(Session session) : base(session) { }

        [Key(true)]
        public int AutoIDNMTeilnehmerTarife { get; set; }

        public tblTeilnehmer RefToTeilnehmer { get; set; }
        public tblMitgliedschaft RefIDToTarif { get; set; }

        /// <summary>The tariff's course; empty if it has none.</summary>
        public tblKursTimelineMainEntry GuidIDFromCourse { get; set; }

        public tblMitgliedschaft.tarifArt tarifKind { get; set; }

        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }

        /// <summary>
        /// Tariff this tariff is settled against; all tariffs with the same VerrechnungsID belong
        /// together (dbLookUp.getTarifByVerrechnungsID).
        /// </summary>
        public tblTarifeTeilnehmer VerrechnungsID { get; set; }

        [Association("Tarif-Orders")]
        public XPCollection<tblOrders> ReferenceOrderToTarif => GetCollection<tblOrders>(nameof(ReferenceOrderToTarif));
    }
}
