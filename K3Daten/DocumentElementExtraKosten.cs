using System.Xml.Serialization;

namespace K3Daten
{
    /// <summary>
    /// Extrakosten eines Kasseneintrags (tblCashTermine.ExtraKostenTabelle), als XML gespeichert:
    /// &lt;DocumentElement&gt;&lt;ExtraKostenTabelle&gt;&lt;ErloesKonto&gt;8400&lt;/ErloesKonto&gt;&lt;Umsatzsteuer&gt;19&lt;/Umsatzsteuer&gt;&lt;/ExtraKostenTabelle&gt;&lt;/DocumentElement&gt;
    /// (eine ExtraKostenTabelle je Zeile; weitere Elemente einer Zeile werden überlesen).
    /// </summary>
    [XmlRoot("DocumentElement")]
    public class DocumentElementExtraKosten
    {
        [XmlElement("ExtraKostenTabelle")]
        public DocumentElementExtraKostenExtraKostenTabelle[] ExtraKostenTabelle { get; set; } = new DocumentElementExtraKostenExtraKostenTabelle[0];
    }

    /// <summary>
    /// Eine Zeile der Extrakosten.
    /// </summary>
    public class DocumentElementExtraKostenExtraKostenTabelle
    {
        public string ErloesKonto { get; set; }

        /// <summary>Umsatzsteuersatz in Prozent.</summary>
        public decimal Umsatzsteuer { get; set; }
    }
}
