using System.Xml.Serialization;

namespace K3Daten
{
    /// <summary>
    /// Extra costs of a cash entry (tblCashTermine.ExtraKostenTabelle), stored as XML:
    /// &lt;DocumentElement&gt;&lt;ExtraKostenTabelle&gt;&lt;ErloesKonto&gt;8400&lt;/ErloesKonto&gt;&lt;Umsatzsteuer&gt;19&lt;/Umsatzsteuer&gt;&lt;/ExtraKostenTabelle&gt;&lt;/DocumentElement&gt;
    /// (one ExtraKostenTabelle per row; other elements of a row are skipped).
    /// </summary>
    [XmlRoot("DocumentElement")]
    public class DocumentElementExtraKosten
    {
        [XmlElement("ExtraKostenTabelle")]
        public DocumentElementExtraKostenExtraKostenTabelle[] ExtraKostenTabelle { get; set; } = new DocumentElementExtraKostenExtraKostenTabelle[0];
    }

    /// <summary>
    /// One row of the extra costs.
    /// </summary>
    public class DocumentElementExtraKostenExtraKostenTabelle
    {
        public string ErloesKonto { get; set; }

        /// <summary>VAT rate in percent.</summary>
        public decimal Umsatzsteuer { get; set; }
    }
}
