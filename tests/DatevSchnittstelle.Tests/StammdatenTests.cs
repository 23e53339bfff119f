/*
 * Builds master data for each debtor and checks the written file. The test switches the
 * process-wide current directory to a new empty temp folder, because the export file is then found
 * there as the only file. It expects two header rows and then one row per debtor, carrying the
 * street and the IBAN. The second debtor's bank entry, which has no bank name, must still appear.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DatevSchnittstelle.Tests
{
    public class StammdatenTests
    {
        [Fact]
        public void StammdatenErzeugen_SchreibtJedenDebitorMitAdresseUndBank()
        {
            // Zander's bank entry has no bank name
            Umgebung.Daten(Testdaten.ZweiVeranstalter + "<tblTeilnehmerBank><AutoID>2</AutoID><Teilnehmer>5</Teilnehmer><IBANCode>DE89370400440532013000</IBANCode></tblTeilnehmerBank>");
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen());
            string ziel = Path.Combine(Path.GetTempPath(), "datev-ziel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ziel);
            // The current directory is process-wide, so it stays changed for tests that run later.
            Environment.CurrentDirectory = ziel;
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                Umgebung.Klicken(fenster, "btnGenerateStammdaten_Click");
                Assert.Equal(new[] { "Verarbeitung beendet" }, dialoge.Meldungen);
            }
            // Single requires the export to have written exactly one file into the folder.
            string[] zeilen = File.ReadAllLines(Directory.GetFiles(ziel).Single(), System.Text.Encoding.Default);
            Assert.StartsWith("\"EXTF\";", zeilen[0]);
            Assert.StartsWith("\"Konto\";", zeilen[1]);
            Assert.StartsWith("10001;", zeilen[2]);
            // Assert.True takes the row as its message, so a failure prints the row.
            Assert.True(zeilen[2].Contains("\"Hafenstraße 5\""), zeilen[2]);
            Assert.Contains("DE02200505501015871393", zeilen[2]);
            Assert.StartsWith("10002;\"Zander GmbH", zeilen[3]);
            Assert.Contains("DE89370400440532013000", zeilen[3]);
        }
    }
}
