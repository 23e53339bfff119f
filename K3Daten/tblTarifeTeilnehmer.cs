using System;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Tarif eines Teilnehmers: welcher Tarif, für welchen Kurs, in welchem Zeitraum.
    /// </summary>
    public class tblTarifeTeilnehmer : XPBaseObject
    {
        public tblTarifeTeilnehmer(Session session) : base(session) { }

        [Key(true)]
        public int AutoIDNMTeilnehmerTarife { get; set; }

        public tblTeilnehmer RefToTeilnehmer { get; set; }
        public tblMitgliedschaft RefIDToTarif { get; set; }

        /// <summary>Kurs des Tarifs; leer bei Tarifen ohne Kurs.</summary>
        public tblKursTimelineMainEntry GuidIDFromCourse { get; set; }

        public tblMitgliedschaft.tarifArt tarifKind { get; set; }

        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }

        /// <summary>
        /// Tarif, mit dem dieser Tarif verrechnet wird; alle Tarife mit derselben VerrechnungsID
        /// gehören zusammen (dbLookUp.getTarifByVerrechnungsID).
        /// </summary>
        public tblTarifeTeilnehmer VerrechnungsID { get; set; }

        [Association("Tarif-Orders")]
        public XPCollection<tblOrders> ReferenceOrderToTarif => GetCollection<tblOrders>(nameof(ReferenceOrderToTarif));
    }
}
