namespace K3Daten.Data
{
    /// <summary>
    /// Werte, die ein Fenster an das nächste weitergibt.
    /// </summary>
    public class centralTempDataStore
    {
        private static readonly centralTempDataStore instance = new centralTempDataStore();

        private centralTempDataStore() { }

        public static centralTempDataStore Instance()
        {
            return instance;
        }

        /// <summary>Der gewählte Veranstalter (null: keiner gewählt).</summary>
        public tblTeilnehmer VeranstalterAuswahlFuerNachfolgeFenster { get; set; }
    }
}
