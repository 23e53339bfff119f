using System;

namespace Datenbank.Login
{
    /// <summary>
    /// Anmeldung. Die Anmeldung selbst ist hier nicht nachgebaut: angemeldet ist der Benutzer,
    /// der das Programm gestartet hat.
    /// </summary>
    public class frm_login
    {
        private static readonly frm_login instance = new frm_login();

        private frm_login() { }

        public static frm_login Instance()
        {
            return instance;
        }

        /// <summary>Name des angemeldeten Benutzers (Environment.UserName).</summary>
        public string User { get; set; } = Environment.UserName;
    }
}
