using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Tarif (Kurs-, Mitgliedschafts- oder Produkttarif), auf den ein Teilnehmertarif verweist.
    /// </summary>
    public class tblMitgliedschaft : XPBaseObject
    {
        public enum tarifArt
        {
            /// <summary>Kurs- oder Mitgliedschaftstarif (Vorgabe).</summary>
            Standard,
            /// <summary>Verkauf von Produkten; die Positionen stehen in tblOrders.</summary>
            Produktverkauf
        }

        public tblMitgliedschaft(Session session) : base(session) { }

        [Key(true)]
        public int AutoIDMitgliedschaft { get; set; }

        public string Description { get; set; }
        public string InternalShortCode { get; set; }

        /// <summary>Erlöskonto und Kostenstelle kommen vom Kurs statt vom Tarif.</summary>
        public bool AsDefinedByCourse { get; set; }

        public string ErloeskontoGrundumsatz { get; set; }
        public string KostenstelleGrundumsatz { get; set; }

        /// <summary>Umsatzsteuersatz in Prozent: 0, 7 oder 19.</summary>
        public int UmsatzsteuerWert { get; set; }
    }
}
