/*
 * Tests fetching a stamped batch again by its number, and the organiser choice. DiesenMonatWaehlen
 * selects today's year, and the month by index, Month minus 1, so January is index 0. This matches
 * the dates in LaufenderMonat. The re-fetch test stamps a batch in one window and opens a second
 * window that lists the batch number. The organiser tests set the static organiser choice and
 * write one settings file per organiser, each named with the organiser as suffix. They then
 * compare the header and invoice fields of each Probe.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Xpo;
using K3Daten;
using Xunit;

namespace DatevSchnittstelle.Tests
{
    /// <summary>Stapel nochmals abholen and the organiser choice (Mandantenauswahl).</summary>
    public class StapelUndMandantTests
    {
        private static void DiesenMonatWaehlen(frmDatevSchnittstelle fenster)
        {
            ((ComboBox)Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cboBuchungsJahre")).SelectedItem = LaufendeDatenTests.Heute.Year.ToString();
            ((ComboBox)Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cboBuchungsMonat")).SelectedIndex = LaufendeDatenTests.Heute.Month - 1;
        }

        [Fact]
        public void StapelNochmalsAbholen_ZeigtDatumUndGibtDieselbenZeilen()
        {
            Umgebung.Daten(LaufendeDatenTests.LaufenderMonat);
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen());
            using (var dialoge = new Dialoge())
            {
                string gestempelt;
                // The first window only makes the stamped export. The second window is created
                // afterwards and lists batch 1 from the stored stamps.
                using (var fenster = Umgebung.Fenster())
                {
                    gestempelt = LaufendeDatenTests.Ziel(dialoge);
                    Umgebung.Klicken(fenster, "BtnLaufendeDaten_Click");
                }
                using (var fenster = Umgebung.Fenster())
                {
                    var nummern = (ComboBox)Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cbStapelNummer");
                    // The items are ints, so Cast<int> throws if they are anything else.
                    Assert.Contains(1, nummern.Items.Cast<int>());
                    nummern.SelectedItem = 1;
                    // The label shows today's date, the day batch 1 was made.
                    Assert.Equal(LaufendeDatenTests.Heute.ToShortDateString(), Umgebung.Feld<DevExpress.XtraEditors.LabelControl>(fenster, "lblSTapelVom").Text);

                    dialoge.Meldungen.Clear();
                    LaufendeDatenTests.Ziel(dialoge);
                    Umgebung.Klicken(fenster, "btnGetSelect3edStapelNumber_Click");
                    // With no year or month chosen, the fetch only asks for them.
                    Assert.Equal("Sie müssen erst das Buchungsjahr und den Monat auswählen", dialoge.Meldungen[0]);

                    DiesenMonatWaehlen(fenster);
                    string nochmals = LaufendeDatenTests.Ziel(dialoge);
                    Umgebung.Klicken(fenster, "btnGetSelect3edStapelNumber_Click");
                    string[] zeilen = File.ReadAllLines(nochmals, System.Text.Encoding.Default);
                    Assert.Equal(5, zeilen.Length);
                    // The fetched batch has the same five lines and, apart from the first line,
                    // the same text as the stamped export.
                    Assert.Equal(File.ReadAllLines(gestempelt, System.Text.Encoding.Default).Skip(1), zeilen.Skip(1));
                }
            }
        }

        [Fact]
        public void StapelNochmalsAbholen_OhneNummer_LaesstDieNaechsteProbeBeimMonat()
        {
            Umgebung.Daten(LaufendeDatenTests.LaufenderMonat);
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen());
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                // With no batch number chosen, the click throws FormatException, and the test goes
                // on with the same window.
                Assert.Throws<System.FormatException>(() => Umgebung.Klicken(fenster, "btnGetSelect3edStapelNumber_Click"));
                DiesenMonatWaehlen(fenster);
                LaufendeDatenTests.Ziel(dialoge);
                Umgebung.Klicken(fenster, "btnBuchungsstapelProbe_Click");
                // Field 10 is the invoice number with its quotes trimmed. The entry of last month,
                // RE2003, is missing, and the three entries of this month are all still unstamped.
                Assert.Equal(new[] { "RE2001", "RE2002", "RE2004" }, LaufendeDatenTests.Zeilen(fenster.buchungsstapel).Skip(2).Select(z => z.Split(';')[10].Trim('"')));
            }
        }

        [Fact]
        public void Mandantenauswahl_WechseltZuDenEinstellungenDesVeranstalters()
        {
            Umgebung.Daten(LaufendeDatenTests.LaufenderMonat);
            K3Daten.Data.centralTempDataStore.Instance().VeranstalterAuswahlFuerNachfolgeFenster = new XPQuery<tblTeilnehmer>(XpoDefault.Session).First(x => x.TNID == 1);
            // No SmartConfig settings are passed for the first organiser.
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen(), null, "Akademie Nord");
            PropertiesForDatev sued = Umgebung.Datev();
            // A different BeraterNummer, 2002, shows in the header which organiser's file was
            // read.
            sued.BeraterNummer = "2002";
            Umgebung.Speichern(sued, "datevAkademie Sued.pop");
            Umgebung.Speichern(Umgebung.Kontenrahmen(), "KontenrahmenDatevAkademie Sued.Standard");
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                var auswahl = (ComboBox)Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cbMandantenAuswahl");
                // Both organisers are offered, and the one from the static choice is preselected.
                Assert.Equal(new[] { "Akademie Nord", "Akademie Sued" }, auswahl.Items.Cast<string>());
                Assert.Equal("Akademie Nord", auswahl.Text);
                LaufendeDatenTests.Ziel(dialoge);
                Umgebung.Klicken(fenster, "btnLaufendeDatenProbe_Click");
                string[] nord = LaufendeDatenTests.Zeilen(fenster.buchungsstapel);
                // Header field 10 carries the BeraterNummer from the first organiser's file.
                Assert.Equal("1001", nord[0].Split(';')[10]);
                // Only this month's invoices of organiser 1 are listed.
                Assert.Equal(new[] { "\"RE2001\"", "\"RE2002\"" }, nord.Skip(2).Select(x => x.Split(';')[10]));

                auswahl.SelectedItem = "Akademie Sued";
                LaufendeDatenTests.Ziel(dialoge);
                Umgebung.Klicken(fenster, "btnLaufendeDatenProbe_Click");
                string[] sueden = LaufendeDatenTests.Zeilen(fenster.buchungsstapel);
                Assert.Equal("2002", sueden[0].Split(';')[10]);
                // After the switch, only invoice 4, made for organiser 2, is listed.
                Assert.Equal(new[] { "\"RE2004\"" }, sueden.Skip(2).Select(x => x.Split(';')[10]));
                // Each Probe gives one message, and switching the organiser adds none.
                Assert.Equal(new[] { "Verarbeitung beendet", "Verarbeitung beendet" }, dialoge.Meldungen);
            }
        }

        /// <summary>The one organiser of the data, handed on to the window: its settings files are read, no choice is offered.</summary>
        [Fact]
        public void EinVeranstalterUebergeben_LaedtSeineEinstellungen()
        {
            // The second organisation is marked as no organiser, so the data holds only one.
            Umgebung.Daten(Testdaten.ZweiVeranstalter.Replace("Akademie Sued e.V.</OrganisationName><isVeranstalter>true", "Akademie Sued e.V.</OrganisationName><isVeranstalter>false"));
            K3Daten.Data.centralTempDataStore.Instance().VeranstalterAuswahlFuerNachfolgeFenster = new XPQuery<tblTeilnehmer>(XpoDefault.Session).First(x => x.TNID == 1);
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen(), null, "Akademie Nord");
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                Assert.Empty(dialoge.Meldungen);
                Assert.Equal("1001", Umgebung.Feld<PropertiesForDatev>(fenster, "PropertiesClass").BeraterNummer);
                // With a single organiser the choice is disabled.
                Assert.False(Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cbMandantenAuswahl").Enabled);
            }
        }
    }
}
