/*
 * Tests the monthly DATEV booking batch built from the tblCashTermine entries of January 2024:
 * trial and stamped export, the customer-rule version, one line per VAT rate with rounding
 * correction, Belegfeld 2 modes, product sales, zero-euro invoices, credit notes, cancellations
 * and the messages for missing choices. Each test seeds XML made by Termin (or the Monat set),
 * opens the window through Fenster and either clicks a handler, which saves through the Dialoge
 * stub, or invokes createBuchungsstapel and reads fenster.buchungsstapel. Zeilen splits the CSV
 * into fields with Helpers.convertToList and keeps only chosen columns, so the expectations are
 * written as pipe-joined column lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Xpo;
using K3Daten;
using Xunit;

namespace DatevSchnittstelle.Tests
{
    public class BuchungsstapelTests
    {
        /// <summary>An entry of January 2024, document date the (id+4)th, Besteller 3 (debtor 10001) or 5 (10002).</summary>
        static string Termin(int id, int tarif, int besteller, int gruppe, decimal brutto, string ust, string total, string extra = "")
        {
            // The day is id + 4: id 1 gives 2024-01-05, which appears as Belegdatum 0501, and id 7
            // gives 2024-01-11, shown as 1101.
            string tag = "2024-01-" + (id + 4).ToString("00");
            // brutto is written in invariant culture so 53.5 stays 53.5 on any machine; ust lists
            // rate:net pairs separated by ';' (19:100.00 for a gross of 119); a null total leaves
            // out InvoiceTotalValues, as the credit notes do.
            return "<tblCashTermine><AutoIDCashTermin>" + id + "</AutoIDCashTermin><ReferenzTeilnehmerTarif>" + tarif + "</ReferenzTeilnehmerTarif><Besteller>" + besteller +
                "</Besteller><VeranstalterAdresse>1</VeranstalterAdresse><Kursnummer>YO-24</Kursnummer><CashBetrag>" + brutto.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                "</CashBetrag><dokErstelltAm>" + tag + "</dokErstelltAm><dateCreateCashTermine>" + tag + "</dateCreateCashTermine><docID>5</docID><processedSpecialESR>true</processedSpecialESR><GroupForSummaryInt>" + gruppe +
                "</GroupForSummaryInt><ProcessIDCashTermine>RE</ProcessIDCashTermine><UmsatzsteuerDetailBetraege>" + ust + "</UmsatzsteuerDetailBetraege>" +
                (total == null ? "" : "<InvoiceTotalValues>Total:" + total + "</InvoiceTotalValues>") + extra + "</tblCashTermine>";
        }

        /// <summary>January 2024: single invoice, collective invoice (19 % and 7 %), product sale, credit note on RE1001, cancelled invoice, invoice with a rounding difference.</summary>
        static readonly string Monat = Testdaten.Stamm +
            "<tblTarifeTeilnehmer><AutoIDNMTeilnehmerTarife>3</AutoIDNMTeilnehmerTarife><RefToTeilnehmer>3</RefToTeilnehmer><RefIDToTarif>1</RefIDToTarif><tarifKind>Produktverkauf</tarifKind></tblTarifeTeilnehmer>" +
            "<ProductInfo><AutoID>1</AutoID><ErloesKonto>8300</ErloesKonto><CostCentre>200</CostCentre></ProductInfo>" +
            "<tblOrders><AutoID>1</AutoID><RefToTarif>3</RefToTarif><ProductInfos>1</ProductInfos><TotalPriceBrutto>21.40</TotalPriceBrutto><VAT>0.07</VAT></tblOrders>" +
            Termin(1, 1, 3, 1001, 119m, "19:100.00", "119.00") +
            Termin(2, 2, 5, 1002, 119m, "19:100.00", "172.50") + Termin(3, 2, 5, 1002, 53.5m, "7:50.00", "172.50") +
            Termin(4, 3, 3, 1003, 21.4m, "7:20.00", "21.40") +
            Termin(5, 1, 3, 0, 59.5m, "19:50.00", null, "<GroupForGutschrift>2001</GroupForGutschrift><UrsprungsrechungsID>1</UrsprungsrechungsID><IsGutschrift>true</IsGutschrift>") +
            Termin(6, 2, 5, 1004, 11.99m, "19:10.08", "11.99", "<entwertet>true</entwertet>") +
            Termin(7, 2, 5, 1005, 11.99m, "19:10.08", "11.99");

        /// <summary>Amount, S/H, account, contra account, document date, Belegfeld1, Belegfeld2, KOST1, extra info.</summary>
        static readonly string[] MonatZeilen =
        {
            "119,00|S|10001|8400|0501|RE1001|310324|100|",
            "119,00|S|10002|8400|0601|RE1002|310324|100|",
            "53,50|S|10002|8300|0601|RE1002|310324|100|",
            "21,40|S|10001|8300|0801|RE1003||200|",
            "59,50|H|10001|8400|0901|GU2001|310324|100|",
            "11,99|S|10002|8400|1101|RE1005|310324|100|",
            "11,99|H|10002|8400|1001|RE1004|310324|100|Storno",
        };

        /// <summary>
        /// With revenue accounts taken from the configuration, the expected lines book 19 % on 8400
        /// and 7 % on 8300.
        /// </summary>
        static CKontenRahmen KontenNachSteuersatz()
        {
            CKontenRahmen konten = Umgebung.Kontenrahmen();
            konten.ErlöskontenQuelle = CKontenRahmen.erloeskontenSource.FromConfig;
            return konten;
        }

        /// <summary>The window on the data, with 2024 and the month chosen as the user does (null: not chosen; datev null: no settings made).</summary>
        static frmDatevSchnittstelle Fenster(string daten, PropertiesForDatev datev, string jahr = "2024", string monat = "Januar")
        {
            Umgebung.Daten(daten);
            // Without DATEV settings no chart of accounts is stored either, which is what the
            // "Grundlagendaten" error case needs.
            Umgebung.Einstellungen(datev, datev == null ? null : KontenNachSteuersatz());
            frmDatevSchnittstelle fenster = Umgebung.Fenster();
            var jahre = (ComboBox)Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cboBuchungsJahre");
            var monate = (ComboBox)Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cboBuchungsMonat");
            if (jahr != null) jahre.SelectedItem = jahr;
            // The month is matched by its text, since the items are compared through ToString.
            if (monat != null) monate.SelectedItem = monate.Items.Cast<object>().First(x => x.ToString() == monat);
            return fenster;
        }

        /// <summary>The booking lines (after header and titles), in the columns of MonatZeilen.</summary>
        static string[] Zeilen(string stapel, params int[] spalten)
        {
            // The default columns are, in order, amount, S/H, account, contra account, document
            // date, Belegfeld 1, Belegfeld 2, KOST1 and extra info; a column past the end of a
            // short line gives an empty string rather than throwing.
            if (spalten.Length == 0) spalten = new[] { 0, 1, 6, 7, 9, 10, 11, 36, 47 };
            // Splits on CRLF and skips the header and column titles.
            return stapel.Split(new[] { "\r\n" }, StringSplitOptions.None).Skip(2).Select(z => Helpers.convertToList(z).ToList())
                .Select(f => string.Join("|", spalten.Select(i => i < f.Count ? f[i].Trim('"') : ""))).ToArray();
        }

        /// <summary>The file the save dialog offered (its name ends in endung), as saved under the name the test gave it.</summary>
        static string Datei(Dialoge dialoge, string endung)
        {
            // Exactly one CSV must be in the datev folder under the assembly directory, or Single
            // throws; its name shows which export ran, either the day as ddMMyyyy or Probe. The
            // trailing line break is trimmed so splitting yields no empty last line.
            Assert.EndsWith(endung, Directory.GetFiles(Path.Combine(K3Daten.streamHelper.AssemblyDirectory, "datev")).Single(x => x.EndsWith(".csv")));
            return File.ReadAllText(dialoge.Datei, System.Text.Encoding.Default).TrimEnd();
        }

        static List<tblCashTermine> Eintraege()
        {
            // Reads through a new unit of work, not the default session, so the rows are loaded
            // again after the form's changes.
            return new XPCollection<tblCashTermine>(globaleWerte.Instance().dbConnect.GetNewUnitOfWork()).OrderBy(x => x.AutoIDCashTermin).ToList();
        }

        [Fact]
        public void BuchungsstapelErzeugen_SchreibtMonatStempeltUndLaesstIhnImNaechstenLaufAus()
        {
            using (var dialoge = new Dialoge { Datei = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv") })
            using (var fenster = Fenster(Monat, Umgebung.Datev()))
            {
                Umgebung.Klicken(fenster, "Create_Buchungsstapel");
                Assert.Equal(new[] { "Verarbeitung beendet" }, dialoge.Meldungen);
                // The stamped export names its file after today's date.
                string stapel = Datei(dialoge, DateTime.Today.ToString("ddMMyyyy") + ".csv");
                Assert.StartsWith("\"EXTF\";", stapel);
                // The header covers 1 to 31 January 2024 and is labelled RE Januar 2024.
                Assert.Contains(";20240101;20240131;\"RE Januar 2024\";", stapel);
                // The product sale has no Belegfeld 2, the credit note is booked on H as GU2001,
                // and the cancelled RE1004 comes last on H with Storno as extra info.
                Assert.Equal(MonatZeilen, Zeilen(stapel));

                // Every entry, the cancelled one and the credit note included, is stamped with
                // batch number 1 and today's date.
                Assert.All(Eintraege(), x => Assert.True(x.inBuchhaltungUebertragen && x.BuchhaltungsstapelNummer == 1 && x.BuchhaltungsstapelDatum.Date == DateTime.Today, "Eintrag " + x.AutoIDCashTermin));
                Umgebung.Aufrufen(fenster, "createBuchungsstapel", false);
                // A second run over the same month finds every entry stamped and produces no
                // booking lines.
                Assert.Empty(Zeilen(fenster.buchungsstapel));
            }
        }

        [Fact]
        public void BuchungsstapelProbe_GibtDieselbenZeilenUndStempeltNichts()
        {
            using (var dialoge = new Dialoge { Datei = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv") })
            using (var fenster = Fenster(Monat, Umgebung.Datev()))
            {
                Umgebung.Klicken(fenster, "btnBuchungsstapelProbe_Click");
                Assert.Equal(new[] { "Verarbeitung beendet" }, dialoge.Meldungen);
                Assert.Equal(MonatZeilen, Zeilen(Datei(dialoge, "Probe.csv")));
                // The trial run leaves every entry unstamped, with batch number 0.
                Assert.All(Eintraege(), x => Assert.False(x.inBuchhaltungUebertragen || x.BuchhaltungsstapelNummer != 0, "Eintrag " + x.AutoIDCashTermin));
            }
        }

        [Fact]
        public void KundenregelVersion_NimmtErloeskontoUndKostenstelleDesTarifs()
        {
            PropertiesForDatev datev = Umgebung.Datev();
            // With customer rules every line books 8400 and cost centre 100 except the product
            // sale (8300, 200); the 7 % part of RE1002 moves from 8300 to 8400.
            datev.VersionOfk3ExportOptions = PropertiesForDatev.k3ToDatevVersion.specificSetupWithCustomerOverriteRules;
            using (var dialoge = new Dialoge())
            using (var fenster = Fenster(Monat, datev))
            {
                Umgebung.Aufrufen(fenster, "createBuchungsstapel", false);
                Assert.Equal(new[] { "119,00|8400|100", "119,00|8400|100", "53,50|8400|100", "21,40|8300|200", "59,50|8400|100", "11,99|8400|100", "11,99|8400|100" },
                    Zeilen(fenster.buchungsstapel, 0, 7, 36));
            }
        }

        [Theory]
        [InlineData("19:10.08", null, "11.99", "11,99|8400")]                          // printed total 1 cent lower: taken off
        [InlineData("19:10.08", null, "0", "12,00|8400")]                              // printed total 0 is no rounding difference
        [InlineData("19:10.08;7:10.00", null, "22.69", "11,99|8400 10,70|8300")]       // only the first line is corrected
        [InlineData("19:100.00", "19:50.00;7:50.00", "232.00", "178,50|8400 53,50|8300")] // one line per VAT rate of the group
        public void Umsatzsteuer_JeSatzEineZeileUndRundungsdifferenzAufDerErsten(string ust1, string ust2, string total, string erwartet)
        {
            // CashBetrag is 1 in every entry, so the booked amounts come only from the VAT
            // details. Example: 10.08 net at 19 % is 11.9952, rounded to 12.00; the printed 11.99
            // takes off the cent. In the two-rate case 12.00 + 10.70 = 22.70 against 22.69, so
            // only the 19 % line drops to 11,99. In the group case 19 % of 150 net gives 178,50
            // and 7 % of 50 gives 53,50, together 232,00, so nothing is corrected.
            string daten = Testdaten.Stamm + Termin(1, 1, 3, 1001, 1m, ust1, total) + (ust2 == null ? "" : Termin(2, 1, 3, 1001, 1m, ust2, total));
            using (var dialoge = new Dialoge())
            using (var fenster = Fenster(daten, Umgebung.Datev()))
            {
                Umgebung.Aufrufen(fenster, "createBuchungsstapel", false);
                Assert.Equal(erwartet, string.Join(" ", Zeilen(fenster.buchungsstapel, 0, 7)));
            }
        }

        [Theory]
        [InlineData(PropertiesForDatev.belgfeld2Belegung.EnddatumDerLeistungsperiodeMonat, "310324")]
        [InlineData(PropertiesForDatev.belgfeld2Belegung.KursdatumAnfang, "050224")]
        [InlineData(PropertiesForDatev.belgfeld2Belegung.KursdatumEnde, "140324")]
        [InlineData(PropertiesForDatev.belgfeld2Belegung.Belegdatum, "100124")]
        [InlineData(PropertiesForDatev.belgfeld2Belegung.BelegdatumNachKursbeginnDatumDesKursesVorKursbeginn, "050224")]
        [InlineData(PropertiesForDatev.belgfeld2Belegung.Faelligkeitstermin, "220124")]        // due 14 days before the start
        [InlineData(PropertiesForDatev.belgfeld2Belegung.Faelligkeitstermin, "110124", 30)]    // that day before the invoice: invoice day + 1
        [InlineData(PropertiesForDatev.belgfeld2Belegung.Kundennummer, "K3")]
        [InlineData(PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2, "")]
        public void Belegfeld2_NachEinstellung(PropertiesForDatev.belgfeld2Belegung modus, string erwartet, int tage = 14)
        {
            // The course and the participant's tariff share one GUID; the course runs from 5
            // February to 14 March 2024 and the invoice is dated 10 January.
            string daten = Testdaten.Stamm +
                "<tblKursTimelineMainEntry><GuidID>3f2504e0-4f89-11d3-9a0c-0305e82c3301</GuidID><Kursnummer>YO-24</Kursnummer><revenueAccount>8500</revenueAccount><CostCentre>300</CostCentre></tblKursTimelineMainEntry>" +
                "<tblKursTimeline><AutoID>1</AutoID><GuidKursID>3f2504e0-4f89-11d3-9a0c-0305e82c3301</GuidKursID><StartTime>2024-02-05T18:00:00</StartTime><EndTime>2024-03-14T19:30:00</EndTime></tblKursTimeline>" +
                "<tblTarifeTeilnehmer><AutoIDNMTeilnehmerTarife>3</AutoIDNMTeilnehmerTarife><RefToTeilnehmer>3</RefToTeilnehmer><RefIDToTarif>1</RefIDToTarif><GuidIDFromCourse>3f2504e0-4f89-11d3-9a0c-0305e82c3301</GuidIDFromCourse><ToDate>2024-04-30</ToDate></tblTarifeTeilnehmer>" +
                Termin(6, 3, 3, 1001, 119m, "19:100.00", "119.00");
            PropertiesForDatev datev = Umgebung.Datev();
            datev.Belegfeld2 = modus;
            // The cases follow from these dates: 310324 is the month end of the course end, 5
            // February minus 14 days is 22 January, and minus 30 days would be 6 January, before
            // the invoice, so the invoice day plus one (11 January) is used.
            datev.AllgemeineFaelligkeitInTagen = tage;
            using (var dialoge = new Dialoge())
            using (var fenster = Fenster(daten, datev))
            {
                Umgebung.Aufrufen(fenster, "createBuchungsstapel", false);
                Assert.Equal(new[] { "RE1001|" + erwartet }, Zeilen(fenster.buchungsstapel, 10, 11));
            }
        }

        [Fact]
        public void Produktverkauf_KontoNachSteuersatz_BuchtDenBetragAufDiesesKonto()
        {
            // The product names 8500, yet the expected line books 8300, the 7 % account of the
            // tax-rate configuration.
            string daten = Testdaten.Stamm +
                "<tblTarifeTeilnehmer><AutoIDNMTeilnehmerTarife>3</AutoIDNMTeilnehmerTarife><RefToTeilnehmer>3</RefToTeilnehmer><RefIDToTarif>1</RefIDToTarif><tarifKind>Produktverkauf</tarifKind></tblTarifeTeilnehmer>" +
                "<ProductInfo><AutoID>1</AutoID><ErloesKonto>8500</ErloesKonto><CostCentre>200</CostCentre></ProductInfo>" +
                "<tblOrders><AutoID>1</AutoID><RefToTarif>3</RefToTarif><ProductInfos>1</ProductInfos><TotalPriceBrutto>21.40</TotalPriceBrutto><VAT>0.07</VAT></tblOrders>" +
                Termin(4, 3, 3, 1003, 21.4m, "7:20.00", "21.40");
            using (var dialoge = new Dialoge())
            using (var fenster = Fenster(daten, Umgebung.Datev()))
            {
                Umgebung.Aufrufen(fenster, "createBuchungsstapel", false);
                Assert.Equal(new[] { "21,40|8300" }, Zeilen(fenster.buchungsstapel, 0, 7));
            }
        }

        [Theory]
        [InlineData(false, new string[0])]
        [InlineData(true, new[] { "0,00|S|RE1001" })]
        public void NullEuroRechnung_NurMitKonvertierungEineZeile(bool konvertieren, string[] erwartet)
        {
            PropertiesForDatev datev = Umgebung.Datev();
            // With conversion off the zero invoice gives no line; with it on, one line of 0,00 on
            // S.
            datev.KonvertiereNullEuroRechungenZuCentRechnungen = konvertieren;
            using (var dialoge = new Dialoge())
            using (var fenster = Fenster(Testdaten.Stamm + Termin(1, 1, 3, 1001, 0m, "19:0.00", "0.00"), datev))
            {
                Umgebung.Aufrufen(fenster, "createBuchungsstapel", false);
                Assert.Equal(erwartet, Zeilen(fenster.buchungsstapel, 0, 1, 10));
            }
        }

        [Fact]
        public void Gutschrift_MitBeleginfoArt_TraegtUrsprungsrechnungUndGeneralumkehr()
        {
            PropertiesForDatev datev = Umgebung.Datev();
            datev.NutzeBeleginfoArtFuerGutschriftsnummer = true;
            using (var dialoge = new Dialoge())
            using (var fenster = Fenster(Monat, datev))
            {
                Umgebung.Aufrufen(fenster, "createBuchungsstapel", false);
                // The credit note carries its original invoice's group 1001 in column 20,
                // O-Rechnungsummer in column 21 and 1 in column 117.
                Assert.Contains("59,50|H|1001|O-Rechnungsummer|GU2001|1", Zeilen(fenster.buchungsstapel, 0, 1, 10, 20, 21, 117));
            }
        }

        /// <summary>A credit note whose group also holds an entry of an invoice group booked before it, and a cancelled invoice: in both versions of the batch.</summary>
        [Theory]
        [InlineData("createBuchungsstapel")]
        [InlineData("createBuchungsstapelWithCustomerOverwriteRules")]
        public void GutschriftMitGliedEinerRechnung_BuchtJedesGliedEinmal_StornoImHaben(string version)
        {
            // Entry 1 is both an invoice of group 1001 and a member of credit group 2001; entry 2
            // is the credit note; entry 3 is cancelled. Each must be booked once, and the
            // cancellation on H.
            string daten = Testdaten.Stamm + Termin(1, 1, 3, 1001, 119m, "19:100.00", "119.00", "<GroupForGutschrift>2001</GroupForGutschrift>") +
                Termin(2, 1, 3, 0, 59.5m, "19:50.00", null, "<GroupForGutschrift>2001</GroupForGutschrift><UrsprungsrechungsID>1</UrsprungsrechungsID><IsGutschrift>true</IsGutschrift>") +
                Termin(3, 2, 5, 1004, 119m, "19:100.00", "119.00", "<entwertet>true</entwertet>");
            using (var dialoge = new Dialoge())
            using (var fenster = Fenster(daten, Umgebung.Datev()))
            {
                Umgebung.Aufrufen(fenster, version, false);
                Assert.Equal(new[] { "119,00|S|RE1001", "59,50|H|GU2001", "119,00|H|RE1004" }, Zeilen(fenster.buchungsstapel, 0, 1, 10));
            }
        }

        [Theory]
        [InlineData(null, null, true, "Sie müssen erst das Buchungsjahr und den Monat auswählen")]
        [InlineData("2024", null, true, "Sie müssen erst einen Buchungsmonat auswählen")]
        [InlineData("2024", "Januar", false, "Sie müssen erst die Grundlagendaten erstellen")]
        public void BuchungsstapelErzeugen_Fehler_MeldetUndStempeltNichts(string jahr, string monat, bool einstellungen, string meldung)
        {
            using (var dialoge = new Dialoge { Datei = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv") })
            using (var fenster = Fenster(Monat, einstellungen ? Umgebung.Datev() : null, jahr, monat))
            {
                // Clears whatever setup showed, so First is the handler's message.
                dialoge.Meldungen.Clear();
                Umgebung.Klicken(fenster, "Create_Buchungsstapel");
                Assert.Equal(meldung, dialoge.Meldungen.First());
                // A failed run stamps no entry.
                Assert.All(Eintraege(), x => Assert.False(x.inBuchhaltungUebertragen));
            }
        }
    }
}
