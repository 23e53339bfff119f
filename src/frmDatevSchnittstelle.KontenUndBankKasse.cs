/*
 * Builds the DATEV "EXTF" booking-batch text for cash and bank receipts of one booking month and
 * leaves it in the form field buchungsstapel, with helpers that pick revenue accounts, cost
 * centres and bank accounts. createBuchungsstapelKonto first fixes the period from the current
 * month or from the year and month combo boxes, then fills the header and the column headings. It
 * then loads debtor records and the cash records of the period and writes one debit line per
 * unbooked payment, with the payer's debtor account as counter account. When mitEntwertung is set,
 * each written payment or cash record is marked as transferred and committed so a later run skips
 * it. Finally the header row is put in front of the headings and booking lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.Xpo;
using K3Daten;


namespace DatevSchnittstelle
{
    public partial class frmDatevSchnittstelle : XtraForm
    {
        /// <summary>
        /// Maps a VAT rate given as text ("0", "7" or "19") to the configured revenue account. The
        /// SKR04 accounts are used when the chart is SKR04, and the plain accounts for any other
        /// chart. Any other rate text returns an empty string.
        /// </summary>
        public string lookUpErlöskontoSKR(string ust)
        {
            string Erloeskonto = string.Empty;
            if (PropertiesClass.BWLDefinitionKontenrahmen == PropertiesForDatev.KontenRahmenDeutschland.SKR04)
            {
                switch (ust)
                {
                    case "0":
                        Erloeskonto = Kontenrahmen.ErloesKonto0SKR04;
                        break;
                    case "7":
                        Erloeskonto = Kontenrahmen.ErloesKonto7SKR04;
                        break;
                    case "19":
                        Erloeskonto = Kontenrahmen.ErloesKonto19SKR04;
                        break;
                }

            }
            else
            {
                switch (ust)
                {
                    case "0":
                        Erloeskonto = Kontenrahmen.ErloesKonto0;
                        break;
                    case "7":
                        Erloeskonto = Kontenrahmen.ErloesKonto7;
                        break;
                    case "19":
                        Erloeskonto = Kontenrahmen.ErloesKonto19;
                        break;
                }
            }
            return Erloeskonto;
        }
        /// <summary>
        /// Sets the counter account of bu to a revenue account. Without a course it uses the
        /// tariff's account. With a course it uses the course pool's account, and that can be
        /// replaced by an account from the extra-cost table of cashToCheck.
        /// </summary>
        public void lookUpErlöskonto(Buchungsstapel bu, K3Daten.tblTarifeTeilnehmer tarifeTeilnehmer, tblCashTermine cashToCheck, decimal VATToCheck)
        {
            if (tarifeTeilnehmer.GuidIDFromCourse == null)
            {
                bu.Gegenkonto_ohne_BU = tarifeTeilnehmer.RefIDToTarif.ErloeskontoGrundumsatz.ToString();
            }
            else
            {
                bu.Gegenkonto_ohne_BU = tarifeTeilnehmer.GuidIDFromCourse.KursIDReftblKursPool.ErloeskontoGrundumsatz.ToString();
                // The override happens only when this setting is on and a course exists; the
                // tariff-only branch above never looks at extra costs.
                if (PropertiesClass.CheckVATValueErloesKontoInExtrakosten)
                {
                    //CHECK IF extrakosten on cash is maintained 
                    DocumentElementExtraKosten extrakosten = Helpers.getExtrakostenFromSTring(cashToCheck.ExtraKostenTabelle);
                    if (extrakosten?.ExtraKostenTabelle?.Count() > 0)
                    {
                        if (extrakosten.ExtraKostenTabelle.Where(x => x.Umsatzsteuer == VATToCheck).Count() > 0)
                        {
                            // Only the first row whose VAT equals VATToCheck is used. If that row
                            // has no account, the course account stays, even if a later row with
                            // the same VAT has one.
                            DocumentElementExtraKostenExtraKostenTabelle rowInExtrakosten = extrakosten.ExtraKostenTabelle.Where(x => x.Umsatzsteuer == VATToCheck).FirstOrDefault();

                            if (rowInExtrakosten != null && !string.IsNullOrEmpty(rowInExtrakosten.ErloesKonto))
                            {
                                bu.Gegenkonto_ohne_BU = rowInExtrakosten.ErloesKonto;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Picks the revenue account from the columns of kto by VAT text. Internal bookings read
        /// E0, E7 and E19, and the other case reads the same names with an "Ex" suffix. For any
        /// other rate, bu.Gegenkonto_ohne_BU is left as it was.
        /// </summary>
        public void lookUpErlöskonto(internExtern iOE, Buchungsstapel bu, DataRow kto, string ust)
        {
            if (iOE == internExtern.intern)
            {
                switch (ust)
                {
                    case "0":
                        bu.Gegenkonto_ohne_BU = kto["E0"].ToString();
                        break;
                    case "7":
                        bu.Gegenkonto_ohne_BU = kto["E7"].ToString();
                        break;
                    case "19":
                        bu.Gegenkonto_ohne_BU = kto["E19"].ToString();
                        break;
                }
            }
            else
            {
                switch (ust)
                {
                    case "0":
                        bu.Gegenkonto_ohne_BU = kto["E0Ex"].ToString();
                        break;
                    case "7":
                        bu.Gegenkonto_ohne_BU = kto["E7Ex"].ToString();
                        break;
                    case "19":
                        bu.Gegenkonto_ohne_BU = kto["E19Ex"].ToString();
                        break;
                }
            }
        }
        /// <summary>
        /// Sets the first cost centre from kto by VAT text. The rates 0 and 19 both read the Kost1
        /// column (Kost1Ex in the non-internal branch), and 7 reads Kost7 in both branches. Any
        /// other rate leaves bu.Kost1_Kostenstelle unchanged.
        /// </summary>
        public void lookUpKostenstelle(internExtern iOE, Buchungsstapel bu, DataRow kto, string ust)
        {
            if (iOE == internExtern.intern)
            {
                switch (ust)
                {
                    case "0":
                        bu.Kost1_Kostenstelle = kto["Kost1"].ToString();
                        break;
                    case "7":
                        bu.Kost1_Kostenstelle = kto["Kost7"].ToString();
                        break;
                    case "19":
                        bu.Kost1_Kostenstelle = kto["Kost1"].ToString();
                        break;
                }
            }
            else
            {
                switch (ust)
                {
                    case "0":
                        bu.Kost1_Kostenstelle = kto["Kost1Ex"].ToString();
                        break;
                    case "7":
                        bu.Kost1_Kostenstelle = kto["Kost7"].ToString();
                        break;
                    case "19":
                        bu.Kost1_Kostenstelle = kto["Kost1Ex"].ToString();
                        break;
                }
            }

        }
        /// <summary>
        /// Produces the complete batch text in this.buchungsstapel. With mitEntwertung false it
        /// only reads, so it can be run again with the same result. With true, every payment it
        /// writes is marked and committed, so a second run leaves it out.
        /// </summary>
        private void createBuchungsstapelKonto(bool mitEntwertung)
        {
            DateTime dateMinThisYear = new DateTime();
            DateTime dateMaxThisYear = new DateTime();
            string datum1 = string.Empty;
            string datum2 = string.Empty;
            Header headerZuUebertragen = new Header();
            // Monate is rebuilt on each call. Later steps read its columns by position: 0 and 1
            // feed the header dates, 2 is the month name matched against the combo box, and 3 and
            // 4 are the start and end day strings of the month.
            Monate = createdtMonate();
            if (aktuellerMonat == true)
            {
                // Indexes by month − 1, so the table must list months from January onward; in
                // March this reads row 2.
                DataRow monatsZeile = Monate.Rows[DateTime.Today.Date.Month - 1];
                string jahr = DateTime.Today.Date.Year.ToString();
                // d1 and d2 are form fields and are set here as a side effect for other code of
                // the form.
                d1 = DateTime.Parse(monatsZeile[3].ToString() + "." + jahr);
                d2 = DateTime.Parse(monatsZeile[4].ToString() + "." + jahr);
                datum1 = monatsZeile[3].ToString();
                datum2 = monatsZeile[4].ToString();
                String sjahr = DateTime.Today.Year.ToString();
                String smonth = DateTime.Today.Month.ToString();
                if (smonth.Length == 1)
                {
                    smonth = "0" + smonth;
                }
                String stag = DateTime.Today.Day.ToString();
                if (stag.Length == 1)
                {
                    stag = "0" + stag;
                }
                // Today's date as yyyyMMdd (5 March 2024 gives "20240305"). It becomes Datum_bis,
                // so a current-month batch ends today and not at month end.
                String JahrMonatTag = sjahr + smonth + stag;
                String Monatsende = DateTime.Today.Date.ToShortDateString();
                // Removes the year and the dots from today's short date. Under a dd.MM.yyyy
                // culture, "05.03.2024" gives "0503", and the header name becomes "RE 0503 2024".
                Monatsende = Monatsende.Replace(jahr, string.Empty).Replace(".", string.Empty);
                headerZuUebertragen.Datum_von = jahr + monatsZeile[0].ToString();
                headerZuUebertragen.Datum_bis = JahrMonatTag;
                headerZuUebertragen.Bezeichnung = "RE " + Monatsende + " " + jahr;
                dateMinThisYear = DateTime.Parse(datum1 + (Convert.ToInt16(jahr)).ToString());
                dateMaxThisYear = DateTime.Parse(datum2 + (Convert.ToInt16(jahr)).ToString());
            }
            else
            {
                // These early returns come before this.buchungsstapel is reset further down, so
                // the text of an earlier run stays in place after the message.
                if (cboBuchungsJahre.SelectedItem == null || cboBuchungsJahre.SelectedItem.ToString() == string.Empty)
                {
                    MessageBox.Show(TLS_erstBuchungsjahrundmonatwaehlen);
                    return;
                }
                if (cboBuchungsMonat.SelectedItem == null || cboBuchungsMonat.SelectedItem.ToString() == string.Empty)
                {
                    MessageBox.Show(TLS_Buchungsmonatwaehlen);
                    return;
                }
                // Matches the selected month by its name in column 2. If several rows match, the
                // last one wins. If none matches, datum1 and datum2 stay empty and the header
                // dates stay unset.
                foreach (DataRow i in Monate.Rows)
                {
                    if (i[2].ToString() == cboBuchungsMonat.SelectedItem.ToString())
                    {
                        d1 = DateTime.Parse(i[3].ToString() + "." + cboBuchungsJahre.SelectedItem.ToString());
                        d2 = DateTime.Parse(i[4].ToString() + "." + cboBuchungsJahre.SelectedItem.ToString());
                        datum1 = i[3].ToString();
                        datum2 = i[4].ToString();
                        headerZuUebertragen.Datum_von = cboBuchungsJahre.SelectedItem.ToString() + i[0].ToString();
                        headerZuUebertragen.Datum_bis = cboBuchungsJahre.SelectedItem.ToString() + i[1].ToString();
                        headerZuUebertragen.Bezeichnung = "RE " + i[2].ToString() + " " + cboBuchungsJahre.SelectedItem.ToString();
                    }
                }
                // Convert.ToInt16 throws a FormatException if the selected year text is not
                // numeric.
                dateMinThisYear = DateTime.Parse(datum1 + (Convert.ToInt16(cboBuchungsJahre.SelectedItem.ToString())).ToString());
                dateMaxThisYear = DateTime.Parse(datum2 + (Convert.ToInt16(cboBuchungsJahre.SelectedItem.ToString())).ToString());
            }

            // The batch is rebuilt from scratch on every successful call; nothing from an earlier
            // export is appended to.
            this.buchungsstapel = string.Empty;
            headerZuUebertragen.DATEV_Format_KZ = "EXTF";
            headerZuUebertragen.Versionsnummer = PropertiesClass.DatevVersionsnummer;
            headerZuUebertragen.Datenkategorie = Header.datenkategorie.Buchungsstapel;
            headerZuUebertragen.FormatName = Header.Formatname.Buchungsstapel;
            headerZuUebertragen.FormatVersion = PropertiesClass.Formatversion;
            headerZuUebertragen.Festschreibeinformationen = PropertiesClass.Festschreibeinformation.ToString();
            string jahrHeute = DateTime.Today.Year.ToString();
            String Monat = DateTime.Today.Month.ToString();
            if (Monat.Length == 1)
            { Monat = "0" + Monat; }
            String Tag = DateTime.Today.Day.ToString();
            if (Tag.Length == 1)
            { Tag = "0" + Tag; }
            // Today's date as yyyyMMdd; the Replace of dots below has no effect on this digit-only
            // string.
            string now = jahrHeute + Monat + Tag;
            string now2 = DateTime.Now.ToShortTimeString();
            now = now.Replace(".", string.Empty);
            now2 = DateTime.Now.ToLongTimeString();
            now2 = now2.Replace(":", string.Empty);
            // Creation stamp: date, then the long time without colons, then a fixed three-digit
            // suffix. At 14:05:09 on 5 March 2024, under an HH:mm:ss culture, this gives
            // "20240305140509237".
            headerZuUebertragen.Erzeugt_am = now + now2 + "237";
            headerZuUebertragen.Importiert = string.Empty;
            headerZuUebertragen.Herkunft = "RE";
            headerZuUebertragen.Berater = PropertiesClass.BeraterNummer;
            headerZuUebertragen.Mandant = PropertiesClass.MandantenNummer;
            String monat = PropertiesClass.BeginnDesGeschaeftsjahres.Month.ToString();
            String tage = PropertiesClass.BeginnDesGeschaeftsjahres.Day.ToString();
            string abDatum = string.Empty;
            if (monat.Length == 1)
            { monat = "0" + monat; }
            if (tage.Length == 1)
            { tage = "0" + tage; }
            // The fiscal-year start as day.month of the current year, parsed as a date.
            // DateTime.Parse follows the current culture, and a start of 29 February fails in a
            // non-leap year.
            string ab = tage + "." + monat + "." + DateTime.Today.Year;
            DateTime abdat = DateTime.Parse(ab);
            // This sets the fiscal-year start. On a calendar fiscal year, it takes the year of the
            // period start. Otherwise, if this year's start date is still ahead (today counts
            // as begun), last year is used. Example with a start of 1 July: on 15.03.2024 it
            // gives "20230701"; on 10.08.2024 it gives "20240701".
            if (PropertiesClass.nutzeKeinAbweichendesWirtschaftjahr)
            {
                abDatum = dateMinThisYear.Year.ToString() + monat + tage;
            }
            else
            {
                if (abdat > DateTime.Today)
                {
                    abDatum = (DateTime.Today.AddYears(-1)).Year.ToString() + monat + tage;
                }
                else
                {
                    abDatum = (DateTime.Today).Year.ToString() + monat + tage;
                }
            }
            headerZuUebertragen.WJ_Beginn = abDatum;
            headerZuUebertragen.Sachkontenlaenge = PropertiesClass.Sachkontenlaenge.ToString();
            headerZuUebertragen.WKZ = "EUR";

            // The headings go first; the header row is put in front of them only at the end of the
            // method.
            this.buchungsstapel += Buchungsstapel.getUeberschriften();
            this.buchungsstapel += "\r\n";

            // debitorenDict is a form field. It is refilled on each run so that its lookups match
            // the current database state.
            debitorenDict.Clear();

            // Maps the VID column of dtKontenSolsafen() to its row. Dictionary.Add throws an
            // ArgumentException if two rows share a VID.
            Dictionary<int, DataRow> pDictVATToSolsafenKontenMapping = new Dictionary<int, DataRow>();


            foreach (DataRow drVAT in dtKontenSolsafen().Rows)
            {
                pDictVATToSolsafenKontenMapping.Add(Convert.ToInt32(drVAT["VID"].ToString()), drVAT);
            }


            // One unit of work serves all loads below. The cash records it returns are later
            // committed through their own Session.
            using (UnitOfWork uow = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            {
                using (XPCollection<tblDebitorenKreditorenManagement> debCollection = new XPCollection<tblDebitorenKreditorenManagement>(uow))
                {
                    foreach (tblDebitorenKreditorenManagement c in debCollection)
                    {
                        // Keyed by participant TNID; if several records point to the same
                        // participant, only the first one read is kept.
                        if (!debitorenDict.ContainsKey(c.RefTotblTeilnehmerDeKr.TNID))
                        {
                            debitorenDict.Add(c.RefTotblTeilnehmerDeKr.TNID, c);
                        }
                    }
                }
                using (XPCollection<tblCashTermine> cashSales = new XPCollection<tblCashTermine>(uow))
                {
                    if (veranstalter == null)
                    {

                        // A cash record qualifies if it was paid inside the period, or if it
                        // carries any payment-status entries whatever their dates, and if it has
                        // no dunning level. Those entries are filtered by date later, one by one.
                        termineImZeitraum = cashSales
            .Where
            (c => (((c.bezahltAm >= dateMinThisYear && c.bezahltAm <= dateMaxThisYear) || (c.getPaymentAmountStatusList(c.paymentAmountStatus).Data.Count > 0)) && c.Mahnstufe == 0));
                    }
                    else
                    {
                        termineImZeitraum = cashSales
.Where
            (c => (
            (((c.bezahltAm >= dateMinThisYear && c.bezahltAm <= dateMaxThisYear) || (c.getPaymentAmountStatusList(c.paymentAmountStatus).Data.Count > 0)) && c.Mahnstufe == 0)
            && (c.VeranstalterAdresse == veranstalter))
            );
                    }
                    // With an organizer set, the records are narrowed again by the organizer's ID,
                    // in addition to the object comparison above.
                    if (veranstalter != null)
                    {
                        termineImZeitraum = termineImZeitraum.Where(c1 => c1.VeranstalterAdresseID == veranstalter.TNID);
                    }
                    // Records with a zero or negative amount never produce a line.
                    foreach (tblCashTermine cT in termineImZeitraum.Where(x => x.CashBetrag > 0))
                    {
                        dtUST.Rows.Clear();
                        // The document must have been created. Then, with mitEntwertung, only
                        // records already transferred to accounting as invoices qualify, while a
                        // run without it takes all of them. The single "|" joins two bools and
                        // binds tighter than "&&".
                        if (cT.dokErstelltAm != DateTime.MinValue && cT.inBuchhaltungUebertragen | !mitEntwertung)
                        {
                            // Skips records already booked as cash receipts, records that are not
                            // processed, and credit notes.
                            if (!cT.inBuchhaltungUebertragenKasse && cT.isProcessedCashTermine && cT.IsGutschrift == false)
                            {
                                // Document field 1, e.g. "BA57" for group 57. Every line from
                                // records of the same summary group shares it.
                                string belegfeld1 = "BA" + (cT.GroupForSummaryInt.ToString());
                                string buchungstext = string.Empty;
                                string Buchungstext = string.Empty;
                                string belegdatum = string.Empty;
                                if (cT.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
                                {
                                    string s = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer;
                                    s = s.Umlaute();
                                    s = s.replaceUnSupportedSigns();
                                    buchungstext = s;
                                }
                                else
                                {
                                    // fallback für extern Buchung oder nicht angelegte Kurse
                                    string tarifDescription = cT.ReferenzTeilnehmerTarif.RefIDToTarif.Description;
                                    tarifDescription = tarifDescription.Umlaute();
                                    tarifDescription = tarifDescription.replaceUnSupportedSigns();
                                    var vID = "V" + cT.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();
                                    int maxLength = Math.Max(0, 12 - vID.Length);
                                    if (tarifDescription.Length > maxLength)
                                    {
                                        tarifDescription = tarifDescription.Substring(0, maxLength);
                                    }
                                    buchungstext = tarifDescription + vID;
                                }
                                belegdatum = string.Empty;
                                if (buchungstext == null) buchungstext = string.Empty;
                                //Rechnung vom Bezahlt Datum
                                var day = cT.bezahltAm.Day.ToString();
                                if (day.Length == 1)
                                {
                                    day = "0" + day;
                                }
                                var month = cT.bezahltAm.Month.ToString();
                                if (month.Length == 1)
                                {
                                    month = "0" + month;
                                }
                                // Document date as ddMM of the payment date (7 March gives
                                // "0703"). Only the single-line branch below uses it; split
                                // payments use each payment's own date.
                                belegdatum = day + month;
                                int kundennummer = 0;
                                // The orderer, when present with a non-zero TNID, takes precedence
                                // over the participant, both for the booking text and for the
                                // customer number.
                                if (cT.Besteller != null && cT.Besteller.TNID != 0)
                                {
                                    Buchungstext = cT.Besteller.DisplayName;
                                    kundennummer = cT.Besteller.TNID;
                                }
                                else
                                {
                                    Buchungstext = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;
                                    kundennummer = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                }

                                var DebitorenKonto = string.Empty;
                                // This debtor account becomes the counter account of every line
                                // written for this cash record.
                                DebitorenKonto = getDebitorenKonto(K3Daten.dbLookUp.getTeilnehmerByID(kundennummer));
                                var veranstalterID = cT.VeranstalterAdresseID;

                                string Endprüfung = string.Empty;
                                string Endprüfung2 = string.Empty;
                                
                                try
                                {
                                    XPQuery<tblKursTimeline> mostRecentTime = new XPQuery<tblKursTimeline>(uow);
                                    //Care: CheckState is definden by EndTime for abnormal end Date
                                    var filteredMostRecentTime = mostRecentTime.Where(c2 => c2.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse);
                                    if (filteredMostRecentTime.Count() > 0)
                                    {
                                        //date of Yearly Revenue must be end of month if report is made for more than 1 year after the course
                                        var max = filteredMostRecentTime.Max(x=>x.EndTime);
                                        var DateOfYearlyRevenue = FirstDateOfTheMonth(Convert.ToDateTime(max).AddMonths(1));
                                        var x2 = DateOfYearlyRevenue.AddDays(-1);
                                        var yearNumberString = x2.Year.ToString().Substring(2,2);
                                        Endprüfung = (add0IfNeeded(x2.Day.ToString())) + (add0IfNeeded((x2.Month.ToString()) + yearNumberString));
                                    }
                                    //ManageDates beachten
                                    else
                                    {

                                        //date of Yearly Revenue must be end of month if report is made for more than 1 year after the course
                                        var DateOfYearlyRevenue = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                        var x2 = DateOfYearlyRevenue.AddDays(-1);
                                        var yearNumberString = x2.Year.ToString().Substring(2, 2);
                                        Endprüfung2= (add0IfNeeded(x2.Day.ToString())) + (add0IfNeeded((x2.Month.ToString()) + yearNumberString));
                                    }
                                }
                                catch
                                {
                                    //use edit button in course administration
                                }

                                // If the record has payment-status entries, each entry is booked
                                // on its own. Otherwise the whole cash amount is booked in a
                                // single line.
                                CPaymentAmountStatusList cashInput = cT.getPaymentAmountStatusList(cT.paymentAmountStatus);
                                if (cashInput.Data.Count > 0) 
                                {
                                    foreach (K3Daten.paymentAmountStatus c3 in cashInput.Data)
                                    {
                                        // Entries already transferred, or paid outside the period,
                                        // are skipped. The record itself is not marked here, so
                                        // later runs reach its remaining entries.
                                        if (c3.isTransferedToAccounting == false && c3.dateOfPayment >= dateMinThisYear && c3.dateOfPayment <= dateMaxThisYear)
                                        {
                                            Buchungsstapel bu = new Buchungsstapel();
                                            bu.Umsatz = getCurVal(c3.payedAmount);
                                            bu.Soll_haben_Kennzeichen = "S";
                                            // Maps the account used for the payment to a ledger
                                            // account; an empty account means a cash payment.
                                            bu.Konto = getBankKonto(c3.usedAccount);
                                            // "1200" is used when getBankKonto returns an empty
                                            // string, e.g. for a chart that is neither SKR03 nor
                                            // SKR04.
                                            if (bu.Konto == string.Empty) { bu.Konto = "1200"; }
                                            // For example, a payment on 7 March gives "0703".
                                            bu.Belegdatum = c3.dateOfPayment.ToString("ddMM");
                                            bu.Belegfeld1 = belegfeld1;
                                            if (buchungstext.Length > 12)
                                            {
                                                buchungstext = buchungstext.Substring(0, 12);
                                            }
                                            // Trims the name to 59 characters. Running this again
                                            // for later entries leaves it unchanged.
                                            if (Buchungstext.Length > 59)
                                            {
                                                Buchungstext = Buchungstext.Substring(0, 59);
                                            }
                                            bu.Buchungstext = Buchungstext;
                                            DataRow drVAT = null;
                                            pDictVATToSolsafenKontenMapping.TryGetValue(veranstalterID, out drVAT);
                                            if (drVAT == null)
                                            {
                                                drVAT = dtKontenSolsafen().Rows[0];
                                            }
                                            bu.Festschreibung = datevsettingsGlobal.datevPropertiesGlobal.Festschreibeinformation.ToString();

                                            bu.Gegenkonto_ohne_BU = DebitorenKonto;

                                            // The smart configuration chooses the field layout of
                                            // the line; otherwise the fixed layout of
                                            // Buchungsstapel is used.
                                            if (!PropertiesClass.NutzeSmartConfig)
                                                this.buchungsstapel += bu.getDatensatz();
                                            else
                                                this.buchungsstapel += bu.getDatensatzBAsedOnSmartConfig(buchungsstapelConfig);

                                            this.buchungsstapel += "\r\n";
                                            // Marking happens only after the line has been
                                            // appended. If the commit below fails, the error is
                                            // swallowed, so the line stays in the text while the
                                            // mark may not be stored.
                                            if (mitEntwertung == true)
                                            {
                                                c3.isTransferedToAccounting = true;
                                                // c3 was changed inside the list object, and the
                                                // list is written back to the cash record before it
                                                // is saved.
                                                cT.setPaymentAmountStatusList(cashInput);
                                                if (globaleWerte.Instance().nutzeReplikation)
                                                {
                                                    streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblmnCashTermine, replikationsStatus.repStatus.geaendert, cT.repGuid);
                                                }
                                                cT.Save();
                                                try
                                                {
                                                    UnitOfWork unitofwork = (UnitOfWork)cT.Session;
                                                    unitofwork.CommitChanges();
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // No payment entries: one debit line for the full cash amount,
                                    // dated by the paid date and booked to the bank-reconciliation
                                    // account.
                                    Buchungsstapel bu = new Buchungsstapel();
                                    bu.Umsatz = getCurVal(cT.CashBetrag);
                                    bu.Soll_haben_Kennzeichen = "S";
                                    // Same mapping and "1200" fallback as for split payments.
                                    bu.Konto = getBankKonto(cT.KontonummerBankabgleich);
                                    if (bu.Konto == string.Empty) { bu.Konto = "1200"; }
                                    bu.Belegdatum = belegdatum;
                                    bu.Belegfeld1 = belegfeld1;
                                    if (buchungstext.Length > 12)
                                    {
                                        buchungstext = buchungstext.Substring(0, 12);
                                    }
                                    if (Buchungstext.Length > 59)
                                    {
                                        Buchungstext = Buchungstext.Substring(0, 59);
                                    }
                                    bu.Buchungstext = Buchungstext;
                                    DataRow drVAT = null;
                                    pDictVATToSolsafenKontenMapping.TryGetValue(veranstalterID, out drVAT);
                                    if (drVAT == null)
                                    {
                                        drVAT = dtKontenSolsafen().Rows[0];
                                    }

                                    bu.Gegenkonto_ohne_BU = DebitorenKonto;

                                    bu.Festschreibung = datevsettingsGlobal.datevPropertiesGlobal.Festschreibeinformation.ToString();
                                    if (!PropertiesClass.NutzeSmartConfig)
                                        this.buchungsstapel += bu.getDatensatz();
                                    else
                                        this.buchungsstapel += bu.getDatensatzBAsedOnSmartConfig(buchungsstapelConfig);

                                    this.buchungsstapel += "\r\n";
                                    if (mitEntwertung == true)
                                    {
                                        // Marking the whole record makes the check on
                                        // inBuchhaltungUebertragenKasse above exclude it from
                                        // every later run.
                                        cT.inBuchhaltungUebertragenKasse = true;
                                        if (globaleWerte.Instance().nutzeReplikation)
                                        {
                                            streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblmnCashTermine, replikationsStatus.repStatus.geaendert, cT.repGuid);
                                        }
                                        cT.Save();
                                        try
                                        {
                                            UnitOfWork unitofwork = (UnitOfWork)cT.Session;
                                            unitofwork.CommitChanges();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The header row now goes in front of the headings and booking lines.
            this.buchungsstapel = headerZuUebertragen.getDatensatz() + "\r\n" + this.buchungsstapel;
            // Removes the final "\r\n" left by the last appended line. With no booking lines, the
            // text ends right after the headings.
            this.buchungsstapel = this.buchungsstapel.Substring(0, this.buchungsstapel.Length - 2);
        }

        /// <summary>
        /// Resolves a bank account number to a ledger account. An empty number gives the cash
        /// account for both SKR03 and SKR04. Other numbers are looked up in KontonummernOpos,
        /// falling back to the chart's default bank account. Any other chart yields an empty
        /// string.
        /// </summary>
        private string getBankKonto(string account)
        {
            //for cash not transfered yet
            if (string.IsNullOrEmpty(account))
            {
                if (PropertiesClass.BWLDefinitionKontenrahmen == PropertiesForDatev.KontenRahmenDeutschland.SKR03)
                {
                    return Kontenrahmen.KassenKonto;
                }
                else if (PropertiesClass.BWLDefinitionKontenrahmen == PropertiesForDatev.KontenRahmenDeutschland.SKR04)
                {
                    return Kontenrahmen.KassenKonto;
                }
            }
            else
            {
                // If several entries carry the same bank number, the first one is used.
                CKontonummernOposListe account1 = Kontenrahmen.KontonummernOpos.Where(c1 => c1.KontonummerBank == account).FirstOrDefault();
                if (account1 != null)
                {
                    return account1.KontonummerFiBu;
                }
                else
                {
                    if (PropertiesClass.BWLDefinitionKontenrahmen == PropertiesForDatev.KontenRahmenDeutschland.SKR04)
                    {
                        return Kontenrahmen.BankkontoSKR04;
                    }
                    else if (PropertiesClass.BWLDefinitionKontenrahmen == PropertiesForDatev.KontenRahmenDeutschland.SKR03)
                    {
                        return Kontenrahmen.Bankkonto;
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Picks the revenue account for the main amount of a tariff. An account counts as set only
        /// if it is longer than 3 characters: "840" falls through to the fallback by VAT, "8400" is
        /// used.
        /// </summary>
        private string getErloesKontoHauptbetrag(K3Daten.tblTarifeTeilnehmer tarif)
        {
            string Erlöskonto = string.Empty;
            // When the tariff defers to its course, the course pool's account and VAT are used;
            // without a course, the 19 rate is assumed.
            if (tarif.RefIDToTarif.AsDefinedByCourse)
            {
                if (tarif.GuidIDFromCourse != null)
                {
                    //wenn Kurskonto eingetragen und gefüllt ist
                    tblKursTimelineMainEntry kI = tarif.GuidIDFromCourse;
                    if (kI.KursIDReftblKursPool.ErloeskontoGrundumsatz != null && kI.KursIDReftblKursPool.ErloeskontoGrundumsatz.Length > 3)
                    {
                        Erlöskonto = kI.KursIDReftblKursPool.ErloeskontoGrundumsatz;
                    }
                    else
                    {
                        // The course VAT is passed through vatTranslator with the course's
                        // organizer before choosing the fallback account.
                        string ust = kI.KursIDReftblKursPool.UmsatzsteuerWert.vatTranslator(kI.VeranstalterAdresse).ToString();
                        Erlöskonto = getFallBackErloesKonto(ust);
                    }
                }
                else
                {
                    Erlöskonto = getFallBackErloesKonto("19");
                }
            }
            else
            {
                if (tarif.RefIDToTarif.ErloeskontoGrundumsatz != null && tarif.RefIDToTarif.ErloeskontoGrundumsatz.Length > 3)
                {
                    Erlöskonto = tarif.RefIDToTarif.ErloeskontoGrundumsatz;
                }
                else
                {
                    // Here the tariff's own VAT value is turned into text and matched against "0",
                    // "7" and "19"; any other text gives an empty account.
                    string ust = tarif.RefIDToTarif.UmsatzsteuerWert.ToString();
                    Erlöskonto = getFallBackErloesKonto(ust);
                }
            }
            return Erlöskonto;
        }
        /// <summary>
        /// Fallback revenue account by VAT text from StandardKontorahmen. Unlike
        /// lookUpErlöskontoSKR, the test is for SKR03, and every other chart gets the SKR04
        /// accounts. An unknown rate returns an empty string.
        /// </summary>
        private string getFallBackErloesKonto(string ust)
        {
            string Erloeskonto = string.Empty;
            if (PropertiesClass.BWLDefinitionKontenrahmen == PropertiesForDatev.KontenRahmenDeutschland.SKR03)
            {
                switch (ust)
                {
                    case "0":
                        Erloeskonto = StandardKontorahmen.ErloesKonto0;
                        break;
                    case "7":
                        Erloeskonto = StandardKontorahmen.ErloesKonto7;
                        break;
                    case "19":
                        Erloeskonto = StandardKontorahmen.ErloesKonto19;
                        break;
                }
            }
            else
            {
                switch (ust)
                {
                    case "0":
                        Erloeskonto = StandardKontorahmen.ErloesKonto0SKR04;
                        break;
                    case "7":
                        Erloeskonto = StandardKontorahmen.ErloesKonto7SKR04;
                        break;
                    case "19":
                        Erloeskonto = StandardKontorahmen.ErloesKonto19SKR04;
                        break;
                }
            }
            return Erloeskonto;
        }


        /// <summary>
        /// Plain wrapper around its backing field, with no checks.
        /// </summary>
        public string getFallBackKostenstelle
        {
            get { return this._GetFallBackKostenstelle; }
            set { this._GetFallBackKostenstelle = value; }
        }

        /// <summary>
        /// Plain wrapper around its backing field, with no checks.
        /// </summary>
        public string getFallBackBankKonto
        {
            get
            {
                return _GetFallBackBankKonto;
            }
            set
            {
                _GetFallBackBankKonto = value;
            }
        }

        /// <summary>
        /// Formats with two decimals and no group separators, using the current culture: 1234.5
        /// gives "1234,50" under a German culture and "1234.50" under the invariant culture.
        /// </summary>
        private string getCurVal(decimal Preis)
        {
            return String.Format("{0:F2}", Preis);
        }
    }
}
