/*
 * Tests the export of bookings in the current month. The Probe must leave the cash entries
 * unstamped, the real export stamps them with batch number 1, and a later current-month export
 * then finds nothing. Further tests cover a month chosen without a year and missing settings. The
 * static members are shared with other test classes: the dates Heute and Erster, the invoice
 * helper, the month data LaufenderMonat, the line splitter and the export target. Because the
 * invoice dates are built from today, the expected header and date fields follow the clock.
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
    /// <summary>Laufende Daten, its Probe and "aktuellen Monat exportieren", the month label, missing settings.</summary>
    public class LaufendeDatenTests
    {
        /// <summary>
        /// Both values are computed once, when the class is first used, so all tests in a run see
        /// the same day. Erster is the first day of today's month.
        /// </summary>
        public static readonly DateTime Heute = DateTime.Today, Erster = new DateTime(Heute.Year, Heute.Month, 1);

        /// <summary>
        /// The date is passed on as yyyy-MM-dd. The gross amount defaults to 119 and ver defaults
        /// to 1.
        /// </summary>
        public static string Rechnung(int id, int besteller, int tarif, int gruppe, DateTime datum, decimal brutto = 119m, int ver = 1)
        {
            return Testdaten.Rechnung(id, besteller, tarif, gruppe, datum.ToString("yyyy-MM-dd"), brutto, ver);
        }

        /// <summary>Muster and Zander this month (Zander also for organiser 2), Muster last month.</summary>
        public static readonly string LaufenderMonat = Testdaten.Stamm +
            Rechnung(1, 3, 1, 2001, Erster) + Rechnung(2, 5, 2, 2002, Heute, 59.5m) + Rechnung(3, 3, 1, 2003, Erster.AddDays(-10)) + Rechnung(4, 5, 2, 2004, Heute, 238m, 2);

        /// <summary>
        /// The text is split on CRLF only, and empty entries are kept, so text ending in CRLF
        /// yields an empty last element.
        /// </summary>
        public static string[] Zeilen(string stapel) => stapel.Split(new[] { "\r\n" }, StringSplitOptions.None);

        /// <summary>
        /// The new path is returned and also set as the dialog's answer. The GUID in the name gives
        /// each export its own file.
        /// </summary>
        public static string Ziel(Dialoge dialoge)
        {
            return dialoge.Datei = Path.Combine(Path.GetTempPath(), "datev-lfd-" + Guid.NewGuid().ToString("N") + ".csv");
        }

        [Fact]
        public void LaufendeDaten_ProbeStempeltNicht_LaufendeStempelt_AktuellerMonatDanachLeer()
        {
            Umgebung.Daten(LaufenderMonat);
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen());
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                string probe = Ziel(dialoge);
                Umgebung.Klicken(fenster, "btnLaufendeDatenProbe_Click");
                // After the Probe, no cash entry is stamped.
                Assert.All(new XPQuery<tblCashTermine>(XpoDefault.Session), x => Assert.False(x.inBuchhaltungUebertragen));

                // The real export gets a new file, so the Probe file stays available for
                // comparison.
                string datei = Ziel(dialoge);
                Umgebung.Klicken(fenster, "BtnLaufendeDaten_Click");
                string[] zeilen = File.ReadAllLines(datei, System.Text.Encoding.Default);
                // Only the first line may differ between the Probe and the real export.
                Assert.Equal(File.ReadAllLines(probe, System.Text.Encoding.Default).Skip(1), zeilen.Skip(1));
                string[] kopf = zeilen[0].Split(';');
                // Header fields 10 to 15 are checked. They include the period from the first day
                // of the month to today.
                Assert.Equal(new[] { "1001", "1", Heute.Year + "0101", "4", Erster.ToString("yyyyMMdd"), Heute.ToString("yyyyMMdd") }, kopf.Skip(10).Take(6));
                // The five lines are two header rows and three entries. Invoice 3, dated ten days
                // before the month began, is left out.
                Assert.Equal(5, zeilen.Length);
                Assert.StartsWith("119,00;\"S\";;;;;10001;8400;;" + Erster.ToString("ddMM") + ";\"RE2001\";", zeilen[2]);
                Assert.StartsWith("59,50;\"S\";;;;;10002;8400;;" + Heute.ToString("ddMM") + ";\"RE2002\";", zeilen[3]);
                Assert.StartsWith("238,00;\"S\";;;;;10002;8400;;", zeilen[4]);
                var gestempelt = new XPQuery<tblCashTermine>(XpoDefault.Session).Where(x => x.inBuchhaltungUebertragen).Select(x => x.AutoIDCashTermin + ":" + x.BuchhaltungsstapelNummer);
                // Each pair is written as id:batch. Entries 1, 2 and 4 carry batch 1, and entry 3
                // stays unstamped.
                Assert.Equal(new[] { "1:1", "2:1", "4:1" }, gestempelt.OrderBy(x => x));

                Ziel(dialoge);
                Umgebung.Klicken(fenster, "simpleButton3_Click");
                // Two lines means only the header rows remain, since every entry of the month is
                // already stamped.
                Assert.Equal(2, Zeilen(fenster.buchungsstapel).Length);
                Assert.Equal(3, new XPQuery<tblCashTermine>(XpoDefault.Session).Count(x => x.inBuchhaltungUebertragen));
                // Each of the three exports ends with exactly one message.
                Assert.Equal(new[] { "Verarbeitung beendet", "Verarbeitung beendet", "Verarbeitung beendet" }, dialoge.Meldungen);
            }
        }

        [Fact]
        public void MonatsWahl_OhneJahr_MeldetJahrwaehlen()
        {
            Umgebung.Daten(LaufenderMonat);
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen());
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                var monate = (ComboBox)Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cboBuchungsMonat");
                // A month is put into the list directly, while no year has been chosen.
                monate.Items.Add("Januar");
                monate.SelectedIndex = 0;
                Assert.Equal(new[] { "Bitte wählen sie erst ein Jahr aus" }, dialoge.Meldungen);
            }
        }

        [Fact]
        public void OhneEinstellungen_MeldetJederExportGrundlagendaten()
        {
            Umgebung.Daten(LaufenderMonat);
            Umgebung.Einstellungen(null, null);
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                // Messages shown while the window opened are cleared, so only the five clicks are
                // counted.
                dialoge.Meldungen.Clear();
                foreach (string knopf in new[] { "btnGenerateStammdaten_Click", "BtnLaufendeDaten_Click", "btnLaufendeDatenProbe_Click", "simpleButton3_Click", "btnGetSelect3edStapelNumber_Click" })
                {
                    Umgebung.Klicken(fenster, knopf);
                }
                // Each of the five buttons must give exactly this one message.
                Assert.Equal(Enumerable.Repeat("Sie müssen erst die Grundlagendaten erstellen", 5), dialoge.Meldungen);
                // None of the buttons may build a batch.
                Assert.Null(fenster.buchungsstapel);
            }
        }
    }
}
