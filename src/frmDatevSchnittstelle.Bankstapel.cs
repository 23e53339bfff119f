/*
 * Reads a DATEV booking batch from a CSV file the user picks and books each line's payment against
 * the cash entries already loaded in CashLoaders. Each parsed line becomes a DatevEinlesen record;
 * its invoice number selects one group of entries plus the entries that point back to them. The
 * size of that selection picks one of three booking paths: a single invoice, a collective invoice,
 * or a collective invoice with cancellations. Each path either marks entries paid or appends a
 * payment record, registers a replication entry when replication is on, and saves. The other
 * handlers write booking batch files, show a batch's date, run start-up once and dispose the form.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraVerticalGrid;
using K3Daten;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using K3Daten.Data;

using System.Globalization;

namespace DatevSchnittstelle
{
    public partial class frmDatevSchnittstelle : XtraForm
    {
        #region "EinzelRechnung"
        /// <summary>
        /// Books one DATEV line against a single cash entry: an exact match closes the entry, a
        /// smaller amount is added as a payment, and a larger amount changes nothing.
        /// </summary>
        private void SetEinzelrechnung(DatevEinlesen Datensatz, tblCashTermine cash)
        {

            // The booking amount is compared with this total as it stands, without the rounding
            // the collective paths apply.
            var zuZahlen = cash.GetTotalAmountOfSpecificInvoice();
            
            if (Datensatz.Betrag == zuZahlen)
            {
                cash.isProcessedCashTermine = true;
                cash.bezahltAm = Datensatz.valutaDate;
                cash.paymentManuallyDocumented = false;
                cash.KontonummerBankabgleich = Datensatz.BuchungsKonto;
                cash.inBuchhaltungUebertragenKasse = true;
                try
                {
                    cash.bezahltAm = Datensatz.valutaDate;
                }
                catch
                {
                    cash.bezahltAm = DateTime.Today;
                }
                // An entry whose process ID already contains "ROP" keeps it; every other entry
                // gets the DATEV import marker.
                if (!cash.ProcessIDCashTermine.Contains("ROP")) cash.ProcessIDCashTermine = "Datev Datei eingelesen";
                // The replication entry is registered before Save, so the change is also picked up
                // by replication when that is enabled.
                if (globaleWerte.Instance().nutzeReplikation)
                {
                    streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine_Data, replikationsStatus.repStatus.geaendert, cash.repGuid);
                }
                cash.Save();
            }

            // Example: total 100, already paid 30. A booking of 50 gives 80, which is below 100,
            // so it is stored as a partial payment. A booking of 70 gives 100, so it takes the
            // closing branch below.
            if (Datensatz.Betrag < zuZahlen)
            {

                // An entry without payments reads as an empty list, so the first partial payment
                // is recorded as well.
                if ((cash.getPaymentAmountStatusList(cash.paymentAmountStatus)?.totalPayedAmount + Datensatz.Betrag) < zuZahlen )
                {
                    // The list is read again, the new payment is appended, and the whole list is
                    // written back through setPaymentAmountStatusList.
                    var paymentList = cash.getPaymentAmountStatusList(cash.paymentAmountStatus);

                    var alreadyPayed = paymentList.totalPayedAmount;
                    paymentAmountStatus status = new paymentAmountStatus();

                    status.dateOfPayment = Datensatz.valutaDate;
                    status.documentationByUser = Datenbank.Login.frm_login.Instance().User;
                    status.isTransferedToAccounting = true;
                    status.payedAmount = Datensatz.Betrag;
                    status.usedAccount = Datensatz.BuchungsKonto;
                    paymentList.Data.Add(status);
                    cash.setPaymentAmountStatusList(paymentList);

                    if (globaleWerte.Instance().nutzeReplikation)
                    {
                        streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine_Data, replikationsStatus.repStatus.geaendert, cash.repGuid);
                    }
                    cash.Save();
                }
                else
                {
                    // Payments made so far plus this booking reach the total, so this booking is
                    // recorded as the remainder and the entry is closed.
                    if (cash.getPaymentAmountStatusList(cash.paymentAmountStatus)?.totalPayedAmount + Datensatz.Betrag >= zuZahlen)
                    {
                        var paymentList = cash.getPaymentAmountStatusList(cash.paymentAmountStatus);

                        var alreadyPayed = paymentList.totalPayedAmount;
                        paymentAmountStatus status = new paymentAmountStatus();
                        status.dateOfPayment = Datensatz.valutaDate;
                        status.documentationByUser = Datenbank.Login.frm_login.Instance().User;
                        status.isTransferedToAccounting = true;
                        status.payedAmount = Datensatz.Betrag;
                        status.usedAccount = Datensatz.BuchungsKonto;
                        status.additionalDescription = "Restbetrag";
                        cash.isProcessedCashTermine = true;
                        // In this branch the paid date is today, not the booking's value date as
                        // in the exact-match branch.
                        cash.bezahltAm = DateTime.Today;
                        cash.isProcessedCashTermine = true;
                        cash.bezahltAm = DateTime.Today;
                        // This Save stores the closed state before the payment list is extended.
                        // The Save at the end stores the list as well.
                        cash.Save();
                        paymentList.Data.Add(status);
                        cash.setPaymentAmountStatusList(paymentList);

                        if (globaleWerte.Instance().nutzeReplikation)
                        {
                            streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine_Data, replikationsStatus.repStatus.geaendert, cash.repGuid);
                        }
                        cash.Save();
                    }
                }
            }
        }
        #endregion

        #region "SammelRechnung"



        /// <summary>
        /// Spreads one DATEV booking over the entries of a collective invoice. An amount equal to
        /// the invoice total closes them all. A smaller amount closes entries in list order and
        /// puts the rest on the first entry it cannot cover.
        /// </summary>
        private void SetSammelRechnung(DatevEinlesen Datensatz, List<tblCashTermine> cashList)
        {
            
            // The total is taken from the first entry. The caller passes this method only lists
            // with more than one entry, and group entries come first in the list.
            var zuZahlen = cashList.FirstOrDefault().GetTotalAmountOfSpecificInvoice();
           


            // Only the invoice total is rounded to two places, half away from zero, before the
            // exact comparison.
            if (Datensatz.Betrag == Math.Round(zuZahlen,2,MidpointRounding.AwayFromZero))
            {
                SetSammelRechnungBezahlt(Datensatz, cashList);
            }

            // Both checks run. When only the rounding made the first one match (for example a
            // total of 100.004 against a booking of 100.00), the loop below finds no unprocessed
            // entries, because the first check has already marked them all.
            if (Datensatz.Betrag < zuZahlen )
            {
                // Running sum of the amounts of entries closed by this booking so far.
                decimal money =0m;
                
                foreach (var cash in cashList.Where(x=>x.isProcessedCashTermine is false))
                {
                    var cashBetrag = cash.CashBetrag; 
                    var zuZahlenDiff = cash.GetOpenAmountOfSpecificInvoice();


                    // Entries are closed one after another while the booking covers the running
                    // sum plus their own amount. The first entry that fails this test gets the
                    // rest of the booking as a partial payment instead.
                    if ((Datensatz.Betrag >= money + cashBetrag ))
                    {
                        money += cashBetrag;
                        cash.inBuchhaltungUebertragenKasse = true;
                        cash.isProcessedCashTermine = true;
                        cash.bezahltAm = Datensatz.valutaDate;
                        cash.paymentManuallyDocumented = false;
                        cash.ProcessIDCashTermine = "Datev Datei eingelesen";
                        cash.KontonummerBankabgleich = Datensatz.BuchungsKonto;
                        try
                        {
                            cash.bezahltAm = Datensatz.valutaDate;
                        }
                        catch
                        {
                            cash.bezahltAm = DateTime.Today;
                        }
                        cash.ProcessIDCashTermine = "Datev Datei eingelesen";
                        if (globaleWerte.Instance().nutzeReplikation)
                        {
                            streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine_Data, replikationsStatus.repStatus.geaendert, cash.repGuid);
                        }
                        cash.Save();
                    }

                    else
                    {
                        // The first entry the booking cannot fully cover gets what is left of the
                        // booking, that is the booking amount minus money.
                        var ammountSetable = cash.GetOpenAmountOfSpecificInvoice();
                        if (cash.getPaymentAmountStatusList(cash.paymentAmountStatus)?.totalPayedAmount < ammountSetable)
                        {
                            var paymentList = cash.getPaymentAmountStatusList(cash.paymentAmountStatus);

                            var alreadyPayed = paymentList.totalPayedAmount;
                            paymentAmountStatus status = new paymentAmountStatus();
                            status.dateOfPayment = Datensatz.valutaDate;
                            status.documentationByUser = Datenbank.Login.frm_login.Instance().User;
                            status.isTransferedToAccounting = true;
                            // Example: booking 150, entries of 100 and 80. The first is closed and
                            // money becomes 100. The second gets a payment of 150 - 100 = 50.
                            status.payedAmount = Datensatz.Betrag - money;
                            status.usedAccount = Datensatz.BuchungsKonto;
                            paymentList.Data.Add(status);
                            cash.setPaymentAmountStatusList(paymentList);

                            if (globaleWerte.Instance().nutzeReplikation)
                            {
                                streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine_Data, replikationsStatus.repStatus.geaendert, cash.repGuid);
                            }
                            cash.Save();
                        }
                        else
                        {
                            // Payments already made plus this booking reach the open amount, so
                            // the payment is recorded as the remainder and the entry is closed
                            // with today's date.
                            if (cash.getPaymentAmountStatusList(cash.paymentAmountStatus)?.totalPayedAmount + Datensatz.Betrag >= ammountSetable)
                            {
                                var paymentList = cash.getPaymentAmountStatusList(cash.paymentAmountStatus);

                                var alreadyPayed = paymentList.totalPayedAmount;
                                paymentAmountStatus status = new paymentAmountStatus();
                                status.dateOfPayment = Datensatz.valutaDate;
                                status.documentationByUser = Datenbank.Login.frm_login.Instance().User;
                                status.isTransferedToAccounting = true;
                                status.payedAmount = Datensatz.Betrag - money;
                                status.usedAccount = Datensatz.BuchungsKonto;
                                status.additionalDescription = "Restbetrag";
                                cash.isProcessedCashTermine = true;
                                cash.bezahltAm = DateTime.Today;
                                cash.isProcessedCashTermine = true;
                                cash.bezahltAm = DateTime.Today;
                                cash.Save();
                                paymentList.Data.Add(status);
                                cash.setPaymentAmountStatusList(paymentList);

                                if (globaleWerte.Instance().nutzeReplikation)
                                {
                                    streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine_Data, replikationsStatus.repStatus.geaendert, cash.repGuid);
                                }
                                cash.Save();
                            }
                        }
                        // Processing stops after the first entry that was not fully covered. Later
                        // entries stay untouched even if some of the booking is left.
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Marks every entry of cashList as paid with the booking's value date and account.
        /// </summary>
        private void SetSammelRechnungBezahlt(DatevEinlesen Datensatz, List<tblCashTermine> cashList)
        {
            foreach (var cash in cashList)
            {
                cash.isProcessedCashTermine = true;
                cash.bezahltAm = Datensatz.valutaDate;
                cash.paymentManuallyDocumented = false;
                // A "ROP" process ID is kept here too; other IDs are overwritten with the import
                // marker.
                if (!cash.ProcessIDCashTermine.Contains("ROP")) cash.ProcessIDCashTermine = "Datev Datei eingelesen";
                cash.KontonummerBankabgleich = Datensatz.BuchungsKonto;
                cash.inBuchhaltungUebertragenKasse = true;


                try
                {
                    cash.bezahltAm = Datensatz.valutaDate;
                }
                catch
                {
                    cash.bezahltAm = DateTime.Today;
                }
                if (globaleWerte.Instance().nutzeReplikation)
                {
                    streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine_Data, replikationsStatus.repStatus.geaendert, cash.repGuid);
                }
                cash.Save();
            }
        }


        /// <summary>
        /// Marks a collective invoice and its cancellations as paid when the booking equals the
        /// invoice total less the cancelled amounts; any other amount changes nothing.
        /// </summary>
        private void setSammelRechnungMitStornos(DatevEinlesen Datensatz, List<tblCashTermine> cashList)
        {
            // IDs of every entry in the list, used to find the cancellation entries that refer
            // back to one of them.
            List<int> rechnungsIds = cashList.Select(x => x.AutoIDCashTermin).ToList();
            // Example: invoice total 500 and one entry of 100 whose origin ID is in the list. That
            // gives 400 to match against the booking.
            var zuZahlen = cashList.FirstOrDefault().GetTotalAmountOfSpecificInvoice()
                - cashList.Where(x => rechnungsIds.Contains(x.UrsprungsrechungsID)).Sum(x => x.CashBetrag);

            if (Datensatz.Betrag == Math.Round(zuZahlen, 2, MidpointRounding.AwayFromZero))
            {
                SetSammelRechnungBezahlt(Datensatz, cashList);
            }
        }



        #endregion
        #region "Btn Stapelverarbeitung"
        /// <summary>
        /// Parses a DATEV batch CSV into bookings and then books each one whose invoice number
        /// could be read.
        /// </summary>
        private void btnReadBankStapel_Click(object sender, EventArgs e)
        {
            List<string> eingeleseneZeilen = new List<string>();
            string strZeile;

            List<DatevEinlesen> lstDatevEinlesenMain = new List<DatevEinlesen>();


            List<DatevEinlesen> ZahlungsErgänzungen = new List<DatevEinlesen>();

            OpenFileDialog p = new OpenFileDialog();
            try
            {

                // The dialog opens in the documents folder next to the assembly and shows only CSV
                // files.
                p.InitialDirectory = Path.Combine(streamHelper.AssemblyDirectory, "documents");
                p.Filter = "DTV_Buchungsstapel (*.csv)|*.csv";
                if (p.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    string fileName = Path.GetFileName(p.FileName);
                    StreamReader streamReader = new StreamReader(p.FileName);
                    while ((strZeile = streamReader.ReadLine()) != null)
                    {

                        eingeleseneZeilen.Add(strZeile);

                    }
                    streamReader.Close();
                }
                else
                {
                    // Cancelling ends the handler without booking anything; the finally block
                    // still disposes the dialog.
                    return;
                }
                int i = 0;
                foreach (var zeile in eingeleseneZeilen)
                {


                    // The counter runs over every line, so the first two lines of the file are
                    // skipped and never parsed.
                    if (i > 1)
                    {

                        var items = Helpers.convertToList(zeile);



                        int RENummer = 0;
                        // Column 8 holds the invoice number. The "RE" prefix and quotes are
                        // removed first. If the rest cannot be parsed, the number stays 0, and
                        // such lines are skipped during booking.
                        string rechnungsnummer = items[8];
                        rechnungsnummer = rechnungsnummer.Replace("RE", "");
                        rechnungsnummer = rechnungsnummer.Replace("\"", "");
                        int.TryParse(rechnungsnummer, out RENummer);


                        var Betrag = items[0];

                        // The decimal comma is turned into a dot and parsed with the invariant
                        // culture, so "1234,56" becomes 1234.56 on any machine culture.
                        decimal BetragDec = Convert.ToDecimal(Betrag.Replace(",", "."), CultureInfo.InvariantCulture);


                        var Datum = items[7];
                        string dateTransferred = string.Empty;
                        // The date column holds day and month without separators. Three characters
                        // mean a one-digit day, so "512" becomes "5.12". Otherwise the dot goes
                        // after two characters, so "1512" becomes "15.12".
                        if (Datum.Length == 3)
                        {
                            dateTransferred = Datum.Insert(1, ".");
                        }
                        else
                        {
                            dateTransferred = Datum.Insert(2, ".");
                        }
                        var Konto = items[6];
                        // The year is the current one, or the year before when that would put the
                        // booking after today, so a booking from December read in January keeps
                        // its year. The string is parsed with the current culture, which has to
                        // accept day.month.year.
                        DateTime valutaDate = DateTime.Parse(dateTransferred + "." + DateTime.Today.Year.ToString());
                        if (valutaDate > DateTime.Today) valutaDate = valutaDate.AddYears(-1);

                        DatevEinlesen buchung = new DatevEinlesen
                        {
                            RENummer = RENummer.ToString(),
                            Betrag = BetragDec,
                            valutaDate = valutaDate,
                            BuchungsKonto = Konto
                        };

                        lstDatevEinlesenMain.Add(buchung);
                    }

                    i++;
                }

            }
            finally
            {
                if (p != null) p.Dispose();
            }

            decimal betragsumme = 0;

            List<DatevEinlesen> notFoundItems = new List<DatevEinlesen>();
            List<int> dirtyRENUmbers = new List<int>();
            string gegenkontoItem = string.Empty;
            string werteKonto = string.Empty;





            #region Einzelrechnung hinterlegen
            // Lines whose invoice number parsed to 0 are left out.
            foreach (var item in lstDatevEinlesenMain.Where(x => x.RENummer != "0"))
            {
                List<tblCashTermine> cashList = new List<tblCashTermine>();

                // Entries in the group whose number matches the invoice number and whose Mahnstufe
                // is 0.
                var ds = CashLoaders.Instance().cashWrapperList.Where(c => c.GroupForSummaryInt.ToString() == item.RENummer && c.Mahnstufe == 0);
                List<int> relatedAutoIds = ds.Select(x => x.AutoIDCashTermin).ToList();

                // Entries with Mahnstufe 0 whose UrsprungsIDRechnung points at one of the group
                // entries, such as cancellations.
                var ds1 = CashLoaders.Instance().cashWrapperList.Where(c => relatedAutoIds.Contains(c.UrsprungsIDRechnung) && c.Mahnstufe == 0);

                // Group entries are added first, so FirstOrDefault in the booking methods returns
                // a group entry.
                cashList.AddRange(ds.Select(x => x.Datensatz));
                cashList.AddRange(ds1.Select(x => x.Datensatz));

                // Exactly one of these conditions can hold. A booking with no matching group, or
                // with one group entry plus related entries, changes nothing.
                if (ds1.Count() == 0 && ds.Count() == 1) SetEinzelrechnung(item, cashList.FirstOrDefault());
                if (ds1.Count() == 0 && ds.Count() > 1) SetSammelRechnung(item, cashList);
                if (ds1.Count() > 0 && ds.Count() > 1) setSammelRechnungMitStornos(item, cashList);

                betragsumme += item.Betrag;
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Opens the configuration dialog for the current organiser, or for none, and reloads the
        /// form's properties after the dialog closes.
        /// </summary>
        private void btnSmartConfig_Click(object sender, EventArgs e)
        {
            using (SmatConfig s = new SmatConfig())
            {
                if (veranstalter != null)
                {
                    s.loadForm(veranstalter.DisplayName);
                }
                else
                {
                    s.loadForm(string.Empty);
                }
                s.ShowDialog();
                loadProps();
            }
        }

        /// <summary>
        /// Builds the booking batch for the current month. It writes one copy into the datev folder
        /// next to the assembly and another to a path the user has to choose.
        /// </summary>
        private void BtnLaufendeDaten_Click(object sender, EventArgs e)
        {

            if (!datevGeladen | !kontenrahmenGeladen)
            {
                MessageBox.Show(TLS_Grundlagendatenerstellen);
                return;
            }
            aktuellerMonat = true;

            // createBuchungsstapel has to run before the writes below, which output
            // buchungsstapel.
            createBuchungsstapel(true);
            string datevDateiname = DateTime.Today.ToShortDateString();
            datevDateiname = datevDateiname.Replace(".", string.Empty);
            // The name joins month, year and today's short date with its dots removed, and ends in
            // "Probe.csv".
            string TextFile = "EXTF_Buchungsstapel_lfd_Monat" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Year.ToString() + datevDateiname + "Probe.csv";

            string path = Path.Combine(streamHelper.AssemblyDirectory, Path.Combine("datev", TextFile));
            // Encoding.Default writes in the system's ANSI code page, not in UTF-8.
            System.IO.TextWriter tw = new System.IO.StreamWriter(path, false, System.Text.Encoding.Default);
            tw.WriteLine(buchungsstapel);
            tw.Close();

            SaveFileDialog p = new SaveFileDialog();
            p.Filter = "Datev csv (*.csv|*.csv";
            p.FileName = TextFile;

            // Cancel shows a message and reopens the dialog, so the handler only continues once
            // the dialog returns something other than Cancel.
            while (p.ShowDialog() == DialogResult.Cancel)
            {
                MessageBox.Show(TLS_KannFunktionnichtabbrechen);
            }

            System.IO.TextWriter tw2 = new System.IO.StreamWriter(p.FileName, false, System.Text.Encoding.Default);
            tw2.WriteLine(buchungsstapel);
            tw2.Close();
            MessageBox.Show(TLS_Verarbeitungbeendet);

        }

        /// <summary>
        /// Rebuilds the booking batch for the batch number chosen in the combo box, then runs
        /// simpleButton2_Click on the result.
        /// </summary>
        private void btnGetSelect3edStapelNumber_Click(object sender, EventArgs e)
        {
            if (!datevGeladen | !kontenrahmenGeladen)
            {
                MessageBox.Show(TLS_Grundlagendatenerstellen);
            }
            else
            {
                aktuellerMonat = false;
                // Convert.ToInt32 throws a FormatException for empty or non-numeric combo text.
                StapelID = Convert.ToInt32(cbStapelNummer.Text);
                UsePredefienedStapel = true;

                // StapelID, UsePredefienedStapel and aktuellerMonat have to be set before this
                // call and are reset after simpleButton2_Click, so they hold only for this run.
                createBuchungsstapel(false);
                simpleButton2_Click(this, EventArgs.Empty);

                MessageBox.Show(TLS_Verarbeitungbeendet);
                UsePredefienedStapel = false;
                StapelID = 0;
            }

        }

        /// <summary>
        /// Shows the date of the selected batch. The label stays unchanged when no loaded entry has
        /// that batch number.
        /// </summary>
        private void cbStapelNummer_SelectedIndexChanged(object sender, EventArgs e)
        {
            StapelID = Convert.ToInt32(cbStapelNummer.Text);
            // The date comes from the first loaded entry carrying the batch number.
            var selectedItem = CashLoaders.Instance().cashWrapperList.Where(c => c.BuchhaltungsstapelNummer == StapelID).FirstOrDefault();
            if (selectedItem != null)
            {
                lblSTapelVom.Text = selectedItem.BuchhaltungsstapelDatum.ToShortDateString();
            }
        }

        /// <summary>
        /// VisibleChanged fires on every show and hide. The Loaded flag limits startApp to the
        /// first time.
        /// </summary>
        private void frmDatevSchnittstelle_VisibleChanged(object sender, EventArgs e)
        {
            if (!Loaded)
            {
                startApp();
                Loaded = true;
            }
        }

        /// <summary>
        /// Disposes the designer's component container only during explicit disposal, then hands
        /// over to the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
