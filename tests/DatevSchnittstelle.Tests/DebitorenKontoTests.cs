/*
 * Tests how debtor numbers reach the master data export and the booking export, with invoices for
 * Muster (own number 10001) and Öztürk (no number) built by LaufendeDatenTests.Rechnung. Each test
 * seeds Daten, adjusts DATEV and chart settings, opens the window and reads the file
 * LaufendeDatenTests.Ziel routes the save dialog to.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DatevSchnittstelle.Tests
{
    /// <summary>Debtor numbers made on demand, and the debtor account of a booking (getDebitorenKonto).</summary>
    public class DebitorenKontoTests
    {
        private const string OezturkTarif = "<tblTarifeTeilnehmer><AutoIDNMTeilnehmerTarife>3</AutoIDNMTeilnehmerTarife><RefToTeilnehmer>4</RefToTeilnehmer><RefIDToTarif>1</RefIDToTarif><VerrechnungsID>3</VerrechnungsID></tblTarifeTeilnehmer>";

        /// <summary>Muster (own number 10001) and Öztürk (none) this month.</summary>
        private static readonly string Daten = Testdaten.Stamm + OezturkTarif +
            LaufendeDatenTests.Rechnung(1, 3, 1, 2001, LaufendeDatenTests.Erster) + LaufendeDatenTests.Rechnung(2, 4, 3, 2002, LaufendeDatenTests.Heute, 59.5m) +
            LaufendeDatenTests.Rechnung(3, 3, 1, 2003, LaufendeDatenTests.Heute);

        [Fact]
        public void StammdatenErzeugen_MitErzeugungOnDemand_GibtOezturkDieNaechsteDebitorennummer()
        {
            Umgebung.Daten(Daten);
            PropertiesForDatev datev = Umgebung.Datev();
            datev.NutzeDebitorenErzeugungOnDemand = true;
            Umgebung.Einstellungen(datev, Umgebung.Kontenrahmen());
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                string datei = LaufendeDatenTests.Ziel(dialoge);
                Umgebung.Klicken(fenster, "btnGenerateStammdaten_Click");
                string[] zeilen = File.ReadAllLines(datei, System.Text.Encoding.Default);
                // With numbers made on demand Öztürk gets 10003, after the existing 10001 and
                // 10002, and is listed second.
                Assert.Equal(new[] { "10001", "10003", "10002" }, zeilen.Skip(2).Select(x => x.Split(';')[0]));
                Assert.StartsWith("10003;;;\"Öztürk\";\"Bernd\";;\"1\";", zeilen[3]);
            }
        }

        [Theory]
        [InlineData(false, false, 0, "19999", "10001")]
        [InlineData(false, false, 0, null, null)]
        [InlineData(true, true, 10500, "10500", "10001")]
        [InlineData(true, false, 10500, "10500", "10400")]
        [InlineData(true, true, 0, "19999", "10001")]
        public void DebitorenKonto_NachRegel(bool sammelkonten, bool individuell, int sammelkontoO, string kontoOezturk, string kontoMuster)
        {
            Umgebung.Daten(Daten);
            PropertiesForDatev datev = Umgebung.Datev();
            datev.NutzeIndividualDebitorenKontoFallsVorhanden = individuell;
            datev.StandardDebitorenKonto = "19999";
            // A null expected account selects the abort rule; any other selects the standard
            // number 19999.
            datev.RegelFuerFehlendeDebitorenNummer = kontoOezturk == null ? PropertiesForDatev.fehlendeDebitorenNummer.AbbruchExport : PropertiesForDatev.fehlendeDebitorenNummer.StandardNummerVerwenden;
            CKontenRahmen kontenrahmen = Umgebung.Kontenrahmen();
            kontenrahmen.nutzeDebitorenSammelkonten = sammelkonten;
            kontenrahmen.O_Debitoren = sammelkontoO;
            kontenrahmen.M_Debitoren = 10400;
            Umgebung.Einstellungen(datev, kontenrahmen);
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                string datei = LaufendeDatenTests.Ziel(dialoge);
                // In the abort case the export throws with the person's name, writes no file and
                // stamps no entry.
                if (kontoOezturk == null)
                {
                    var fehler = Assert.Throws<InvalidOperationException>(() => Umgebung.Klicken(fenster, "BtnLaufendeDaten_Click"));
                    Assert.Equal("Bei der Buchung für: Öztürk, Bernd liegt keine Debitorennummer vor. Der Export wird abgebrochen", fehler.Message);
                    Assert.False(File.Exists(datei));
                    Assert.DoesNotContain(new DevExpress.Xpo.XPQuery<K3Daten.tblCashTermine>(DevExpress.Xpo.XpoDefault.Session), x => x.inBuchhaltungUebertragen);
                    return;
                }
                Umgebung.Klicken(fenster, "btnLaufendeDatenProbe_Click");
                string[] zeilen = File.ReadAllLines(datei, System.Text.Encoding.Default);
                // Column 6 is the debtor account. Without collective accounts Öztürk takes 19999;
                // with them and O_Debitoren 10500 he takes 10500, or 19999 when it is 0. Muster
                // keeps 10001 unless individual accounts are off, then takes M_Debitoren 10400.
                Assert.Equal(new[] { kontoMuster, kontoOezturk, kontoMuster }, zeilen.Skip(2).Select(x => x.Split(';')[6]));
            }
        }
    }
}
