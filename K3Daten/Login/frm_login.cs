using System;

namespace Datenbank.Login
{
    /// <summary>
    /// Login. The login itself is not rebuilt here: the logged-in user is the one who started
    /// the program.
    /// </summary>
    public class frm_login
    {
        private static readonly frm_login instance = new frm_login();

        private frm_login() { }

        public static frm_login Instance()
        {
            return instance;
        }

        /// <summary>Name of the logged-in user (Environment.UserName).</summary>
        public string User { get; set; } = Environment.UserName;
    }
}
