using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Program-wide values: the database connection and whether changes are replicated.
    /// </summary>
    public class globaleWerte
    {
        private static readonly globaleWerte instance = new globaleWerte();

        private globaleWerte() { }

        public static globaleWerte Instance()
        {
            return instance;
        }

        public DbConnect dbConnect { get; } = new DbConnect();

        /// <summary>Write replication entries (streamHelper.setReplikationsEintraege); off until set.</summary>
        public bool nutzeReplikation { get; set; }
    }

    /// <summary>
    /// Connection to the database, i.e. to the data file chosen at start-up
    /// (XpoDefault.ConnectionString).
    /// </summary>
    public class DbConnect
    {
        /// <summary>New UnitOfWork on the shared data store; CommitChanges writes it.</summary>
        public UnitOfWork GetNewUnitOfWork()
        {
            return new UnitOfWork();
        }
    }
}
