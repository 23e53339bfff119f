using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Ablage von Dateien in der Datenbank (hier: die Einstellungsdateien der DATEV-Schnittstelle,
    /// gzip-komprimiert, siehe streamHelper.convertToCompressedByte).
    /// </summary>
    public class centralStorageEngine : XPBaseObject
    {
        public centralStorageEngine(Session session) : base(session) { }

        [Key(true)]
        public int AutoID { get; set; }

        public byte[] doc { get; set; }
        public string docExt { get; set; }
        public string DocName { get; set; }
        public int VersionsID { get; set; }
    }
}
