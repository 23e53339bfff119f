/*
 * Tests the PreCheck of revenue accounts and cost centres, and resetting the export stamps.
 * Januar2024 picks year and month in that order. The PreCheck theory maps accounts and cost
 * centres for organiser 1 only, so an entry of organiser 2 has no row of its own and triggers the
 * warning. The reset test exports, checks that a second export is empty, and resets first without
 * a date, then with tomorrow, then with today. It then expects the first export's rows again.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Xpo;
using K3Daten;
using Xunit;

namespace DatevSchnittstelle.Tests
{
    /// <summary>PreCheck and Schnittstelle zurücksetzen.</summary>
    public class PreCheckUndResetTests
    {
        /// <summary>
        /// The year is chosen before the month, because choosing a year refills the month list.
        /// </summary>
        static void Januar2024(frmDatevSchnittstelle fenster)
        {
            ((ComboBox)Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cboBuchungsJahre")).SelectedItem = "2024";
            ((ComboBox)Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cboBuchungsMonat")).SelectedItem = "Januar";
        }

        /// <summary>
        /// Organiser 1 has its own revenue accounts and cost centres; an entry of organiser 2 falls
        /// back to the chart's row, which has no cost centre.
        /// </summary>
        [Theory]
        [InlineData(false, "Die Daten sind valide - Erlöskonten und Kostenstellen Daten sind in der Kursplanung hinterlegt.")]
        [InlineData(true, "Bitte überprüfen Sie die Erlöskonten und Kostenstellen in der Kursplanung")]
        public void PreCheck_MeldetFehlendeErloeskontenOderKostenstellen(bool mitVeranstalter2, string meldung)
        {
            Umgebung.Daten(Testdaten.Stamm + Testdaten.Rechnung(1, 3, 1, 1001, "2024-01-10") + (mitVeranstalter2 ? Testdaten.Rechnung(2, 5, 2, 1002, "2024-01-10", 119m, 2) : ""));
            var datev = Umgebung.Datev();
            // The version and the account source are set so that the mapper list is used.
            datev.VersionOfk3ExportOptions = PropertiesForDatev.k3ToDatevVersion.specificSetupWithCustomerOverriteRules;
            var kontenrahmen = Umgebung.Kontenrahmen();
            kontenrahmen.ErlöskontenQuelle = CKontenRahmen.erloeskontenSource.FromConfig;
            // Only VID 1 gets a row, with the Ex values 8402 and 110 next to 8401 and 100.
            kontenrahmen.ErloesKontenMapper.Add(new CustomAccountingMapper { VID = 1, E19 = "8401", E19Ex = "8402", Kost1 = "100", Kost1Ex = "110" });
            Umgebung.Einstellungen(datev, kontenrahmen);
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                Januar2024(fenster);
                Umgebung.Klicken(fenster, "btnPreCheckData_Click");
                Assert.Equal(new[] { meldung }, dialoge.Meldungen);
                // Index 2 is the first entry, after the two header rows.
                string[] felder = fenster.buchungsstapel.Split(new[] { "\r\n" }, StringSplitOptions.None)[2].Split(';');
                // Fields 6, 7 and 36 carry account 10001, the Ex revenue account 8402 and cost
                // centre "110", not 8401 and 100.
                Assert.Equal(new[] { "10001", "8402", "\"110\"" }, new[] { felder[6], felder[7], felder[36] });
            }
        }

        [Fact]
        public void SchnittstelleZuruecksetzen_AbDatumWirdWiederExportiert_OhneDatumMeldung()
        {
            Umgebung.Daten(Testdaten.Stamm + Testdaten.Rechnung(1, 3, 1, 1001, "2024-01-10") + Testdaten.Rechnung(2, 5, 2, 1002, "2024-01-10"));
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen());
            // A fresh empty folder receives each export under its own GUID name.
            string ziel = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "datev-ziel-" + Guid.NewGuid().ToString("N"))).FullName;
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                Januar2024(fenster);
                Func<string[]> exportieren = () =>
                {
                    dialoge.Datei = Path.Combine(ziel, Guid.NewGuid().ToString("N") + ".csv");
                    Umgebung.Klicken(fenster, "Create_Buchungsstapel");
                    // The two header rows and any empty lines are skipped, so only entry rows are
                    // returned.
                    return File.ReadAllLines(dialoge.Datei, System.Text.Encoding.Default).Skip(2).Where(x => x.Length > 0).ToArray();
                };
                // All returns true when every entry is stamped, and also when there are no
                // entries.
                Func<bool> gestempelt = () => new XPQuery<tblCashTermine>(XpoDefault.Session).All(x => x.inBuchhaltungUebertragen);
                var datum = Umgebung.Feld<DevExpress.XtraEditors.DateEdit>(fenster, "dateEdit1");

                string[] erster = exportieren();
                Assert.Equal(2, erster.Length);
                // The second export is empty because the first one stamped both entries.
                Assert.Empty(exportieren());

                dialoge.Meldungen.Clear();
                Umgebung.Klicken(fenster, "simpleButton5_Click");
                // Without a date, the last message names the wrong validation data.
                Assert.Equal("Falsche Validierungsdaten", dialoge.Meldungen.Last());
                datum.EditValue = DateTime.Today.AddDays(1);
                Umgebung.Klicken(fenster, "simpleButton5_Click");
                // With tomorrow's date every entry stays stamped.
                Assert.True(gestempelt());

                datum.EditValue = DateTime.Today;
                Umgebung.Klicken(fenster, "simpleButton5_Click");
                // Since the clear, the warning is the first message, so it appears before the date
                // is checked.
                Assert.Equal("Diese Funktion sollte nur ausgeführt werden, wenn alle Benutzer des k:3 abgemeldet sind.", dialoge.Meldungen[0]);
                // With today's date both stamp flags are cleared on every entry. The export
                // happened today, while the bookings date from 2024.
                Assert.False(new XPQuery<tblCashTermine>(XpoDefault.Session).Any(x => x.inBuchhaltungUebertragen || x.inBuchhaltungUebertragenKasse));
                // Exporting again gives exactly the rows of the first export.
                Assert.Equal(erster, exportieren());
            }
        }
    }
}
