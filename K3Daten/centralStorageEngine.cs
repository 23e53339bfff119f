using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Files stored in the database (here: the settings files of the DATEV interface,
    /// gzip-compressed, see streamHelper.convertToCompressedByte).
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
