using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using DatevSchnittstelle;
using DevExpress.Xpo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DatevSchnittstelle.Tests
{
    /// <summary>
    /// What the tests share: a data file and settings files written for the test, the window on
    /// them, its private members through reflection, and an answerer for the modal dialogs that
    /// the window's buttons open (message boxes and the save dialog that cannot be cancelled).
    /// </summary>
    public static class Umgebung
    {
        public static string DatevOrdner => Path.Combine(K3Daten.streamHelper.AssemblyDirectory, "datev");

        /// <summary>Writes the objects into a new data file and points the persistence at it.</summary>
        public static string Daten(string objekte)
        {
            string datei = Path.Combine(Path.GetTempPath(), "datev-test-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(datei, "<Data>" + objekte + "</Data>");
            XpoDefault.ConnectionString = datei;
            K3Daten.Data.centralTempDataStore.Instance().VeranstalterAuswahlFuerNachfolgeFenster = null;
            return datei;
        }

        /// <summary>Empties datev/ and writes the three settings files (null leaves one out).</summary>
        public static void Einstellungen(PropertiesForDatev datev, CKontenRahmen kontenrahmen, BuchungsstapelConfig config = null, string veranstalter = "")
        {
            if (Directory.Exists(DatevOrdner)) Directory.Delete(DatevOrdner, true);
            Directory.CreateDirectory(DatevOrdner);
            Speichern(datev, "datev" + veranstalter + ".pop");
            Speichern(kontenrahmen, "KontenrahmenDatev" + veranstalter + ".Standard");
            Speichern(config, "datevSmartConfig" + veranstalter + ".pop");
        }

        public static void Speichern(object einstellung, string datei)
        {
            if (einstellung == null) return;
            using (Stream stream = File.Create(Path.Combine(DatevOrdner, datei)))
            {
                new BinaryFormatter().Serialize(stream, einstellung);
            }
        }

        /// <summary>Settings with which a month can be exported: SKR03 accounts, debtors 10000-69999.</summary>
        public static PropertiesForDatev Datev()
        {
            return new PropertiesForDatev { BeraterNummer = "1001", MandantenNummer = "1", Sachkontenlaenge = 4, BeginnDesGeschaeftsjahres = new DateTime(2024, 1, 1), nutzeKeinAbweichendesWirtschaftjahr = true };
        }

        public static CKontenRahmen Kontenrahmen()
        {
            return new CKontenRahmen { ErloesKonto19 = "8400", ErloesKonto7 = "8300", ErloesKonto0 = "8100", Bankkonto = "1200", KassenKonto = "1000", DebitorenKontenUntergrenze = 10000, DebitorenKontenObergrenze = 69999 };
        }

        /// <summary>The window as the start opens it: constructed, then its start logic run.</summary>
        public static frmDatevSchnittstelle Fenster()
        {
            var fenster = new frmDatevSchnittstelle();
            Aufrufen(fenster, "startApp");
            return fenster;
        }

        public static object Aufrufen(object ziel, string methode, params object[] argumente)
        {
            MethodInfo info = ziel.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == methode && m.GetParameters().Length == argumente.Length);
            try
            {
                return info.Invoke(ziel, argumente);
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        public static void Klicken(object fenster, string handler)
        {
            Aufrufen(fenster, handler, fenster, EventArgs.Empty);
        }

        public static T Feld<T>(object ziel, string name)
        {
            return (T)ziel.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(ziel);
        }
    }

    /// <summary>
    /// Answers the modal dialogs that open while it runs: a message box is noted and closed with
    /// the given answer, a file dialog is confirmed with the name it was given (written into the
    /// current directory) or with Datei. The project's own dialogs (the settings) are left to the test.
    /// </summary>
    public sealed class Dialoge : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 50 };
        public readonly List<string> Meldungen = new List<string>();
        public DialogResult Antwort = DialogResult.Yes;
        public string Datei;

        public Dialoge()
        {
            // Mono's file dialog opens the folder it used last (kept in ~/.mono/mwf_config) and
            // cannot leave one that no longer exists: each answerer starts the dialogs afresh.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "mwf_config"));
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.GetType().Assembly == typeof(Form).Assembly).ToList())
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text != null)
                    {
                        Meldungen.Add((string)text.GetValue(form));
                        form.DialogResult = Antwort;
                    }
                    else
                    {
                        // a full path, as the dialog would otherwise open the folder it used last
                        ComboBox name = form.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox));
                        name.Text = Datei ?? Path.Combine(Environment.CurrentDirectory, name.Text);
                        // clicked after this tick, so that the next tick answers what the click opens
                        Button knopf = form.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open");
                        form.BeginInvoke((Action)knopf.PerformClick);
                    }
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
