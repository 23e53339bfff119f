using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Position eines Produktverkaufs, die zu einem Teilnehmertarif gehört.
    /// </summary>
    public class tblOrders : XPBaseObject
    {
        public tblOrders(Session session) : base(session) { }

        [Key(true)]
        public int AutoID { get; set; }

        [Association("Tarif-Orders")]
        public tblTarifeTeilnehmer RefToTarif { get; set; }

        public ProductInfo ProductInfos { get; set; }

        public decimal TotalPriceBrutto { get; set; }

        /// <summary>Umsatzsteuersatz als Anteil: 0.19 für 19 % (VAT * 100 ergibt den Satz).</summary>
        public double VAT { get; set; }
    }

    /// <summary>
    /// Buchhalterische Angaben zu einem Produkt.
    /// </summary>
    public class ProductInfo : XPBaseObject
    {
        public ProductInfo(Session session) : base(session) { }

        [Key(true)]
        public int AutoID { get; set; }

        public string ErloesKonto { get; set; }
        public int CostCentre { get; set; }
    }
}
