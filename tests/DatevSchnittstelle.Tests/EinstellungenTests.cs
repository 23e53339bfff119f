/*
 * Tests the export window's settings dialogs and the period shown for a chosen year or month. The
 * dialog theory opens each dialog from the window and reaches it through a timer, because the
 * modal dialog blocks the click until it closes. The timer edits one property, saves and closes
 * the dialog. The test then checks the window's field, the file in the datev folder and the
 * base64, gzip-packed copy inside the data file. The other tests remove one settings file and
 * expect a message, or pick years and months in the combo boxes and read the label. They cover
 * calendar months, a leap February and a fiscal year that starts in October. Data, settings and
 * the static organiser choice are prepared before the window opens.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Xpo;
using K3Daten;
using Xunit;

namespace DatevSchnittstelle.Tests
{
    /// <summary>
    /// Every test writes its data and settings before creating the window, because the window
    /// checks its settings while it opens, as the missing-file test shows without any click.
    /// </summary>
    public class EinstellungenTests
    {
        /// <summary>
        /// Each settings dialog, opened from its button with the organiser "Akademie Nord" chosen,
        /// shows that organiser's settings, saves the edit into its file in datev/ and a gzip copy
        /// into the data file, and the window reloads it.
        /// </summary>
        [Theory]
        [InlineData("btnLoadProps_Click", "PropertiesClass", "BeraterNummer", "1001", "4711", "datevAkademie Nord.pop", "DatevProperties")]
        [InlineData("btnOpenKontenrahmen_Click", "Kontenrahmen", "ErloesKonto19", "8400", "8401", "KontenrahmenDatevAkademie Nord.Standard", "KontenrahmenDatev")]
        [InlineData("btnSmartConfig_Click", "buchungsstapelConfig", "Buchungstext", false, true, "datevSmartConfigAkademie Nord.pop", "DatevSmartConfig")]
        public void Dialog_SpeichertDateiUndKopie_FensterLaedtNeu(string knopf, string feld, string eigenschaft, object vorher, object wert, string datei, string docExt)
        {
            // The data file path is kept because the saved copy is read back out of this file at
            // the end.
            string daten = Umgebung.Daten(Testdaten.ZweiVeranstalter);
            // Buchungstext starts as false, so the SmartConfig case sees false before the edit.
            // The organiser name given here is the suffix that the InlineData file names carry.
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen(), new BuchungsstapelConfig { Buchungstext = false }, "Akademie Nord");
            // The organiser choice sits in a static store and is read by the window when it opens,
            // so it has to be set before the window is created.
            K3Daten.Data.centralTempDataStore.Instance().VeranstalterAuswahlFuerNachfolgeFenster = new XPQuery<tblTeilnehmer>(XpoDefault.Session).First(t => t.TNID == 1);
            // The timer callback fills this value. It stays null if no dialog ever opens, and then
            // the comparison with the expected old value fails.
            object angezeigt = null;
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            using (var timer = new Timer { Interval = 50 })
            {
                // The click does not return while the modal dialog runs its own message loop, so a
                // timer tick inside that loop is the only point where the test can reach the
                // dialog.
                timer.Tick += (s, e) =>
                {
                    // Only a modal form from the settings forms' assembly counts, so the main
                    // window and forms from other assemblies are passed over.
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.GetType().Assembly == typeof(frmProperties).Assembly);
                    if (dialog == null) return;
                    // The timer stops before the dialog is handled, so a tick during the save, for
                    // example while a message is shown, cannot edit the dialog a second time.
                    timer.Stop();
                    // The object in the property grid is the instance the dialog shows. Its value
                    // before the edit is the value the dialog displayed.
                    object einstellung = Umgebung.Feld<PropertyGrid>(dialog, "propertyGridControl1").SelectedObject;
                    angezeigt = Wert(einstellung, eigenschaft);
                    // The value arrives as object from InlineData, either a string or a bool. It
                    // must match the property's type, otherwise SetValue throws.
                    einstellung.GetType().GetProperty(eigenschaft).SetValue(einstellung, wert);
                    // Clicking the button runs the save. Closing the dialog then ends its modal
                    // loop, so the outer click returns.
                    Umgebung.Feld<Button>(dialog, "btnSave").PerformClick();
                    dialog.Close();
                };
                // The timer has to start before the click, because the click blocks until the
                // dialog is gone.
                timer.Start();
                Umgebung.Klicken(fenster, knopf);
                Assert.Empty(dialoge.Meldungen);
                Assert.Equal(vorher, angezeigt);
                // The new value, for example BeraterNummer 4711 instead of 1001, is read through
                // the window's own field, so it reached the window after the dialog closed.
                Assert.Equal(wert, Wert(Umgebung.Feld<object>(fenster, feld), eigenschaft));
            }
            // The file is read with BinaryFormatter, so it must hold a single serialized settings
            // object.
            string pfad = Path.Combine(Umgebung.DatevOrdner, datei);
            using (Stream stream = File.OpenRead(pfad))
            {
                Assert.Equal(wert, Wert(new BinaryFormatter().Deserialize(stream), eigenschaft));
            }
            // Single requires exactly one storage element with this docExt. A missing copy or a
            // duplicate makes the test fail.
            XElement kopie = XDocument.Load(daten).Root.Elements("centralStorageEngine").Single(x => (string)x.Element("docExt") == docExt);
            using (var entpackt = new MemoryStream())
            {
                // The doc element holds base64 text of gzip data. It is decoded and unpacked into
                // memory.
                using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(kopie.Element("doc").Value)), CompressionMode.Decompress))
                {
                    gzip.CopyTo(entpackt);
                }
                // The unpacked copy is compared byte for byte with the file on disk, so it has to
                // be the file itself and not a new serialisation.
                Assert.Equal(File.ReadAllBytes(pfad), entpackt.ToArray());
            }
        }

        /// <summary>Einstellungen Kontenrahmen: a copy that the data file cannot take is reported, not passed over.</summary>
        [Fact]
        public void Kontenrahmen_KopieNichtGespeichert_GibtMeldung()
        {
            string daten = Umgebung.Daten(Testdaten.ZweiVeranstalter);
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen());
            // A directory now takes the data file's path, so storing the copy into the data file
            // cannot succeed.
            File.Delete(daten);
            Directory.CreateDirectory(daten);
            using (var dialoge = new Dialoge())
            using (var dialog = new frmPropertiesKontenrahmen())
            {
                // The dialog is loaded directly with an empty string, without the main window.
                dialog.loadForm(string.Empty);
                Umgebung.Klicken(dialog, "btnSave_Click");
                // The failed copy has to produce exactly one message.
                Assert.Single(dialoge.Meldungen);
            }
            // Directory.Delete without recursion only succeeds if the failed save left nothing
            // inside the directory.
            Directory.Delete(daten);
        }

        /// <summary>
        /// Reads a public property by name through reflection. An unknown name makes GetProperty
        /// return null, and the call then throws NullReferenceException.
        /// </summary>
        private static object Wert(object einstellung, string eigenschaft)
        {
            return einstellung.GetType().GetProperty(eigenschaft).GetValue(einstellung);
        }

        /// <summary>A missing settings file is reported when the window loads its settings.</summary>
        [Theory]
        [InlineData("datev", "Bitte nehmen Sie erst die Grundeinstellungen für den Datev Export vor")]
        [InlineData("kontenrahmen", "Bitte nehmen Sie erst die Grundeinstellungen des Kontenrahmens vor")]
        [InlineData("config", "Bitte nehmen Sie erst die Grundeinstellungen der SmartConfig vor")]
        public void FehlendeEinstellungsdatei_GibtMeldung(string fehlt, string meldung)
        {
            Umgebung.Daten(Testdaten.ZweiVeranstalter);
            PropertiesForDatev datev = Umgebung.Datev();
            // SmartConfig use is switched on so that the config file is required. The "config"
            // case depends on this.
            datev.NutzeSmartConfig = true;
            // Only the settings kind named by fehlt is passed as null. For example, "kontenrahmen"
            // gives the Datev settings, null and a new BuchungsstapelConfig.
            Umgebung.Einstellungen(fehlt == "datev" ? null : datev, fehlt == "kontenrahmen" ? null : Umgebung.Kontenrahmen(), fehlt == "config" ? null : new BuchungsstapelConfig());
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                // Opening the window is enough to produce the message, and only the first message
                // is checked.
                Assert.Equal(meldung, dialoge.Meldungen.First());
            }
        }

        /// <summary>
        /// Choosing a year fills the twelve months and shows that year's first and last day;
        /// choosing a month shows the month's period and its unprocessed entries.
        /// </summary>
        [Fact]
        public void JahrUndMonat_ZeigenIhrenZeitraum()
        {
            // One invoice dated 15.12.2023 is added to the base data.
            Umgebung.Daten(Testdaten.ZweiVeranstalter + Testdaten.Rechnung(4, 3, 1, 1003, "2023-12-15"));
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen());
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                var label = Umgebung.Feld<Label>(fenster, "labelControl1");
                var monate = Umgebung.Feld<ComboBox>(fenster, "cboBuchungsMonat");
                // Before anything is chosen, the label already names the date of that added
                // invoice.
                Assert.Contains("15.12.2023", label.Text);
                Umgebung.Feld<ComboBox>(fenster, "cboBuchungsJahre").SelectedItem = "2024";
                Assert.Equal(12, monate.Items.Count);
                Assert.Equal("Januar", monate.Items[0]);
                // The year view shows booking dates found in the data, 05.01 to 20.01, not 01.01
                // to 31.12.
                Assert.Equal("<b>erster Tag: </b> 05.01.2024</br></br><b>letzter Tag: </b>20.01.2024</br></br><b>unverarbeitete Buchungen: </b>4", label.Text);
                monate.SelectedItem = "Januar";
                // The month view shows the calendar bounds of January and its own count of 3.
                Assert.Equal("<b>erster Tag: </b> 01.01.2024</br></br><b>letzter Tag: </b>31.01.2024</br></br><b>unverarbeitete Buchungen: </b>3", label.Text);
                Assert.Empty(dialoge.Meldungen);
            }
        }

        /// <summary>
        /// February ends on the 29th in a leap year and on the 28th otherwise, whatever year it is
        /// today: the month shows it, and the batch of February 2024 holds the entry of the 29th.
        /// </summary>
        [Fact]
        public void Februar_EndetNachDemGewaehltenJahr()
        {
            Umgebung.Daten(Testdaten.ZweiVeranstalter + Testdaten.Rechnung(4, 3, 1, 1003, "2024-02-29"));
            PropertiesForDatev datev = Umgebung.Datev();
            // The fiscal year start is moved back to 2023, the year the test selects next.
            datev.BeginnDesGeschaeftsjahres = new DateTime(2023, 1, 1);
            Umgebung.Einstellungen(datev, Umgebung.Kontenrahmen());
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                var label = Umgebung.Feld<Label>(fenster, "labelControl1");
                var jahre = Umgebung.Feld<ComboBox>(fenster, "cboBuchungsJahre");
                var monate = Umgebung.Feld<ComboBox>(fenster, "cboBuchungsMonat");
                // The year comes first, because choosing a year refills the month list.
                jahre.SelectedItem = "2023";
                monate.SelectedItem = "Februar";
                // 2023 is not a leap year, so February ends on the 28th.
                Assert.Contains("<b>letzter Tag: </b>28.02.2023", label.Text);
                // Choosing the year again refills the months, so February has to be picked again.
                jahre.SelectedItem = "2024";
                monate.SelectedItem = "Februar";
                Assert.Equal("<b>erster Tag: </b> 01.02.2024</br></br><b>letzter Tag: </b>29.02.2024</br></br><b>unverarbeitete Buchungen: </b>1", label.Text);
                // The export gets a fresh file path in the temp folder.
                LaufendeDatenTests.Ziel(dialoge);
                Umgebung.Klicken(fenster, "btnBuchungsstapelProbe_Click");
                // The invoice with number 1003 appears as "RE1003", so the entry of 29.02 falls
                // into the February 2024 batch.
                Assert.Contains("\"RE1003\"", fenster.buchungsstapel);
            }
        }

        /// <summary>
        /// With a fiscal year of its own (October to September), in either date mode: a year and a
        /// month without bookings show their period, and a booking during the last day of the
        /// fiscal year counts for that year.
        /// </summary>
        [Theory]
        [InlineData(PropertiesForDatev.rechnungsdatumModus.nutzeDatumDokumentenErstellung)]
        [InlineData(PropertiesForDatev.rechnungsdatumModus.nutzeDatumAusfuehrungstermin)]
        public void AbweichendesJahr_LeeresJahrUndLetzterTag(PropertiesForDatev.rechnungsdatumModus modus)
        {
            // The booking is at 10:00 on the last day of the fiscal year. If the period ended at
            // midnight of 30.09, this booking would fall outside it.
            Umgebung.Daten(Testdaten.ZweiVeranstalter + Testdaten.Rechnung(4, 3, 1, 1003, "2025-09-30T10:00:00"));
            PropertiesForDatev datev = Umgebung.Datev();
            // Setting this flag to false turns on the fiscal year that differs from the calendar
            // year.
            datev.nutzeKeinAbweichendesWirtschaftjahr = false;
            // Only the day and month of the start count. With a start on 01.10, choosing 2025
            // gives a fiscal year from 01.10.2025 to 30.09.2026.
            datev.BeginnDesGeschaeftsjahres = new DateTime(2023, 10, 1);
            datev.SchnittstellenDatumsEintrag = modus;
            Umgebung.Einstellungen(datev, Umgebung.Kontenrahmen());
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                var label = Umgebung.Feld<Label>(fenster, "labelControl1");
                var jahre = Umgebung.Feld<ComboBox>(fenster, "cboBuchungsJahre");
                jahre.SelectedItem = "2025";
                Assert.Contains("<b>letzter Tag: </b>30.09.2026", label.Text);
                Umgebung.Feld<ComboBox>(fenster, "cboBuchungsMonat").SelectedItem = "Januar";
                // A month inside that fiscal year still shows its calendar end.
                Assert.Contains("<b>letzter Tag: </b>31.01.2025", label.Text);
                jahre.SelectedItem = "2024";
                // Fiscal year 2024 runs up to 30.09.2025, and dateMax holds the booking's full
                // time of day, 10:00.
                Assert.Equal(new DateTime(2025, 9, 30, 10, 0, 0), Umgebung.Feld<DateTime>(fenster, "dateMax"));
                Assert.Empty(dialoge.Meldungen);
            }
        }

        /// <summary>
        /// A fiscal year that starts on 01.01. ends on 31.12. of the same year.
        /// </summary>
        [Fact]
        public void AbweichendesJahrAbJanuar_EndetImSelbenJahr()
        {
            Umgebung.Daten(Testdaten.ZweiVeranstalter + Testdaten.Rechnung(4, 3, 1, 1003, "2025-09-30T10:00:00"));
            PropertiesForDatev datev = Umgebung.Datev();
            datev.nutzeKeinAbweichendesWirtschaftjahr = false;
            // The start year 1990 plays no part. A start on 01.01 keeps the fiscal year inside one
            // calendar year, unlike the October case, which reaches into the next year.
            datev.BeginnDesGeschaeftsjahres = new DateTime(1990, 1, 1);
            Umgebung.Einstellungen(datev, Umgebung.Kontenrahmen());
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                Umgebung.Feld<ComboBox>(fenster, "cboBuchungsJahre").SelectedItem = "2025";
                Assert.Contains("<b>letzter Tag: </b>31.12.2025", Umgebung.Feld<Label>(fenster, "labelControl1").Text);
            }
        }
    }
}
