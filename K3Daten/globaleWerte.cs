using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Programmweite Werte: die Datenbankverbindung und ob Änderungen repliziert werden.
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

        /// <summary>Replikationseinträge schreiben (streamHelper.setReplikationsEintraege); aus, bis es gesetzt wird.</summary>
        public bool nutzeReplikation { get; set; }
    }

    /// <summary>
    /// Verbindung zur Datenbank, d.h. zu der Datendatei, die der Start gewählt hat
    /// (XpoDefault.ConnectionString).
    /// </summary>
    public class DbConnect
    {
        /// <summary>Neue UnitOfWork auf den gemeinsamen Datenbestand; CommitChanges schreibt ihn.</summary>
        public UnitOfWork GetNewUnitOfWork()
        {
            return new UnitOfWork();
        }
    }
}
