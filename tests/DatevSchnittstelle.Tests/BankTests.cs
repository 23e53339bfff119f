/*
 * Tests the form's bank and cash reconciliation export and its bank batch import, against XPO data
 * seeded through Umgebung.Daten. Each test builds invoice entries with Eintrag, sets DATEV and
 * chart-of-accounts settings, opens the window and clicks a handler by name. It then reads either
 * the exported booking lines (Zeilen) or the tblCashTermine rows again (Termin). The
 * reconciliation test runs the trial export first and the stamping export twice, so the order of
 * those clicks carries the test. The import tests write a batch file with Bankstapel, run it
 * through Einlesen and check paid flags, payment dates, bank accounts and partial-payment records.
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
    /// <summary>Bank und Kassenabgleich (with its Probe) and Bankstapel einlesen.</summary>
    public class BankTests
    {
        /// <summary>An invoice entry of 10.01.2024 with extra properties.</summary>
        static string Eintrag(int id, int besteller, int tarif, int gruppe, string extra = "", decimal brutto = 119m)
        {
            // Every entry is dated 10 January 2024; callers pass extra as XML elements that go
            // inside the entry, such as payment dates, flags or partial payments.
            return Testdaten.Rechnung(id, besteller, tarif, gruppe, "2024-01-10", brutto, 1, extra);
        }

        static tblCashTermine Termin(int id)
        {
            // Reads the row again from the default session by its id; Single throws if no row or
            // more than one row has that id.
            return new XPQuery<tblCashTermine>(XpoDefault.Session).Single(x => x.AutoIDCashTermin == id);
        }

        /// <summary>Runs a button whose save dialog is answered with a new file in ziel; gives that file's booking lines.</summary>
        static string[] Zeilen(frmDatevSchnittstelle fenster, Dialoge dialoge, string handler, string ziel)
        {
            // A new file name for each run, so the probe and the two stamped runs in one test
            // never read each other's output.
            dialoge.Datei = Path.Combine(ziel, Guid.NewGuid().ToString("N") + ".csv");
            Umgebung.Klicken(fenster, handler);
            // Skips the two header lines and any blank line, leaving only booking lines.
            return File.ReadAllLines(dialoge.Datei, System.Text.Encoding.Default).Skip(2).Where(x => x.Length > 0).ToArray();
        }

        [Fact]
        public void BankUndKassenabgleich_BuchtBankKasseUndTeilzahlungenEinmal_ProbeStempeltNicht()
        {
            // Entries 1 to 3 count as already exported; entry 4 below gets only the processed
            // flag, which is why the stamped run leaves it out.
            const string exportiert = "<inBuchhaltungUebertragen>true</inBuchhaltungUebertragen><isProcessedCashTermine>true</isProcessedCashTermine>";
            // Entry 1 is paid on 5 February to DE111, entry 2 on 12 February with no bank account,
            // entry 3 has partial payments of 50.00 on 20 February and 69.00 on 20 January, and
            // entry 4 is paid on 14 February to DE999.
            Umgebung.Daten(Testdaten.Stamm
                + Eintrag(1, 3, 1, 1001, exportiert + "<bezahltAm>2024-02-05</bezahltAm><KontonummerBankabgleich>DE111</KontonummerBankabgleich>")
                + Eintrag(2, 5, 2, 1002, exportiert + "<bezahltAm>2024-02-12</bezahltAm>")
                + Eintrag(3, 3, 1, 1003, exportiert + "<paymentAmountStatus>2024-02-20|50.00|DE111|false|anna|;2024-01-20|69.00|DE111|false|anna|</paymentAmountStatus>")
                + Eintrag(4, 5, 2, 1004, "<isProcessedCashTermine>true</isProcessedCashTermine><bezahltAm>2024-02-14</bezahltAm><KontonummerBankabgleich>DE999</KontonummerBankabgleich>"));
            var datev = Umgebung.Datev();
            // Under SKR03 the test expects cash on 1000 and an unmapped bank payment on 1200.
            datev.BWLDefinitionKontenrahmen = PropertiesForDatev.KontenRahmenDeutschland.SKR03;
            var kontenrahmen = Umgebung.Kontenrahmen();
            // Maps bank account DE111 to ledger 1210, so entries 1 and 3 book on 1210, while DE999
            // has no mapping and entry 4 falls back to 1200.
            kontenrahmen.KontonummernOpos.Add(new CKontonummernOposListe { KontonummerBank = "DE111", KontonummerFiBu = "1210" });
            Umgebung.Einstellungen(datev, kontenrahmen);
            string ziel = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "datev-ziel-" + Guid.NewGuid().ToString("N"))).FullName;
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                ((ComboBox)Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cboBuchungsJahre")).SelectedItem = "2024";
                ((ComboBox)Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cboBuchungsMonat")).SelectedItem = "Februar";

                // Umsatz, S/H, Konto (bank mapped / cash / bank fallback), Gegenkonto = debtor, Belegdatum, Belegfeld 1
                string[] probe = Zeilen(fenster, dialoge, "simpleButtonBankProbe_Click", ziel).Select(x => string.Join(";", x.Split(';').Take(11))).ToArray();
                // Belegdatum is day and month of the payment (2024-02-20 gives 2002), Belegfeld 1
                // is BA plus the group number; of entry 3 only the February partial payment of
                // 50,00 appears, because February is the chosen month.
                Assert.Equal(new[] {
                    "119,00;\"S\";;;;;1210;10001;;0502;\"BA1001\"",
                    "119,00;\"S\";;;;;1000;10002;;1202;\"BA1002\"",
                    "50,00;\"S\";;;;;1210;10001;;2002;\"BA1003\"",
                    "119,00;\"S\";;;;;1200;10002;;1402;\"BA1004\"" }, probe);

                // the stamped run takes only invoices already exported (entry 4 is not)
                string[] echt = Zeilen(fenster, dialoge, "simpleButton4_Click", ziel);
                // The stamped run must give the probe's lines for entries 1 to 3 in the same
                // order.
                Assert.Equal(probe.Take(3), echt.Select(x => string.Join(";", x.Split(';').Take(11))));
                Assert.True(Termin(1).inBuchhaltungUebertragenKasse && Termin(2).inBuchhaltungUebertragenKasse);
                // The February partial payment (first in the list) is stamped as transferred; the
                // January one stays false.
                Assert.Equal(new[] { true, false }, Termin(3).getPaymentAmountStatusList(Termin(3).paymentAmountStatus).Data.Select(x => x.isTransferedToAccounting));

                // A second stamped run finds everything stamped already and writes no booking
                // lines.
                Assert.Empty(Zeilen(fenster, dialoge, "simpleButton4_Click", ziel));
            }
        }

        /// <summary>Writes a bank batch: two lines skipped, then amount;...;account;date (dmm);invoice number.</summary>
        static string Bankstapel(params string[] buchungen)
        {
            string csv = Path.Combine(Path.GetTempPath(), "bankstapel-" + Guid.NewGuid().ToString("N") + ".csv");
            // Each booking "amount|rest" becomes "amount;S;EUR;;;;1210;rest", so every line books
            // on account 1210; for example "119,00|503;RE1001" gives
            // "119,00;S;EUR;;;;1210;503;RE1001", and 503 reads as 5 March.
            File.WriteAllLines(csv, new[] { "\"EXTF\";700;21;\"Buchungsstapel\"", "\"Umsatz\";\"Soll/Haben\"" }.Concat(buchungen.Select(b => b.Replace("|", ";S;EUR;;;;1210;"))));
            return csv;
        }

        /// <summary>The day a booking without year stands for: this year's, or last year's while this year's is still ahead.</summary>
        static DateTime Valuta(int tag, int monat)
        {
            var datum = new DateTime(DateTime.Today.Year, monat, tag);
            // For example, if today is 1 March, 5 March of this year is still ahead, so the
            // booking stands for 5 March of last year.
            return datum > DateTime.Today ? datum.AddYears(-1) : datum;
        }

        /// <summary>
        /// Seeds the data with default settings, answers the open dialog with csv, runs the import,
        /// and fails if the form showed any message.
        /// </summary>
        static void Einlesen(string daten, string csv)
        {
            Umgebung.Daten(Testdaten.Stamm + daten);
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen());
            using (var dialoge = new Dialoge { Datei = csv })
            using (var fenster = Umgebung.Fenster())
            {
                Umgebung.Klicken(fenster, "btnReadBankStapel_Click");
                Assert.Empty(dialoge.Meldungen);
            }
        }

        [Fact]
        public void BankstapelEinlesen_MarktEinzelUndSammelrechnungBezahlt_TeilzahlungWirdErfasst_UnbekannteNummerAendertNichts()
        {
            // Entry 1 is RE1001 at 119; entries 2 and 3 share group 1002 (119 + 59,50 = 178,50);
            // entry 4 (RE1003) gets 50 of its 119; entry 5 is not in the batch; RE9999 matches no
            // entry. RE1001 is quoted in the file to show that quotes around the number are
            // accepted.
            Einlesen(Eintrag(1, 3, 1, 1001) + Eintrag(2, 5, 2, 1002) + Eintrag(3, 5, 2, 1002, "", 59.5m) + Eintrag(4, 3, 1, 1003) + Eintrag(5, 3, 1, 1005),
                Bankstapel("119,00|503;\"RE1001\"", "178,50|1503;RE1002", "50,00|2003;RE1003", "20,00|2203;RE9999"));

            // The single invoice and both parts of the collective invoice are closed in full and
            // take the batch's account 1210.
            foreach (int id in new[] { 1, 2, 3 })
            {
                Assert.True(Termin(id).isProcessedCashTermine && Termin(id).inBuchhaltungUebertragenKasse, "Eintrag " + id);
                Assert.Equal("1210", Termin(id).KontonummerBankabgleich);
            }
            Assert.Equal(Valuta(5, 3), Termin(1).bezahltAm);
            // Entry 3 takes the date 1503 of the collective payment, that is 15 March.
            Assert.Equal(Valuta(15, 3), Termin(3).bezahltAm);

            Assert.False(Termin(4).isProcessedCashTermine);
            // A partial payment is stored as date|amount with a decimal point|account|true|user|,
            // here with the user logged in.
            Assert.Equal(Valuta(20, 3).ToString("yyyy-MM-dd") + "|50.00|1210|true|" + Datenbank.Login.frm_login.Instance().User + "|", Termin(4).paymentAmountStatus);
            // 119 − 50 = 69 remains open.
            Assert.Equal(69m, Termin(4).GetOpenAmountOfSpecificInvoice());

            // Entry 5 and the unknown number RE9999 leave the data unchanged: no payment recorded
            // and the process id still RE.
            Assert.False(Termin(5).isProcessedCashTermine);
            Assert.Null(Termin(5).paymentAmountStatus);
            Assert.Equal("RE", Termin(5).ProcessIDCashTermine);
        }

        /// <summary>
        /// A partial payment of a collective invoice (119 + 59,50) closes the entries it covers in
        /// full and records only the rest on the next one; what is recorded adds up to the payment.
        /// </summary>
        [Theory]
        [InlineData("30,00", false, "30.00", null, 148.5)]
        [InlineData("150,00", true, null, "31.00", 28.5)]
        public void BankstapelEinlesen_TeilzahlungAufSammelrechnung(string betrag, bool ersterBezahlt, string zahlungErster, string zahlungZweiter, double offen)
        {
            // Group 1004 totals 119 + 59,50 = 178,50. For 30,00 the first entry is not covered, so
            // 30.00 is recorded on it and 178,50 − 30 = 148,50 stays open; for 150,00 the first
            // entry's 119 is closed and the rest, 31.00, goes on the second, leaving 28,50.
            Einlesen(Eintrag(1, 5, 2, 1004) + Eintrag(2, 5, 2, 1004, "", 59.5m), Bankstapel(betrag + "|2103;RE1004"));

            Assert.Equal(ersterBezahlt, Termin(1).isProcessedCashTermine);
            Assert.Equal(ersterBezahlt, Termin(1).inBuchhaltungUebertragenKasse);
            Assert.False(Termin(2).isProcessedCashTermine);
            // The second field of paymentAmountStatus is the recorded amount; null means no
            // partial payment was recorded on that entry.
            Assert.Equal(new[] { zahlungErster, zahlungZweiter }, new[] { 1, 2 }.Select(id => Termin(id).paymentAmountStatus?.Split('|')[1]));
            Assert.Equal((decimal)offen, Termin(2).GetOpenAmountOfSpecificInvoice());
        }

        /// <summary>A booking dated after today is from last year (December read in January), also in a partial payment.</summary>
        [Fact]
        public void BankstapelEinlesen_BuchungNachHeute_GehoertInsVorjahr()
        {
            DateTime morgen = DateTime.Today.AddDays(1);
            // Day without padding and two-digit month, as the batch writes it: tomorrow's 7 August
            // would give 708. Tomorrow is always still ahead, so the import must take last year.
            string tagMonat = morgen.Day + morgen.ToString("MM");
            Einlesen(Eintrag(1, 3, 1, 1001) + Eintrag(2, 3, 1, 1002), Bankstapel("119,00|" + tagMonat + ";RE1001", "50,00|" + tagMonat + ";RE1002"));

            Assert.Equal(morgen.AddYears(-1), Termin(1).bezahltAm);
            Assert.StartsWith(morgen.AddYears(-1).ToString("yyyy-MM-dd") + "|50.00|", Termin(2).paymentAmountStatus);
        }

        /// <summary>
        /// With replication on, each partial payment registers its entry once: a first one and a
        /// closing one ("Restbetrag") on single invoices, and one on a collective invoice.
        /// </summary>
        [Fact]
        public void BankstapelEinlesen_TeilzahlungMitReplikation_WirdRepliziert()
        {
            // The replication switch is global; the finally block turns it off again so other
            // tests do not see it.
            globaleWerte.Instance().nutzeReplikation = true;
            try
            {
                // All three bookings are dated 101 (1 January). Entry 1 gets a first partial
                // payment of 50; entry 2 already holds 69.00, so 50 closes it as the remaining
                // amount; 30 on group 1004 records on entry 3 only.
                Einlesen(Eintrag(1, 3, 1, 1001) + Eintrag(2, 3, 1, 1002, "<paymentAmountStatus>2024-02-05|69.00|1210|true|anna|</paymentAmountStatus>")
                    + Eintrag(3, 5, 2, 1004) + Eintrag(4, 5, 2, 1004, "", 59.5m),
                    Bankstapel("50,00|101;RE1001", "50,00|101;RE1002", "30,00|101;RE1004"));
            }
            finally
            {
                globaleWerte.Instance().nutzeReplikation = false;
            }

            var eintraege = new XPQuery<replikationsStatus>(XpoDefault.Session).ToList();
            // Counts the replication entries whose repGuid matches each invoice: exactly one for
            // entries 1 to 3 and none for entry 4, which the 30 did not touch.
            Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { 1, 2, 3, 4 }.Select(id => eintraege.Count(x => x.repGuid == Termin(id).repGuid)));
            // 69 + 50 = 119, so entry 2 is now paid in full.
            Assert.True(Termin(2).isProcessedCashTermine);
        }

        /// <summary>
        /// A collective invoice (119 + 59,50) whose second entry is cancelled: the net amount marks
        /// both entries and the cancellation paid, the gross amount changes none.
        /// </summary>
        [Theory]
        [InlineData("119,00", true)]
        [InlineData("178,50", false)]
        public void BankstapelEinlesen_SammelrechnungMitStorno(string betrag, bool bezahlt)
        {
            // Group 1010 holds 119 and 59,50; entry 3 is a credit note with its own group 2002
            // that cancels entry 2 (UrsprungsrechungsID 2). Net, 178,50 − 59,50 = 119,00 is owed,
            // and only that amount matches.
            Einlesen(Eintrag(1, 5, 2, 1010) + Eintrag(2, 5, 2, 1010, "", 59.5m) + Eintrag(3, 5, 2, 2002,
                "<IsGutschrift>true</IsGutschrift><GroupForGutschrift>2002</GroupForGutschrift><UrsprungsrechungsID>2</UrsprungsrechungsID>", 59.5m),
                Bankstapel(betrag + "|1012;RE1010"));

            foreach (int id in new[] { 1, 2, 3 })
            {
                Assert.Equal(bezahlt, Termin(id).isProcessedCashTermine && Termin(id).inBuchhaltungUebertragenKasse);
                Assert.Equal(bezahlt ? "1210" : null, Termin(id).KontonummerBankabgleich);
                // 1012 reads as 10 December; unpaid entries keep the default date.
                Assert.Equal(bezahlt ? Valuta(10, 12) : default(DateTime), Termin(id).bezahltAm);
            }
        }
    }
}
