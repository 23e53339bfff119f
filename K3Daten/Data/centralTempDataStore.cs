namespace K3Daten.Data
{
    /// <summary>
    /// Values that one window hands on to the next.
    /// </summary>
    public class centralTempDataStore
    {
        private static readonly centralTempDataStore instance = new centralTempDataStore();

        private centralTempDataStore() { }

        public static centralTempDataStore Instance()
        {
            return instance;
        }

        /// <summary>The chosen organiser (null: none chosen).</summary>
        public tblTeilnehmer VeranstalterAuswahlFuerNachfolgeFenster { get; set; }
    }
}
