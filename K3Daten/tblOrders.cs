using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Item of a product sale that belongs to a participant tariff.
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

        /// <summary>VAT rate as a fraction: 0.19 for 19 % (VAT * 100 gives the rate).</summary>
        public double VAT { get; set; }
    }

    /// <summary>
    /// Accounting details of a product.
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
