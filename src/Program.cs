using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Xpo;
using K3Daten;

namespace DatevSchnittstelle
{
    static class Program
    {
        /// <summary>
        /// DatevSchnittstelle.exe DATAFILE [ORGANISER]: opens the window on the data file. An
        /// organiser named by its DisplayName is handed on to the window, as the main window of
        /// the full system does.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            XpoDefault.ConnectionString = args[0];
            if (args.Length > 1)
            {
                K3Daten.Data.centralTempDataStore.Instance().VeranstalterAuswahlFuerNachfolgeFenster =
                    new XPQuery<tblTeilnehmer>(XpoDefault.Session).FirstOrDefault(x => x.isVeranstalter && x.DisplayName == args[1]);
            }
            Application.EnableVisualStyles();
            // as WinForms on Windows does: an exception in a handler is shown and the window stays open
            Application.ThreadException += (sender, e) => MessageBox.Show(e.Exception.Message);
            Application.Run(new frmDatevSchnittstelle());
        }
    }
}
