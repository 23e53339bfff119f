/*
 * Builds a DATEV booking batch as CRLF-separated text in this.buchungsstapel for one month, and
 * can then mark the booked cash entries as transferred. The period comes either from today's month
 * or from the year and month combo boxes, looked up in the Monate table. That period fills a
 * Header record and bounds two passes over tblCashTermine inside one UnitOfWork. The first pass
 * books uncancelled invoice groups as debit lines and credit-note groups as credit lines, for
 * entries created in the period. The second pass books cancelled entries whose tariff starts in
 * the period, as credit lines tagged Storno. The dictionary groupForSummaryIntAlreadyUsed is
 * shared by both passes: it prevents double booking and lists the entries marked at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using K3Daten;
using DevExpress.Xpo;
using System.Globalization;
using Datenbank.Login;

namespace DatevSchnittstelle
{
    public partial class frmDatevSchnittstelle : DevExpress.XtraEditors.XtraForm
    {


        /// <summary>
        /// Runs the export with per-customer account rules. It works through form fields rather
        /// than a return value: it rebuilds Monate, sets d1, d2, dtUST, termineImZeitraum and
        /// debitorenDict, and leaves the finished text in this.buchungsstapel for the caller to
        /// read. mitEntwertung decides whether the collected cash entries are stamped and saved as
        /// transferred once the whole text exists. A manual period without a year or month ends the
        /// call early, after a message box.
        /// </summary>
        private void createBuchungsstapelWithCustomerOverwriteRules(bool mitEntwertung)
        {
            // These are the inclusive bounds of the export period. The first pass compares
            // dokErstelltAm against them. The second pass compares the tariff FromDate against
            // them and also takes its Belegdatum from the upper bound. WJ_Beginn uses the year of
            // the lower bound when no deviating fiscal year is configured.
            DateTime dateMinThisYear = new DateTime();
            DateTime dateMaxThisYear = new DateTime();
            string maxMonthForExportCur = String.Empty;
            string minMonthForExportCur = String.Empty;
            // The header is filled field by field during the period and settings steps below. It
            // becomes text only at the very end, and only when SmartConfig is off; it is then
            // placed in front of everything else.
            Header buchungsstapelHeader = new Header();
            // Monate is rebuilt on every call, and both branches read its columns by position.
            // Columns 0 and 1 are appended to a year to give the header range. Column 2 is
            // compared with the month text selected in the combo box. Columns 3 and 4 are
            // day-and-month texts that become full dates once a year is added to them.
            Monate = createdtMonate();
            // Current-month mode picks the Monate row by position, using DateTime.Today.Month - 1.
            // The table must therefore hold one row per month in calendar order, starting with
            // January; in March the row at index 2 is used.
            if (this.aktuellerMonat)
            {
                DataRow dr = Monate.Rows[DateTime.Today.Date.Month - 1];
                string aktJahr = DateTime.Today.Date.Year.ToString();
                // d1 and d2 are form fields holding the month row's start and end text joined with
                // a dot and the current year, then parsed as dates. Their parse depends on the
                // text the month row delivers.
                this.d1 = DateTime.Parse(dr[3].ToString() + "." + aktJahr);
                this.d2 = DateTime.Parse(dr[4].ToString() + "." + aktJahr);
                minMonthForExportCur = dr[3].ToString();
                maxMonthForExportCur = dr[4].ToString();

                // In current-month mode the header's end date is today, not the end of the month.
                // It is written as yyyyMMdd with month and day zero-padded, so 5 March 2024
                // becomes 20240305.
                string jahrEnd = DateTime.Today.Date.Year.ToString();
                string monthEnd = DateTime.Today.Date.Month.ToString();
                if (monthEnd.Length == 1)
                {
                    monthEnd = "0" + monthEnd;
                }
                string dayEnd = DateTime.Today.Date.Day.ToString();
                if (dayEnd.Length == 1)
                {
                    dayEnd = "0" + dayEnd;
                }
                string datumEnd = jahrEnd + monthEnd + dayEnd;
                // The batch description uses today's short date with the year and every dot
                // removed. Under a dd.MM.yyyy culture, 15.03.2024 becomes 1503 and the description
                // reads RE 1503 2024. Cultures with other separators leave those separators in the
                // text.
                string displayMonat = DateTime.Today.Date.ToShortDateString();
                displayMonat = displayMonat.Replace(aktJahr, string.Empty).Replace(".", string.Empty);
                // Datum_von joins the current year with column 0 of the month row. Datum_bis takes
                // the padded yyyyMMdd text of today built above.
                buchungsstapelHeader.Datum_von = aktJahr + dr[0].ToString();
                buchungsstapelHeader.Datum_bis = datumEnd;
                buchungsstapelHeader.Bezeichnung = "RE " + displayMonat + " " + aktJahr;

                // The period bounds parse the month row's day-and-month texts again, with the year
                // appended. Convert.ToInt16 turns the year text into a number, which the string
                // concatenation writes back as digits, so 2024 stays 2024.
                dateMinThisYear = DateTime.Parse(minMonthForExportCur + Convert.ToInt16(aktJahr));
                dateMaxThisYear = DateTime.Parse(maxMonthForExportCur + Convert.ToInt16(aktJahr));
            }
            else
            {


                // Manual mode needs both a year and a month. Returning here happens before
                // this.buchungsstapel is cleared, so the text of a previous run stays unchanged,
                // and nothing is queried or marked.
                if (this.cboBuchungsJahre.SelectedItem == null || this.cboBuchungsJahre.SelectedItem.ToString() == String.Empty)
                {
                    MessageBox.Show(TLS_erstBuchungsjahrundmonatwaehlen);
                    return;
                }
                if (this.cboBuchungsMonat.SelectedItem == null || this.cboBuchungsMonat.SelectedItem.ToString() == String.Empty)
                {
                    MessageBox.Show(TLS_Buchungsmonatwaehlen);
                    return;
                }
                // Every month row whose column 2 equals the selected month text sets d1, d2, the
                // bound strings, the header range and the description, which is RE plus the month
                // text plus the year. If several rows match, the last one wins. If none matches,
                // the bound strings stay empty and the header dates stay unset.
                foreach (DataRow dr in Monate.Rows)
                {
                    if (dr[2].ToString() == this.cboBuchungsMonat.SelectedItem.ToString())
                    {
                        this.d1 = DateTime.Parse(dr[3].ToString() + "." + this.cboBuchungsJahre.SelectedItem.ToString());
                        this.d2 = DateTime.Parse(dr[4].ToString() + "." + this.cboBuchungsJahre.SelectedItem.ToString());
                        minMonthForExportCur = dr[3].ToString();
                        maxMonthForExportCur = dr[4].ToString();
                        buchungsstapelHeader.Datum_von = this.cboBuchungsJahre.SelectedItem.ToString() + dr[0].ToString();
                        buchungsstapelHeader.Datum_bis = this.cboBuchungsJahre.SelectedItem.ToString() + dr[1].ToString();
                        buchungsstapelHeader.Bezeichnung = "RE " + dr[2].ToString() + " " + this.cboBuchungsJahre.SelectedItem.ToString();
                    }
                }

                // This parse is the same as in current-month mode but uses the selected year. The
                // two resulting dates drive the filters of both passes.
                dateMinThisYear = DateTime.Parse(minMonthForExportCur + Convert.ToInt16(this.cboBuchungsJahre.SelectedItem.ToString()));
                dateMaxThisYear = DateTime.Parse(maxMonthForExportCur + Convert.ToInt16(this.cboBuchungsJahre.SelectedItem.ToString()));

            }

            // The text is cleared only after validation. From here on it starts with the column
            // title row, and the header record is put in front of it at the end.
            this.buchungsstapel = string.Empty;
            // These header values are fixed: the EXTF format marker, the booking-batch data
            // category and format name, and format version 1. The version number comes from
            // PropertiesClass.
            buchungsstapelHeader.DATEV_Format_KZ = "EXTF";
            buchungsstapelHeader.Versionsnummer = PropertiesClass.DatevVersionsnummer;
            buchungsstapelHeader.Datenkategorie = Header.datenkategorie.Buchungsstapel;
            buchungsstapelHeader.FormatName = Header.Formatname.Buchungsstapel;
            buchungsstapelHeader.FormatVersion = 1;
            // Today's date as yyyyMMdd, with month and day padded to two digits, is the first part
            // of the header's creation stamp.
            var year = DateTime.Today.Year.ToString();
            var monthToday = DateTime.Today.Month.ToString();

            if (monthToday.Length == 1)
            {
                monthToday = "0" + monthToday;
            }
            var dayToday = DateTime.Today.Day.ToString();
            if (dayToday.Length == 1)
            {
                dayToday = "0" + dayToday;
            }
            var datum = year + monthToday + dayToday;
            var time = DateTime.Now.ToShortTimeString();
            datum = datum.Replace(".", string.Empty);
            // The creation stamp is the date, then the long time string with its colons removed,
            // then the constant suffix 237. Under a 24-hour culture, 14:05:09 on 5 March 2024
            // gives 20240305140509237. A culture that adds an AM/PM marker would carry that marker
            // into the stamp.
            time = DateTime.Now.ToLongTimeString();
            time = time.Replace(":", string.Empty);
            var erzeugtAm = datum + time + "237";
            buchungsstapelHeader.Erzeugt_am = erzeugtAm;
            // Importiert stays empty and Herkunft is RE. The consultant and client numbers come
            // unchanged from the stored DATEV settings.
            buchungsstapelHeader.Importiert = string.Empty;
            buchungsstapelHeader.Herkunft = "RE";
            buchungsstapelHeader.Berater = PropertiesClass.BeraterNummer;
            buchungsstapelHeader.Mandant = PropertiesClass.MandantenNummer;
            // The month and day of the fiscal-year start are zero-padded so that they can follow a
            // four-digit year in WJ_Beginn, giving yyyyMMdd.
            var mon = PropertiesClass.BeginnDesGeschaeftsjahres.Month.ToString();
            var tag = PropertiesClass.BeginnDesGeschaeftsjahres.Day.ToString();
            var wj_start = string.Empty;
            if (mon.Length == 1)
            {
                mon = "0" + mon;
            }

            if (tag.Length == 1)
            {

                tag = "0" + tag;
            }

            // pruefDate is the fiscal-year start placed in the current calendar year. Only the
            // deviating-fiscal-year branch below reads it.
            var pruefDate = DateTime.Parse(tag + "." + mon + "." + DateTime.Today.Year.ToString());
            // Without a deviating fiscal year, the start uses the year of the period's lower
            // bound, so a March 2023 export gets 2023 followed by the padded month and day. With a
            // deviating fiscal year, today decides. Take a start of 01.07 and today 15.03.2024:
            // pruefDate 01.07.2024 lies after today, so WJ_Beginn is 20230701. On 15.08.2024 it
            // would be 20240701. In this case the exported period plays no part.
            if (PropertiesClass.nutzeKeinAbweichendesWirtschaftjahr == true)
            {
                wj_start = dateMinThisYear.Year.ToString() + mon + tag;
            }
            else
            {
                if (pruefDate > DateTime.Today)
                {
                    wj_start = (DateTime.Today.AddYears(-1).Year).ToString() + mon + tag;
                }
                else
                {
                    wj_start = DateTime.Today.Year.ToString() + mon + tag;
                }
            }


            buchungsstapelHeader.WJ_Beginn = wj_start;
            buchungsstapelHeader.Sachkontenlaenge = PropertiesClass.Sachkontenlaenge.ToString();
            buchungsstapelHeader.WKZ = "EUR";
            // The column title row comes first in the body. With SmartConfig, the titles are
            // derived from buchungsstapelConfig, the same object that
            // getDatensatzBAsedOnSmartConfig uses for every booking line below.
            if (!PropertiesClass.NutzeSmartConfig)
            {
                this.buchungsstapel = this.buchungsstapel + Buchungsstapel.getUeberschriften() + "\r\n";
            }
            else
            {
                this.buchungsstapel = this.buchungsstapel + Buchungsstapel.getDatensatzHeadersBAsedOnSmartConfig(buchungsstapelConfig) + "\r\n";
            }
            
            // debitorenDict is a form field. It is emptied here and refilled from the database in
            // every run.
            debitorenDict.Clear();
            // This dictionary is keyed by AutoIDCashTermin. Every entry booked in either pass is
            // added here: invoice group members, credit-note group members and cancelled entries.
            // A key that is already present blocks that entry from starting or joining another
            // booking in this run. At the end, the keys are exactly the entries stamped as
            // transferred.
            var groupForSummaryIntAlreadyUsed = new Dictionary<int, tblCashTermine>();
            // The keys of this dictionary drive the second marking loop at the end. That loop sets
            // inBuchhaltungUebertragenKasse rather than inBuchhaltungUebertragen.
            var groupForGutschriftAlreadyUsed = new Dictionary<int, tblCashTermine>();
            // Organizer account rows from dtKontenBonitas are indexed by their VID, so that each
            // booking line finds its organizer's row by VeranstalterAdresseID without scanning. A
            // duplicate VID makes Add throw, which ends the export before any cash entry is read.
            var bonitasDataRowsByID = new Dictionary<int, DataRow>();
            foreach (DataRow konto in this.dtKontenBonitas().Rows)
            {
                bonitasDataRowsByID.Add(Convert.ToInt32(konto["VID"].ToString()), konto);
            }


            // One UnitOfWork serves the debtor index, both cash-entry passes and every course
            // timeline query. It is disposed before the marking step, which loads each entry again
            // by ID through dbLookUp.
            using (UnitOfWork unit = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            {

                // Debtor management records are indexed by the TNID of their linked participant.
                // When several records share a TNID, the first one enumerated is kept and the rest
                // are skipped.
                using (XPCollection<tblDebitorenKreditorenManagement> cashXPCollection = new XPCollection<tblDebitorenKreditorenManagement>(unit))
                {
                    foreach (tblDebitorenKreditorenManagement item in cashXPCollection)
                    {
                        if (!debitorenDict.ContainsKey(item.RefTotblTeilnehmerDeKr.TNID))
                        {
                            debitorenDict.Add(item.RefTotblTeilnehmerDeKr.TNID, item);
                        }
                    }
                }

                // First pass: entries created within the period at dunning level 0. The Where runs
                // in memory over the enumerated collection, and ToList fixes the result. The group
                // loops below scan the whole cashXPCollection, however, so group members created
                // outside the period are booked as well.
                using (XPCollection<tblCashTermine> cashXPCollection = new XPCollection<tblCashTermine>(unit))
                {
                    var cashXPCollectionList = cashXPCollection.Where(cash => cash.dokErstelltAm >= dateMinThisYear && cash.dokErstelltAm <= dateMaxThisYear && cash.Mahnstufe == 0).ToList();
                    // With an organizer selected, only entries whose VeranstalterAdresseID equals
                    // the organizer's TNID are kept. termineImZeitraum is a form field, so it
                    // still holds this sequence after the method returns.
                    if (veranstalter != null)
                    {
                        termineImZeitraum = cashXPCollectionList.Where(c1 => c1.VeranstalterAdresseID == veranstalter.TNID);
                    }
                    else
                    {
                        termineImZeitraum = cashXPCollectionList;
                    }

                    foreach (tblCashTermine cT in termineImZeitraum)
                    {
                        // An entry starts a booking only when it is not yet transferred,
                        // processedSpecialESR is set and docID is above 1. Group members pulled in
                        // by the loops below are not checked against these three conditions.
                        if (!cT.inBuchhaltungUebertragen && cT.processedSpecialESR && cT.docID > 1)
                        {
                            // dtUST collects the tax breakdown of the group being booked. Clearing
                            // it for each starting entry keeps the rows of a previously booked
                            // group out of the next group's lines.
                            this.dtUST.Rows.Clear();

                            // Invoice group: the first unused entry that carries a group number
                            // collects every uncancelled member of its GroupForSummaryInt at
                            // dunning level 0, taken from the whole collection. The group is
                            // therefore booked once, as the sum of its members' tax rows. Each
                            // member is put into the dictionary before its amounts are read, so
                            // later entries of the same group find themselves used and skip this
                            // block.
                            if (!groupForSummaryIntAlreadyUsed.ContainsKey(cT.AutoIDCashTermin) && cT.GroupForSummaryInt > 0)
                            {
                                foreach (tblCashTermine termin in cashXPCollection)
                                {
                                    if (termin.GroupForSummaryInt == cT.GroupForSummaryInt && !termin.entwertet && !groupForSummaryIntAlreadyUsed.ContainsKey(termin.AutoIDCashTermin) && termin.Mahnstufe == 0)
                                    {
                                        groupForSummaryIntAlreadyUsed.Add(termin.AutoIDCashTermin, termin);

                                        // Each member's UmsatzsteuerDetailBetraege text becomes a
                                        // table of net amounts per tax rate. Net amounts get a dot
                                        // in place of the comma and are parsed invariantly, so
                                        // 119,50 becomes 119.50. The UST column is converted with
                                        // the current culture. addRowdtUmsatzsteuer returns the
                                        // table that replaces this.dtUST, and its BruttoBetrag and
                                        // UST columns feed the booking lines.
                                        DataTable nettoUST = K3Daten.Helpers.getdtUmsatzsteuerFromString(termin.UmsatzsteuerDetailBetraege);
                                        foreach (DataRow item in nettoUST.Rows)
                                        {
                                            item["NettoBetrag"] = item["NettoBetrag"].ToString().Replace(",", ".");
                                            decimal netto = Convert.ToDecimal(item["NettoBetrag"].ToString(), CultureInfo.InvariantCulture);
                                            this.dtUST = K3Daten.Helpers.addRowdtUmsatzsteuer(this.dtUST, netto, Convert.ToDecimal(item["UST"].ToString()), true);
                                        }
                                    }
                                }

                                string rechnungsnummer = string.Empty;

                                // Belegfeld1 of the invoice lines is the group number, prefixed
                                // with RE unless EliminiereREMarker is set. Group 4711 gives
                                // RE4711, or just 4711.
                                if (PropertiesClass.EliminiereREMarker)
                                {
                                    rechnungsnummer = cT.GroupForSummaryInt.ToString();
                                }
                                else
                                {
                                    rechnungsnummer = "RE" + cT.GroupForSummaryInt.ToString();
                                }
                                var belegfeld2 = string.Empty;
                                string buchungstext = string.Empty;
                                // belegfeld2 takes the course number after Umlaute and
                                // replaceUnSupportedSigns when the tariff belongs to a course.
                                // Otherwise it takes the tariff description, cut so that the
                                // description plus V and the tariff link ID fit into 12
                                // characters. ID 1234 gives V1234, which leaves at most 7
                                // characters of description.
                                if (cT.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
                                {
                                    string kurs = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer;
                                    kurs = kurs.Umlaute();
                                    kurs = kurs.replaceUnSupportedSigns();
                                    belegfeld2 = kurs;
                                }
                                else
                                {
                                    string tarif = cT.ReferenzTeilnehmerTarif.RefIDToTarif.Description;
                                    tarif = tarif.Umlaute();
                                    tarif = tarif.replaceUnSupportedSigns();
                                    var helpstring = "V" + cT.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();
                                    tarif = tarif.Substring(0, Math.Min(tarif.Length, 12 - helpstring.Length));
                                    belegfeld2 = tarif + helpstring;
                                }

                                // belegfeld1 and belegfeld2Temp receive the value that the
                                // Belegfeld2 setting selects. Branches that find course timeline
                                // rows, and the document-date mode, write belegfeld1. Fallbacks
                                // without timeline rows and the customer number write
                                // belegfeld2Temp. Any exception inside the try is swallowed, and
                                // both values stay as far as they had been set.
                                var belegfeld1 = string.Empty;
                                var belegfeld2Temp = string.Empty;
                                try
                                {

                                    // Month end of the last course day: the latest EndTime among
                                    // the course's timeline rows is moved one month ahead, passed
                                    // to FirstDateOfTheMonth and stepped back one day. Like every
                                    // date in these branches, it is written as day and month, each
                                    // passed through add0IfNeeded, followed by the last two year
                                    // digits, so 2024 gives 24.
                                    if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.EnddatumDerLeistungsperiodeMonat)
                                    {
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        // Count and Max run as separate queries on the same
                                        // XPQuery. The Count test decides between the timeline
                                        // result and the tariff fallback, and it keeps Max from
                                        // running on an empty set.
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumBis = q.Max(x => x.EndTime);
                                            DateTime endDate = zeitdatumBis;
                                            endDate = FirstDateOfTheMonth(endDate.AddMonths(1));
                                            var lastDayOftheMonth = endDate.AddDays(-1);
                                            var jahrEnde = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagEnde = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatEnde = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld1 = tagEnde + monatEnde + jahrEnde;
                                        }
                                        else
                                        {
                                            // Without timeline rows, the tariff's ToDate goes
                                            // through the same month-end step. The result lands in
                                            // belegfeld2Temp, which is exported only when
                                            // belegfeld1 stays empty.
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrAnfang = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatAnfang = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumAnfang)
                                    {
                                        // Course start mode takes the earliest StartTime among the
                                        // course's timeline rows and writes its day, month and
                                        // two-digit year into belegfeld1.
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumVon = q.Min(x => x.StartTime);
                                            var jahrAnfang = zeitdatumVon.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(zeitdatumVon.Day.ToString());
                                            var monatAnfang = add0IfNeeded( zeitdatumVon.Month.ToString());
                                            belegfeld1 = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                        else
                                        {
                                            // The course-start mode's fallback also writes the
                                            // month end of the tariff's ToDate, not a start date,
                                            // into belegfeld2Temp.
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrAnfang = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatAnfang = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumEnde)
                                    {
                                        // Course end mode takes the latest EndTime as it is,
                                        // without the month-end shift of the first mode.
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumBis = q.Max(x => x.EndTime);
                                            var jahrEnde = zeitdatumBis.Year.ToString().Substring(2, 2);
                                            var tagEnde = add0IfNeeded(zeitdatumBis.Day.ToString());
                                            var monatEnde = add0IfNeeded(zeitdatumBis.Month.ToString());
                                            belegfeld1 = tagEnde + monatEnde + jahrEnde;
                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrEnde = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagEnde = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatEnde = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagEnde + monatEnde + jahrEnde;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Belegdatum)
                                    {
                                        // Document-date mode needs no timeline query. It always
                                        // fills belegfeld1 from dokErstelltAm, so it never falls
                                        // back to belegfeld2Temp.
                                        var date = cT.dokErstelltAm;
                                        var jahrAnfang = date.Year.ToString().Substring(2, 2);
                                        var tagAnfang = add0IfNeeded(date.Day.ToString());
                                        var monatAnfang = add0IfNeeded(date.Month.ToString());
                                        belegfeld1 = tagAnfang + monatAnfang + jahrAnfang;
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.BelegdatumNachKursbeginnDatumDesKursesVorKursbeginn)
                                    {
                                        // This mode writes the later of course start and document
                                        // date. A document dated on or after the first course
                                        // start uses dokErstelltAm; an earlier one uses the course
                                        // start. For a course starting 10.04.2024, an invoice of
                                        // 20.03.2024 gives 100424 and one of 15.04.2024 gives
                                        // 150424.
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumVon = q.Min(x => x.StartTime);
                                            if(zeitdatumVon <= cT.dokErstelltAm)
                                            {
                                                var date = cT.dokErstelltAm;
                                                var jahrAnfang = date.Year.ToString().Substring(2, 2);
                                                var tagAnfang = add0IfNeeded(date.Day.ToString());
                                                var monatAnfang = add0IfNeeded(date.Month.ToString());
                                                belegfeld1 = tagAnfang + monatAnfang + jahrAnfang;
                                            }
                                            else
                                            {
                                                var date = zeitdatumVon;
                                                var jahrAnfang = date.Year.ToString().Substring(2, 2);
                                                var tagAnfang = add0IfNeeded(date.Day.ToString());
                                                var monatAnfang = add0IfNeeded(date.Month.ToString());
                                                belegfeld1 = tagAnfang + monatAnfang + jahrAnfang;
                                            }
                                            
                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrAnfang = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatAnfang = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Faelligkeitstermin)
                                    {
                                        // A worked case for the due-date rule described below:
                                        // course start 01.06.2024 with a general period of 14 days
                                        // gives 18.05.2024. A document of 10.05.2024 keeps that
                                        // date, giving 180524. A document of 20.05.2024 instead
                                        // gets 20.05.2024 plus the alternative period.
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumVon = q.Min(x => x.StartTime);
                                            // The due date is the course start minus the general
                                            // due period. It is kept unless it falls before the
                                            // document date; then the due date is the
                                            // document date plus the alternative period.
                                            var faelligkeit = zeitdatumVon.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
                                            DateTime faelligkeitNormalTermin;
                                            if (faelligkeit >= cT.dokErstelltAm)
                                            { 
                                                faelligkeitNormalTermin = zeitdatumVon.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
                                            }
                                            else
                                            {
                                                var date = cT.dokErstelltAm;
                                                faelligkeitNormalTermin = date.AddDays(PropertiesClass.AlternativeFaelligkeitBeiUeberschreitenDerUrspruenglichenFaelligkeitDurchRechnungslegung);
                                            }
                                            var jahrAnfang = faelligkeitNormalTermin.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(faelligkeitNormalTermin.Day.ToString());
                                            var monatAnfang = add0IfNeeded(faelligkeitNormalTermin.Month.ToString());
                                            belegfeld1 = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                        else
                                        {
                                            // Without timeline rows, the due date is the document
                                            // date plus a fixed 30 days, written to
                                            // belegfeld2Temp. A document of 15.03.2024 gives
                                            // 14.04.2024, which is 140424.
                                            var date = cT.dokErstelltAm;
                                            var faelligkeitNormalTermin = date.AddDays(30);
                                            var jahrAnfang = faelligkeitNormalTermin.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(faelligkeitNormalTermin.Day.ToString());
                                            var monatAnfang = add0IfNeeded(faelligkeitNormalTermin.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Kundennummer)
                                    {
                                        // Customer number mode writes the orderer's ZusatzID into
                                        // belegfeld2Temp. With a null Besteller the access throws,
                                        // and the catch leaves belegfeld2Temp empty.
                                        belegfeld2Temp = cT.Besteller.ZusatzID.ToString();
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
                                    {
                                        // In the no-Belegfeld2 mode belegfeld1 is set to empty,
                                        // and the selection below passes that empty value on to
                                        // the file.
                                        belegfeld1 = string.Empty;
                                    }
                                }
                                catch 
                                {
                                    // ignored
                                }


                                var belegfeld2KorrektForExport = string.Empty;
                                // This picks the exported Belegfeld2 value. A non-empty
                                // belegfeld1, or the KeinBelegfeld2 setting, wins; otherwise
                                // belegfeld2Temp is used. A fallback date or a customer number
                                // therefore reaches the file only when no belegfeld1 value was
                                // produced, and KeinBelegfeld2 always exports an empty field.
                                if (!string.IsNullOrEmpty(belegfeld1) || PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
                                {
                                    belegfeld2KorrektForExport = belegfeld1;
                                }
                                else
                                {
                                    belegfeld2KorrektForExport = belegfeld2Temp;
                                }
                                
                                // Belegdatum of the invoice lines is the day and month of
                                // dokErstelltAm of the starting entry, zero-padded and without a
                                // year, so 5 March gives 0503.
                                var belegDatum = string.Empty;
                                if (belegfeld2 == null)
                                {
                                    belegfeld2 = string.Empty;
                                }
                                var day = cT.dokErstelltAm.Day.ToString();
                                if (day.Length == 1)
                                {
                                    day = "0" + day;
                                }
                                var month = cT.dokErstelltAm.Month.ToString();
                                if (month.Length == 1)
                                {
                                    month = "0" + month;
                                }
                                belegDatum = day + month;
                                // The account holder is the orderer when one exists with a
                                // non-zero TNID, and the tariff's participant otherwise. The
                                // holder's display name becomes the booking text. Its
                                // internerMitarbeiter flag chooses the intern or extern1 target
                                // that the organizer-based account lookups receive.
                                var besID = 0;
                                var internTarget = internExtern.extern1;
                                if (cT.Besteller != null && cT.Besteller.TNID != 0)
                                {
                                    buchungstext = cT.Besteller.DisplayName;
                                    besID = cT.Besteller.TNID;
                                    if (cT.Besteller.internerMitarbeiter == true)
                                    {
                                        internTarget = internExtern.intern;
                                    }
                                    else
                                    {
                                        internTarget = internExtern.extern1;
                                    }

                                }
                                else
                                {
                                    buchungstext = cT.ReferenzTeilnehmerTarif
                                        .RefToTeilnehmer.DisplayName;
                                    besID = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                    if (cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.internerMitarbeiter == true)
                                    {
                                        internTarget = internExtern.intern;
                                    }
                                    else
                                    {
                                        internTarget = internExtern.extern1;
                                    }
                                }

                                tblDebitorenKreditorenManagement deki;

                                debitorenDict.TryGetValue(besID, out deki);
                                var debitor = string.Empty;
                                // The debtor account string comes from getDebitorenKonto, applied
                                // to the participant record loaded by besID. It is written as
                                // Konto on every line of this group.
                                debitor = this.getDebitorenKonto(dbLookUp.getTeilnehmerByID(besID));
                                int veranstalterID = cT.VeranstalterAdresseID;
                                
                                // One booking line is written per dtUST row, that is per tax rate
                                // of the group. A group with 7 and 19 percent parts yields two
                                // lines with the same invoice number. Invoice lines post the gross
                                // amount through getCurVal with the debit mark S.
                                foreach (DataRow item in dtUST.Rows)
                                {
                                    var buchung = new Buchungsstapel();
                                    var brutto = Convert.ToDecimal(item["BruttoBetrag"].ToString());
                                    buchung.Umsatz = getCurVal(brutto);
                                    buchung.Soll_haben_Kennzeichen = "S";
                                    buchung.Konto = debitor;
                                    buchung.Belegdatum = belegDatum;
                                    buchung.Belegfeld1 = rechnungsnummer;
                                    if (belegfeld2.Length > 12)
                                    {
                                        belegfeld2 = belegfeld2.Substring(0, 12);
                                    }
                                    // The exported Belegfeld2 is the value picked after the try
                                    // block. The course or tariff text held in belegfeld2 is not
                                    // written into this field.
                                    buchung.Belegfeld2 = belegfeld2KorrektForExport;
                                    // The booking text is cut to 59 characters. Because the local
                                    // variable itself is overwritten, later rows of the same group
                                    // reuse the cut text.
                                    if (buchungstext.Length > 59)
                                    {
                                        buchungstext = buchungstext.Substring(0, 59);
                                    }

                                    // With KursnummerSchreiben, the cash entry's own course
                                    // number, with its hyphens removed, fills KOST2; K-24-07
                                    // becomes K2407.
                                    if (PropertiesClass.KostenstellenFeld2 == PropertiesForDatev.kostenstellen2Nutzung.KursnummerSchreiben)
                                    {
                                        buchung.Kost2_Kostenstelle = cT.Kursnummer.Replace("-", string.Empty);
                                    }
                                    buchung.Buchungstext = buchungstext;
                                    // The organizer account row is taken by VeranstalterAdresseID.
                                    // When no row is indexed under that ID, the first row of
                                    // another dtKontenBonitas call is used instead, and an empty
                                    // table makes Rows[0] throw.
                                    DataRow veranstalterKonto = null;
                                    bonitasDataRowsByID.TryGetValue(veranstalterID, out veranstalterKonto);

                                    if (veranstalterKonto == null)
                                    {

                                        veranstalterKonto = this.dtKontenBonitas().Rows[0];
                                    }
                                    // For invoice lines, counter accounts are looked up only while
                                    // selectedCustomerAccount is null. With a customer account
                                    // selected, none of the lookups below runs for these lines.
                                    // Credit-note and cancellation lines have no such condition.
                                    if (selectedCustomerAccount == null)
                                    {
                                        // There are three sources for the counter account. The
                                        // chart-of-accounts path looks it up by the tax rate text.
                                        // The product path parses the rate invariantly after
                                        // replacing the comma, so 19,00 becomes 19.00. The
                                        // organizer path uses the account row and the intern or
                                        // extern target, and only this path also sets a cost
                                        // center.
                                        if (Kontenrahmen.nutzeKontenrahmenErlöskonten)
                                        {
                                           buchung.Gegenkonto_ohne_BU = this.lookUpErlöskontoSKR(item["UST"].ToString());
                                        }
                                        else
                                        {
                                            if (Kontenrahmen.ErlöskontenQuelle == CKontenRahmen.erloeskontenSource.FromProducts)
                                            {
                                                string s = item["UST"].ToString().Replace(",", ".");
                                                decimal decTax = Convert.ToDecimal(s, CultureInfo.InvariantCulture);
                                                this.lookUpErlöskonto(buchung, cT.ReferenzTeilnehmerTarif, cT, decTax);
                                            }
                                            else
                                            {
                                                this.lookUpErlöskonto(internTarget, buchung, veranstalterKonto, item["UST"].ToString());
                                                this.lookUpKostenstelle(internTarget, buchung, veranstalterKonto, item["UST"].ToString());
                                            }
                                        }
                                    }

                               
                                    // Each line ends with CRLF and is appended to the field.
                                    // Without SmartConfig the fixed record layout of getDatensatz
                                    // is used; with it, the fields come from buchungsstapelConfig.
                                    if (!PropertiesClass.NutzeSmartConfig)
                                    {
                                        this.buchungsstapel = this.buchungsstapel + buchung.getDatensatz() + "\r\n";
                                    }
                                    else
                                    {
                                        this.buchungsstapel = this.buchungsstapel + buchung.getDatensatzBAsedOnSmartConfig(buchungsstapelConfig) + "\r\n";
                                    }

                                }
                                

                              
                            }

                            // Uses the same dictionary as the invoice groups, so an entry already
                            // booked as part of an invoice group is not booked again as a credit
                            // note. Members are not filtered by entwertet or Mahnstufe. A member
                            // already in the dictionary is skipped.
                            if (!groupForSummaryIntAlreadyUsed.ContainsKey(cT.AutoIDCashTermin) && cT.GroupForGutschrift > 0)
                            {
                                // Credit-note members are gathered from the whole collection by
                                // GroupForGutschrift. Their tax rows are summed into dtUST in the
                                // same way as invoice members, with the comma-to-dot conversion of
                                // the net amount.
                                foreach (tblCashTermine termin in cashXPCollection)
                                {
                                    if (termin.GroupForGutschrift == cT.GroupForGutschrift && !groupForSummaryIntAlreadyUsed.ContainsKey(termin.AutoIDCashTermin))
                                    {
                                        groupForSummaryIntAlreadyUsed.Add(termin.AutoIDCashTermin, termin);

                                        DataTable nettoUST = K3Daten.Helpers.getdtUmsatzsteuerFromString(termin.UmsatzsteuerDetailBetraege);
                                        foreach (DataRow item in nettoUST.Rows)
                                        {
                                            item["NettoBetrag"] = item["NettoBetrag"].ToString().Replace(",", ".");
                                            decimal netto = Convert.ToDecimal(item["NettoBetrag"].ToString(), CultureInfo.InvariantCulture);
                                            this.dtUST = K3Daten.Helpers.addRowdtUmsatzsteuer(this.dtUST, netto, Convert.ToDecimal(item["UST"].ToString()), true);
                                        }
                                    }
                                }
                                // Credit-note lines use GU plus the group number as Belegfeld1,
                                // for example GU815. EliminiereREMarker has no effect on this
                                // prefix.
                                var belegfeld1 = "GU" + cT.GroupForGutschrift.ToString();

                                var belegfeld2 = string.Empty;
                                string buchungstext = string.Empty;

                                // The course or tariff text follows the same 12-character rule as
                                // for invoice groups.
                                if (cT.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
                                {
                                    string kurs = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer; 
                                    kurs = kurs.Umlaute();
                                    kurs = kurs.replaceUnSupportedSigns();  
                                    belegfeld2 = kurs;
                                }
                                else
                                {

                                    string tarif = cT.ReferenzTeilnehmerTarif.RefIDToTarif.Description;
                                    tarif = tarif.Umlaute();
                                    tarif = tarif.replaceUnSupportedSigns();
                                    var helpstring = "V" + cT.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();
                                    tarif = tarif.Substring(0, Math.Min(tarif.Length, 12 - helpstring.Length));
                                    belegfeld2 = tarif + helpstring;

                                }

                                // Belegdatum again comes from dokErstelltAm of the entry that
                                // opened the group, as day and month only.
                                var belegDatum = string.Empty;
                                if (belegfeld2 == null)
                                {
                                    belegfeld2 = string.Empty;
                                }
                                var day = cT.dokErstelltAm.Day.ToString();
                                if (day.Length == 1)
                                {
                                    day = "0" + day;
                                }
                                var month = cT.dokErstelltAm.Month.ToString();
                                if (month.Length == 1)
                                {
                                    month = "0" + month;
                                }

                                belegDatum = day + month;
                                // The account holder and the intern or extern target are chosen by
                                // the same rule as in the invoice block.
                                var besID = 0;
                                var internTarget = internExtern.extern1;
                                if (cT.Besteller != null && cT.Besteller.TNID != 0)
                                {
                                    buchungstext = cT.Besteller.DisplayName;
                                    besID = cT.Besteller.TNID;
                                    if (cT.Besteller.internerMitarbeiter == true)
                                    {
                                        internTarget = internExtern.intern;
                                    }else
                                    {
                                        internTarget = internExtern.extern1;
                                    }
                                    
                                }
                                else
                                {
                                    buchungstext = cT.ReferenzTeilnehmerTarif
                                        .RefToTeilnehmer.DisplayName;
                                    besID = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                    if(cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.internerMitarbeiter == true)
                                    {
                                        internTarget = internExtern.intern;
                                    }
                                    else
                                    {
                                        internTarget = internExtern.extern1;
                                    }
                                }


                                var debitor = string.Empty;
                                // The debtor account for the credit-note lines comes from the same
                                // holder rule, before the date value is computed.
                                debitor = this.getDebitorenKonto(dbLookUp.getTeilnehmerByID(besID));
                                int veranstalterID = cT.VeranstalterAdresseID;
                                // The date value goes into belegfeld1Help because belegfeld1
                                // already holds the GU number. Apart from that target, the
                                // branches below compute exactly what the invoice block computes.
                                var belegfeld1Help = string.Empty;
                                var belegfeld2Temp = string.Empty;
                                try
                                {
                                    // This is the month end of the last course day, as in the
                                    // invoice block; it is stored in belegfeld1Help when timeline
                                    // rows exist.
                                    if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.EnddatumDerLeistungsperiodeMonat)
                                    {
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumBis = q.Max(x => x.EndTime);
                                            DateTime endDate = zeitdatumBis;
                                            endDate = FirstDateOfTheMonth(endDate.AddMonths(1));
                                            var lastDayOftheMonth = endDate.AddDays(-1);
                                            var jahrEnde = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagEnde = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatEnde = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld1Help = tagEnde + monatEnde + jahrEnde;
                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrAnfang = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatAnfang = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumAnfang)
                                    {
                                        // The course start is the earliest StartTime among the
                                        // timeline rows of the tariff's course.
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumVon = q.Min(x => x.StartTime);
                                            var jahrAnfang = zeitdatumVon.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(zeitdatumVon.Day.ToString());
                                            var monatAnfang = add0IfNeeded(zeitdatumVon.Month.ToString());
                                            belegfeld1Help = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrAnfang = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatAnfang = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumEnde)
                                    {
                                        // The course end is written unshifted, taken from the
                                        // latest EndTime among the course's timeline rows.
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumBis = q.Max(x => x.EndTime);
                                            var jahrEnde = zeitdatumBis.Year.ToString().Substring(2, 2);
                                            var tagEnde = add0IfNeeded(zeitdatumBis.Day.ToString());
                                            var monatEnde = add0IfNeeded(zeitdatumBis.Month.ToString());
                                            belegfeld1Help = tagEnde + monatEnde + jahrEnde;
                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrEnde = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagEnde = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatEnde = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagEnde + monatEnde + jahrEnde;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Belegdatum)
                                    {
                                        // The document date of the credit note's opening entry
                                        // goes straight into belegfeld1Help.
                                        var date = cT.dokErstelltAm;
                                        var jahrAnfang = date.Year.ToString().Substring(2, 2);
                                        var tagAnfang = add0IfNeeded(date.Day.ToString());
                                        var monatAnfang = add0IfNeeded(date.Month.ToString());
                                        belegfeld1Help = tagAnfang + monatAnfang + jahrAnfang;
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.BelegdatumNachKursbeginnDatumDesKursesVorKursbeginn)
                                    {
                                        // The later of course start and document date is chosen,
                                        // by the same comparison as for invoices.
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumVon = q.Min(x => x.StartTime);
                                            if (zeitdatumVon <= cT.dokErstelltAm)
                                            {
                                                var date = cT.dokErstelltAm;
                                                var jahrAnfang = date.Year.ToString().Substring(2, 2);
                                                var tagAnfang = add0IfNeeded(date.Day.ToString());
                                                var monatAnfang = add0IfNeeded(date.Month.ToString());
                                                belegfeld1Help = tagAnfang + monatAnfang + jahrAnfang;
                                            }
                                            else
                                            {
                                                var date = zeitdatumVon;
                                                var jahrAnfang = date.Year.ToString().Substring(2, 2);
                                                var tagAnfang = add0IfNeeded(date.Day.ToString());
                                                var monatAnfang = add0IfNeeded(date.Month.ToString());
                                                belegfeld1Help = tagAnfang + monatAnfang + jahrAnfang;
                                            }

                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrAnfang = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatAnfang = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Faelligkeitstermin)
                                    {
                                        // Due date for credit notes: the course start minus the
                                        // general period, or the document date plus the
                                        // alternative period when that date would fall before the
                                        // document.
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumVon = q.Min(x => x.StartTime);
                                            var faelligkeit = zeitdatumVon.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
                                            DateTime faelligkeitNormalTermin;
                                            if (faelligkeit >= cT.dokErstelltAm)
                                            {
                                                faelligkeitNormalTermin = zeitdatumVon.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
                                            }
                                            else
                                            {
                                                var date = cT.dokErstelltAm;
                                                faelligkeitNormalTermin = date.AddDays(PropertiesClass.AlternativeFaelligkeitBeiUeberschreitenDerUrspruenglichenFaelligkeitDurchRechnungslegung);
                                            }
                                            var jahrAnfang = faelligkeitNormalTermin.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(faelligkeitNormalTermin.Day.ToString());
                                            var monatAnfang = add0IfNeeded(faelligkeitNormalTermin.Month.ToString());
                                            belegfeld1Help = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                        else
                                        {
                                            // The fallback is 30 days after the document date,
                                            // written into belegfeld2Temp.
                                            var date = cT.dokErstelltAm;
                                            var faelligkeitNormalTermin = date.AddDays(30);
                                            var jahrAnfang = faelligkeitNormalTermin.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(faelligkeitNormalTermin.Day.ToString());
                                            var monatAnfang = add0IfNeeded(faelligkeitNormalTermin.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Kundennummer)
                                    {
                                        // The orderer's ZusatzID is read here as well. With a null
                                        // Besteller the catch leaves belegfeld2Temp empty.
                                        belegfeld2Temp = cT.Besteller.ZusatzID.ToString();
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
                                    {
                                        belegfeld1Help = string.Empty;
                                    }
                                }
                                catch
                                {
                                    // ignored
                                }

                                // The same choice as before is made between belegfeld1Help and
                                // belegfeld2Temp, with KeinBelegfeld2 forcing the empty
                                // belegfeld1Help.
                                var belegfeld2KorrektForExport = string.Empty;
                                if (!string.IsNullOrEmpty(belegfeld1Help) || PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
                                {
                                    belegfeld2KorrektForExport = belegfeld1Help;
                                }
                                else
                                {
                                    belegfeld2KorrektForExport = belegfeld2Temp;
                                }

                                // Credit-note lines post the gross amount with H on the debtor
                                // account, one line per tax rate, carrying the GU number and the
                                // chosen Belegfeld2 value.
                                foreach (DataRow item in dtUST.Rows)
                                {
                                    var buchung = new Buchungsstapel();
                                    var brutto = Convert.ToDecimal(item["BruttoBetrag"].ToString());
                                    buchung.Umsatz = getCurVal(brutto);
                                    buchung.Soll_haben_Kennzeichen = "H";
                                    buchung.Konto = debitor;
                                    buchung.Belegdatum = belegDatum;
                                    buchung.Belegfeld1 = belegfeld1;
                                    if (belegfeld2.Length > 12)
                                    {
                                        belegfeld2 = belegfeld2.Substring(0, 12);
                                    }
                                    buchung.Belegfeld2 = belegfeld2KorrektForExport;
                                    if (buchungstext.Length > 59)
                                    {
                                        buchungstext = buchungstext.Substring(0, 59);
                                    }

                                    buchung.Buchungstext = buchungstext;
                                    if (PropertiesClass.KostenstellenFeld2 == PropertiesForDatev.kostenstellen2Nutzung.KursnummerSchreiben)
                                    {
                                        buchung.Kost2_Kostenstelle = cT.Kursnummer.Replace("-", string.Empty);
                                    }

                                    DataRow veranstalterKonto = null;
                                    bonitasDataRowsByID.TryGetValue(veranstalterID, out veranstalterKonto);

                                    if (veranstalterKonto == null)
                                    {

                                        veranstalterKonto = this.dtKontenBonitas().Rows[0];
                                    }
                                    // Unlike invoice lines, credit-note lines always run a
                                    // counter-account lookup, whatever selectedCustomerAccount
                                    // holds.
                                    if (Kontenrahmen.nutzeKontenrahmenErlöskonten)
                                    {
                                        buchung.Gegenkonto_ohne_BU = this.lookUpErlöskontoSKR(item["UST"].ToString());
                                    }
                                    else
                                    {
                                        if (Kontenrahmen.ErlöskontenQuelle == CKontenRahmen.erloeskontenSource.FromProducts)
                                        {
                                            string s = item["UST"].ToString().Replace(",", ".");
                                            decimal decTax = Convert.ToDecimal(s, CultureInfo.InvariantCulture);
                                            this.lookUpErlöskonto(buchung, cT.ReferenzTeilnehmerTarif, cT, decTax);
                                        }
                                        else
                                        {
                                            this.lookUpErlöskonto(internTarget, buchung, veranstalterKonto, item["UST"].ToString());
                                            this.lookUpKostenstelle(internTarget, buchung, veranstalterKonto, item["UST"].ToString());
                                        }
                                    }
                                        

                                    // Credit-note lines are serialized like invoice lines, with or
                                    // without SmartConfig.
                                    if (PropertiesClass.NutzeSmartConfig == false)
                                    {
                                        this.buchungsstapel = this.buchungsstapel + buchung.getDatensatz() + "\r\n";
                                    }
                                    else
                                    {
                                        this.buchungsstapel = this.buchungsstapel + buchung.getDatensatzBAsedOnSmartConfig(buchungsstapelConfig) + "\r\n";
                                    }
                                }
                                


                            }

                        }
                    }
                }

                // Second pass, over a new collection on the same unit: cancelled entries not yet
                // transferred whose tariff FromDate lies within the period bounds. dokErstelltAm,
                // Mahnstufe, processedSpecialESR and docID are not tested here.
                using (XPCollection<tblCashTermine> cashXPCollection = new XPCollection<tblCashTermine>(unit))
                {
                    // With an organizer selected, entries are matched by comparing the
                    // VeranstalterAdresse object with it, whereas the first pass compares the ID
                    // with the organizer's TNID.
                    if (veranstalter == null)
                    {
                        termineImZeitraum = cashXPCollection.Where(cash => 
                        cash.entwertet && !cash.inBuchhaltungUebertragen 
                        && cash.ReferenzTeilnehmerTarif.FromDate >= dateMinThisYear
                        && cash.ReferenzTeilnehmerTarif.FromDate <= dateMaxThisYear);
                    }
                    else
                    {
                        
                        termineImZeitraum = cashXPCollection.Where(cash => cash.entwertet && 
                        !cash.inBuchhaltungUebertragen 
                        && cash.VeranstalterAdresse == veranstalter 
                        && cash.ReferenzTeilnehmerTarif.FromDate >= dateMinThisYear
                        && cash.ReferenzTeilnehmerTarif.FromDate <= dateMaxThisYear);
                    }
                    if (veranstalter != null)
                    {
                        termineImZeitraum = termineImZeitraum.Where(c1 => c1.VeranstalterAdresse == veranstalter);
                    }

                    foreach (tblCashTermine cT in termineImZeitraum)
                    {
                        
                        if (!cT.inBuchhaltungUebertragen)
                        {
                            // dtUST is emptied for each cancelled entry before its own tax rows
                            // are added.
                            this.dtUST.Rows.Clear();

                            // Cancellation of an invoice: only this entry is added to the
                            // dictionary and only its own tax rows are booked, not the rest of its
                            // summary group. An entry already in the dictionary, from the first
                            // pass or from earlier in this pass, is skipped.
                            if (!groupForSummaryIntAlreadyUsed.ContainsKey(cT.AutoIDCashTermin) && cT.GroupForSummaryInt > 0)
                            {
                                groupForSummaryIntAlreadyUsed.Add(cT.AutoIDCashTermin, cT);

                                DataTable nettoUST = K3Daten.Helpers.getdtUmsatzsteuerFromString(cT.UmsatzsteuerDetailBetraege);
                                foreach (DataRow item in nettoUST.Rows)
                                {
                                    item["NettoBetrag"] = item["NettoBetrag"].ToString().Replace(",", ".");
                                    decimal netto = Convert.ToDecimal(item["NettoBetrag"].ToString(), CultureInfo.InvariantCulture);
                                    this.dtUST = K3Daten.Helpers.addRowdtUmsatzsteuer(this.dtUST, netto, Convert.ToDecimal(item["UST"].ToString()), true);
                                }
                                // The cancellation carries the invoice number built by the same
                                // rule as in the first pass, for example RE4711, or 4711 with
                                // EliminiereREMarker.
                                string rechnungsnummer = string.Empty;
                                if (PropertiesClass.EliminiereREMarker)
                                {
                                    rechnungsnummer = cT.GroupForSummaryInt.ToString();
                                }
                                else
                                {
                                    rechnungsnummer = "RE" + cT.GroupForSummaryInt.ToString();
                                }
                                var belegfeld2 = string.Empty;
                                string buchungstext = string.Empty;
                                if (cT.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
                                {
                                    string kurs = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer;
                                    kurs = kurs.Umlaute();
                                    kurs = kurs.replaceUnSupportedSigns();
                                    belegfeld2 = kurs;
                                }
                                else
                                {
                                    string tarif = cT.ReferenzTeilnehmerTarif.RefIDToTarif.Description;
                                    tarif = tarif.Umlaute();
                                    tarif = tarif.replaceUnSupportedSigns();
                                    var helpstring = "V" + cT.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();
                                    tarif = tarif.Substring(0, Math.Min(tarif.Length, 12 - helpstring.Length));
                                    belegfeld2 = tarif + helpstring;
                                }
                                
                                // The Belegfeld2 value is chosen exactly as in the first pass,
                                // from this entry's document date and its course timeline.
                                var belegfeld1 = string.Empty;
                                var belegfeld2Temp = string.Empty;
                                try
                                {

                                    if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.EnddatumDerLeistungsperiodeMonat)
                                    {
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumBis = q.Max(x => x.EndTime);
                                            DateTime endDate = zeitdatumBis;
                                            endDate = FirstDateOfTheMonth(endDate.AddMonths(1));
                                            var lastDayOftheMonth = endDate.AddDays(-1);
                                            var jahrEnde = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagEnde = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatEnde = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld1 = tagEnde + monatEnde + jahrEnde;
                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrAnfang = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatAnfang = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumAnfang)
                                    {
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumVon = q.Min(x => x.StartTime);
                                            var jahrAnfang = zeitdatumVon.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(zeitdatumVon.Day.ToString());
                                            var monatAnfang = add0IfNeeded(zeitdatumVon.Month.ToString());
                                            belegfeld1 = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrAnfang = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatAnfang = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumEnde)
                                    {
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumBis = q.Max(x => x.EndTime);
                                            var jahrEnde = zeitdatumBis.Year.ToString().Substring(2, 2);
                                            var tagEnde = add0IfNeeded(zeitdatumBis.Day.ToString());
                                            var monatEnde = add0IfNeeded(zeitdatumBis.Month.ToString());
                                            belegfeld1 = tagEnde + monatEnde + jahrEnde;
                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrEnde = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagEnde = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatEnde = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagEnde + monatEnde + jahrEnde;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Belegdatum)
                                    {
                                        var date = cT.dokErstelltAm;
                                        var jahrAnfang = date.Year.ToString().Substring(2, 2);
                                        var tagAnfang = add0IfNeeded(date.Day.ToString());
                                        var monatAnfang = add0IfNeeded(date.Month.ToString());
                                        belegfeld1 = tagAnfang + monatAnfang + jahrAnfang;
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.BelegdatumNachKursbeginnDatumDesKursesVorKursbeginn)
                                    {
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumVon = q.Min(x => x.StartTime);
                                            if (zeitdatumVon <= cT.dokErstelltAm)
                                            {
                                                var date = cT.dokErstelltAm;
                                                var jahrAnfang = date.Year.ToString().Substring(2, 2);
                                                var tagAnfang = add0IfNeeded(date.Day.ToString());
                                                var monatAnfang = add0IfNeeded(date.Month.ToString());
                                                belegfeld1 = tagAnfang + monatAnfang + jahrAnfang;
                                            }
                                            else
                                            {
                                                var date = zeitdatumVon;
                                                var jahrAnfang = date.Year.ToString().Substring(2, 2);
                                                var tagAnfang = add0IfNeeded(date.Day.ToString());
                                                var monatAnfang = add0IfNeeded(date.Month.ToString());
                                                belegfeld1 = tagAnfang + monatAnfang + jahrAnfang;
                                            }

                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrAnfang = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatAnfang = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Faelligkeitstermin)
                                    {
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumVon = q.Min(x => x.StartTime);
                                            var faelligkeit = zeitdatumVon.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
                                            DateTime faelligkeitNormalTermin;
                                            if (faelligkeit >= cT.dokErstelltAm)
                                            {
                                                faelligkeitNormalTermin = zeitdatumVon.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
                                            }
                                            else
                                            {
                                                var date = cT.dokErstelltAm;
                                                faelligkeitNormalTermin = date.AddDays(PropertiesClass.AlternativeFaelligkeitBeiUeberschreitenDerUrspruenglichenFaelligkeitDurchRechnungslegung);
                                            }
                                            var jahrAnfang = faelligkeitNormalTermin.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(faelligkeitNormalTermin.Day.ToString());
                                            var monatAnfang = add0IfNeeded(faelligkeitNormalTermin.Month.ToString());
                                            belegfeld1 = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                        else
                                        {
                                            var date = cT.dokErstelltAm;
                                            var faelligkeitNormalTermin = date.AddDays(30);
                                            var jahrAnfang = faelligkeitNormalTermin.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(faelligkeitNormalTermin.Day.ToString());
                                            var monatAnfang = add0IfNeeded(faelligkeitNormalTermin.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Kundennummer)
                                    {
                                        belegfeld2Temp = cT.Besteller.ZusatzID.ToString();
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
                                    {
                                        belegfeld1 = string.Empty;
                                    }
                                }
                                catch
                                {
                                    // ignored
                                }

                                var belegfeld2KorrektForExport = string.Empty;
                                if (!string.IsNullOrEmpty(belegfeld1) || PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
                                {
                                    belegfeld2KorrektForExport = belegfeld1;
                                }
                                else
                                {
                                    belegfeld2KorrektForExport = belegfeld2Temp;
                                }
                                

                                var belegDatum = string.Empty;
                                if (belegfeld2 == null)
                                {
                                    belegfeld2 = string.Empty;
                                }
                                // Cancellation lines are dated at the upper bound of the export
                                // period, not at the document date. A bound of 31.03.2024 gives
                                // 3103.
                                var day = dateMaxThisYear.Day.ToString();
                                if (day.Length == 1)
                                {
                                    day = "0" + day;
                                }
                                var month = dateMaxThisYear.Month.ToString();
                                if (month.Length == 1)
                                {
                                    month = "0" + month;
                                }
                                belegDatum = day + month;
                                var besID = 0;
                                var internTarget = internExtern.extern1;
                                // The holder rule is unchanged. The booking text and the debtor
                                // account follow the orderer or, failing that, the participant.
                                if (cT.Besteller != null && cT.Besteller.TNID != 0)
                                {
                                    buchungstext = cT.Besteller.DisplayName;
                                    besID = cT.Besteller.TNID;
                                    if (cT.Besteller.internerMitarbeiter == true)
                                    {
                                        internTarget = internExtern.intern;
                                    }
                                    else
                                    {
                                        internTarget = internExtern.extern1;
                                    }

                                }
                                else
                                {
                                    buchungstext = cT.ReferenzTeilnehmerTarif
                                        .RefToTeilnehmer.DisplayName;
                                    besID = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                    if (cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.internerMitarbeiter == true)
                                    {
                                        internTarget = internExtern.intern;
                                    }
                                    else
                                    {
                                        internTarget = internExtern.extern1;
                                    }
                                }

                                var debitor = string.Empty;
                                debitor = this.getDebitorenKonto(dbLookUp.getTeilnehmerByID(besID));
                                int veranstalterID = cT.VeranstalterAdresseID;

                                // Cancellation lines post with H on the debtor account, one per
                                // tax rate, and keep the invoice number as Belegfeld1.
                                foreach (DataRow item in this.dtUST.Rows)
                                {
                                    var buchung = new Buchungsstapel();
                                    var brutto = Convert.ToDecimal(item["BruttoBetrag"].ToString());
                                    buchung.Umsatz = getCurVal(brutto);
                                    buchung.Soll_haben_Kennzeichen = "H";
                                    buchung.Konto = debitor;
                                    buchung.Belegdatum = belegDatum;
                                    buchung.Belegfeld1 = rechnungsnummer;
                                    if (belegfeld2.Length > 12)
                                    {
                                        belegfeld2 = belegfeld2.Substring(0, 12);
                                    }
                                    buchung.Belegfeld2 = belegfeld2KorrektForExport;
                                    if (buchungstext.Length > 59)
                                    {
                                        buchungstext = buchungstext.Substring(0, 59);
                                    }
                                    if (PropertiesClass.KostenstellenFeld2 == PropertiesForDatev.kostenstellen2Nutzung.KursnummerSchreiben)
                                    {
                                        buchung.Kost2_Kostenstelle = cT.Kursnummer.Replace("-", string.Empty);
                                    }
                                    buchung.Buchungstext = buchungstext;
                                    
                                    // The organizer row and its first-row fallback work as in the
                                    // first pass.
                                    DataRow veranstalterKonto = null;
                                    bonitasDataRowsByID.TryGetValue(veranstalterID, out veranstalterKonto);

                                    if (veranstalterKonto == null)
                                    {

                                        veranstalterKonto = this.dtKontenBonitas().Rows[0];
                                    }
                                    // Cancellation lines, like credit notes, always run a
                                    // counter-account lookup.
                                    if (Kontenrahmen.nutzeKontenrahmenErlöskonten)
                                    {
                                        buchung.Gegenkonto_ohne_BU = this.lookUpErlöskontoSKR(item["UST"].ToString());
                                    }
                                    else
                                    {
                                        if (Kontenrahmen.ErlöskontenQuelle == CKontenRahmen.erloeskontenSource.FromProducts)
                                        {
                                            string s = item["UST"].ToString().Replace(",", ".");
                                            decimal decTax = Convert.ToDecimal(s, CultureInfo.InvariantCulture);
                                            this.lookUpErlöskonto(buchung, cT.ReferenzTeilnehmerTarif, cT, decTax);
                                        }
                                        else
                                        {
                                            this.lookUpErlöskonto(internTarget, buchung, veranstalterKonto, item["UST"].ToString());
                                            this.lookUpKostenstelle(internTarget, buchung, veranstalterKonto, item["UST"].ToString());
                                        }
                                    }
                                        
                                    // Additional information type 1 marks the line as Storno. Its
                                    // content is BuchungsvermerkLong, or the entry's
                                    // AutoIDCashTermin when that note is null or empty, for
                                    // example 5120.
                                    buchung.Zusatzinformation_Art1 = "Storno";
                                    if (string.IsNullOrEmpty(cT.BuchungsvermerkLong))
                                    {
                                        buchung.Zusatzinformation_Inhalt1 = cT.AutoIDCashTermin.ToString();
                                    }
                                    else
                                    {
                                        buchung.Zusatzinformation_Inhalt1 = cT.BuchungsvermerkLong;
                                    }
                                    if (PropertiesClass.NutzeSmartConfig == false)
                                    {
                                        this.buchungsstapel = this.buchungsstapel + buchung.getDatensatz() + "\r\n";
                                    }
                                    else
                                    {
                                        this.buchungsstapel = this.buchungsstapel + buchung.getDatensatzBAsedOnSmartConfig(buchungsstapelConfig) + "\r\n";
                                    }
                                }
                            }

                            // Cancelled credit note: members are gathered by GroupForGutschrift
                            // from this pass's collection, which includes cancelled and
                            // uncancelled entries alike. An entry that just booked as an invoice
                            // cancellation is already in the dictionary and does not reach this
                            // block.
                            if (!groupForSummaryIntAlreadyUsed.ContainsKey(cT.AutoIDCashTermin) && cT.GroupForGutschrift > 0)
                            {
                                foreach (tblCashTermine termin in cashXPCollection)
                                {
                                    if (termin.GroupForGutschrift == cT.GroupForGutschrift && !groupForSummaryIntAlreadyUsed.ContainsKey(termin.AutoIDCashTermin))
                                    {
                                        groupForSummaryIntAlreadyUsed.Add(termin.AutoIDCashTermin, termin);

                                        DataTable nettoUST = K3Daten.Helpers.getdtUmsatzsteuerFromString(termin.UmsatzsteuerDetailBetraege);
                                        foreach (DataRow item in nettoUST.Rows)
                                        {
                                            item["NettoBetrag"] = item["NettoBetrag"].ToString().Replace(",", ".");
                                            decimal netto = Convert.ToDecimal(item["NettoBetrag"].ToString(), CultureInfo.InvariantCulture);
                                            this.dtUST = K3Daten.Helpers.addRowdtUmsatzsteuer(this.dtUST, netto, Convert.ToDecimal(item["UST"].ToString()), true);
                                        }
                                    }
                                }
                                // The GU number identifies the credit-note group in Belegfeld1, as
                                // it does in the first pass.
                                var belegfeld1 = "GU" + cT.GroupForGutschrift.ToString();

                                var belegfeld2 = string.Empty;
                                string buchungstext = string.Empty;
                                if (cT.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
                                {
                                    string kurs = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer;
                                    kurs = kurs.Umlaute();
                                    kurs = kurs.replaceUnSupportedSigns();
                                    belegfeld2 = kurs;
                                }
                                else
                                {

                                    string tarif = cT.ReferenzTeilnehmerTarif.RefIDToTarif.Description;
                                    tarif = tarif.Umlaute();
                                    tarif = tarif.replaceUnSupportedSigns();
                                    var helpstring = "V" + cT.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();
                                    tarif = tarif.Substring(0, Math.Min(tarif.Length, 12 - helpstring.Length));
                                    belegfeld2 = tarif + helpstring;
                                }

                                var belegDatum = string.Empty;
                                if (belegfeld2 == null)
                                {
                                    belegfeld2 = string.Empty;
                                }
                                // As with invoice cancellations, the Belegdatum is the day and
                                // month of the period's upper bound.
                                var day = dateMaxThisYear.Day.ToString();
                                if (day.Length == 1)
                                {
                                    day = "0" + day;
                                }
                                var month = dateMaxThisYear.Month.ToString();
                                if (month.Length == 1)
                                {
                                    month = "0" + month;
                                }

                                belegDatum = day + month;
                                var besID = 0;
                                var internTarget = internExtern.extern1;
                                if (cT.Besteller != null && cT.Besteller.TNID != 0)
                                {
                                    buchungstext = cT.Besteller.DisplayName;
                                    besID = cT.Besteller.TNID;
                                    if (cT.Besteller.internerMitarbeiter == true)
                                    {
                                        internTarget = internExtern.intern;
                                    }
                                    else
                                    {
                                        internTarget = internExtern.extern1;
                                    }

                                }
                                else
                                {
                                    buchungstext = cT.ReferenzTeilnehmerTarif
                                        .RefToTeilnehmer.DisplayName;
                                    besID = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                    if (cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.internerMitarbeiter == true)
                                    {
                                        internTarget = internExtern.intern;
                                    }
                                    else
                                    {
                                        internTarget = internExtern.extern1;
                                    }
                                }

                                var debitor = string.Empty;
                                debitor = this.getDebitorenKonto(dbLookUp.getTeilnehmerByID(besID));
                                int veranstalterID = cT.VeranstalterAdresseID;

                                // belegfeld1Help again keeps the date apart from the GU number
                                // held in belegfeld1.
                                var belegfeld1Help = string.Empty;
                                var belegfeld2Temp = string.Empty;
                                try
                                {

                                    // The month end of the last course day is computed here for
                                    // the cancelled credit note.
                                    if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.EnddatumDerLeistungsperiodeMonat)
                                    {
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumBis = q.Max(x => x.EndTime);
                                            DateTime endDate = zeitdatumBis;
                                            endDate = FirstDateOfTheMonth(endDate.AddMonths(1));
                                            var lastDayOftheMonth = endDate.AddDays(-1);
                                            var jahrEnde = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagEnde = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatEnde = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld1Help = tagEnde + monatEnde + jahrEnde;
                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrAnfang = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatAnfang = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumAnfang)
                                    {
                                        // The earliest StartTime of the course gives the
                                        // course-start value.
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumVon = q.Min(x => x.StartTime);
                                            var jahrAnfang = zeitdatumVon.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(zeitdatumVon.Day.ToString());
                                            var monatAnfang = add0IfNeeded(zeitdatumVon.Month.ToString());
                                            belegfeld1Help = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrAnfang = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatAnfang = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumEnde)
                                    {
                                        // The latest EndTime of the course gives the course-end
                                        // value, without any shift.
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumBis = q.Max(x => x.EndTime);
                                            var jahrEnde = zeitdatumBis.Year.ToString().Substring(2, 2);
                                            var tagEnde = add0IfNeeded(zeitdatumBis.Day.ToString());
                                            var monatEnde = add0IfNeeded(zeitdatumBis.Month.ToString());
                                            belegfeld1Help = tagEnde + monatEnde + jahrEnde;
                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrEnde = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagEnde = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatEnde = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagEnde + monatEnde + jahrEnde;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Belegdatum)
                                    {
                                        var date = cT.dokErstelltAm;
                                        var jahrAnfang = date.Year.ToString().Substring(2, 2);
                                        var tagAnfang = add0IfNeeded(date.Day.ToString());
                                        var monatAnfang = add0IfNeeded(date.Month.ToString());
                                        belegfeld1Help = tagAnfang + monatAnfang + jahrAnfang;
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.BelegdatumNachKursbeginnDatumDesKursesVorKursbeginn)
                                    {
                                        // The later of course start and document date is chosen,
                                        // by the same comparison as above.
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumVon = q.Min(x => x.StartTime);
                                            if (zeitdatumVon <= cT.dokErstelltAm)
                                            {
                                                var date = cT.dokErstelltAm;
                                                var jahrAnfang = date.Year.ToString().Substring(2, 2);
                                                var tagAnfang = add0IfNeeded(date.Day.ToString());
                                                var monatAnfang = add0IfNeeded(date.Month.ToString());
                                                belegfeld1Help = tagAnfang + monatAnfang + jahrAnfang;
                                            }
                                            else
                                            {
                                                var date = zeitdatumVon;
                                                var jahrAnfang = date.Year.ToString().Substring(2, 2);
                                                var tagAnfang = add0IfNeeded(date.Day.ToString());
                                                var monatAnfang = add0IfNeeded(date.Month.ToString());
                                                belegfeld1Help = tagAnfang + monatAnfang + jahrAnfang;
                                            }

                                        }
                                        else
                                        {
                                            var lastDayOftheMonth = FirstDateOfTheMonth(cT.ReferenzTeilnehmerTarif.ToDate.AddMonths(1));
                                            lastDayOftheMonth = lastDayOftheMonth.AddDays(-1);
                                            var jahrAnfang = lastDayOftheMonth.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(lastDayOftheMonth.Day.ToString());
                                            var monatAnfang = add0IfNeeded(lastDayOftheMonth.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Faelligkeitstermin)
                                    {
                                        // The due date follows the same rule with the general and
                                        // alternative periods, and falls back to 30 days without
                                        // timeline rows.
                                        XPQuery<tblKursTimeline> query = new XPQuery<tblKursTimeline>(unit);
                                        var q = from p in query
                                                where p.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse
                                                select p;
                                        if (q.Count() > 0)
                                        {
                                            var zeitdatumVon = q.Min(x => x.StartTime);
                                            var faelligkeit = zeitdatumVon.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
                                            DateTime faelligkeitNormalTermin;
                                            if (faelligkeit >= cT.dokErstelltAm)
                                            {
                                                faelligkeitNormalTermin = zeitdatumVon.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
                                            }
                                            else
                                            {
                                                var date = cT.dokErstelltAm;
                                                faelligkeitNormalTermin = date.AddDays(PropertiesClass.AlternativeFaelligkeitBeiUeberschreitenDerUrspruenglichenFaelligkeitDurchRechnungslegung);
                                            }
                                            var jahrAnfang = faelligkeitNormalTermin.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(faelligkeitNormalTermin.Day.ToString());
                                            var monatAnfang = add0IfNeeded(faelligkeitNormalTermin.Month.ToString());
                                            belegfeld1Help = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                        else
                                        {
                                            var date = cT.dokErstelltAm;
                                            var faelligkeitNormalTermin = date.AddDays(30);
                                            var jahrAnfang = faelligkeitNormalTermin.Year.ToString().Substring(2, 2);
                                            var tagAnfang = add0IfNeeded(faelligkeitNormalTermin.Day.ToString());
                                            var monatAnfang = add0IfNeeded(faelligkeitNormalTermin.Month.ToString());
                                            belegfeld2Temp = tagAnfang + monatAnfang + jahrAnfang;
                                        }
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Kundennummer)
                                    {
                                        belegfeld2Temp = cT.Besteller.ZusatzID.ToString();
                                    }
                                    else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
                                    {
                                        belegfeld1Help = string.Empty;
                                    }
                                }
                                catch
                                {
                                    // ignored
                                }

                                // This is the final pick between belegfeld1Help and belegfeld2Temp
                                // for the cancelled credit-note lines.
                                var belegfeld2KorrektForExport = string.Empty;
                                if (!string.IsNullOrEmpty(belegfeld1Help) || PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
                                {
                                    belegfeld2KorrektForExport = belegfeld1Help;
                                }
                                else
                                {
                                    belegfeld2KorrektForExport = belegfeld2Temp;
                                }

                                // One H line is written per tax rate, with the GU number, the
                                // period-end Belegdatum and the debtor account.
                                foreach (DataRow item in this.dtUST.Rows)
                                {
                                    var buchung = new Buchungsstapel();
                                    var brutto = Convert.ToDecimal(item["BruttoBetrag"].ToString());
                                    buchung.Umsatz = getCurVal(brutto);
                                    buchung.Soll_haben_Kennzeichen = "H";
                                    buchung.Konto = debitor;
                                    buchung.Belegdatum = belegDatum;
                                    buchung.Belegfeld1 = belegfeld1;
                                    if (belegfeld2.Length > 12)
                                    {
                                        belegfeld2 = belegfeld2.Substring(0, 12);
                                    }
                                    buchung.Belegfeld2 = belegfeld2KorrektForExport;
                                    if (buchungstext.Length > 59)
                                    {
                                        buchungstext = buchungstext.Substring(0, 59);
                                    }

                                    buchung.Buchungstext = buchungstext;
                                    if (PropertiesClass.KostenstellenFeld2 == PropertiesForDatev.kostenstellen2Nutzung.KursnummerSchreiben)
                                    {
                                        buchung.Kost2_Kostenstelle = cT.Kursnummer.Replace("-", string.Empty);
                                    }
                                    DataRow veranstalterKonto = null;
                                    bonitasDataRowsByID.TryGetValue(veranstalterID, out veranstalterKonto);
                                    if (veranstalterKonto == null)
                                    {

                                        veranstalterKonto = this.dtKontenBonitas().Rows[0];
                                    }
                                    if (Kontenrahmen.nutzeKontenrahmenErlöskonten)
                                    {
                                        buchung.Gegenkonto_ohne_BU = this.lookUpErlöskontoSKR(item["UST"].ToString());
                                    }
                                    else
                                    {
                                        if (Kontenrahmen.ErlöskontenQuelle == CKontenRahmen.erloeskontenSource.FromProducts)
                                        {
                                            string s = item["UST"].ToString().Replace(",", ".");
                                            decimal decTax = Convert.ToDecimal(s, CultureInfo.InvariantCulture);
                                            this.lookUpErlöskonto(buchung, cT.ReferenzTeilnehmerTarif, cT, decTax);
                                        }
                                        else
                                        {
                                            this.lookUpErlöskonto(internTarget, buchung, veranstalterKonto, item["UST"].ToString());
                                            this.lookUpKostenstelle(internTarget, buchung, veranstalterKonto, item["UST"].ToString());
                                        }
                                    }
                                        
                                    // This line is tagged Storno as well, with BuchungsvermerkLong
                                    // or the entry ID as its content.
                                    buchung.Zusatzinformation_Art1 = "Storno";
                                    if (string.IsNullOrEmpty(cT.BuchungsvermerkLong))
                                    {
                                        buchung.Zusatzinformation_Inhalt1 = cT.AutoIDCashTermin.ToString();
                                    }
                                    else
                                    {
                                        buchung.Zusatzinformation_Inhalt1 = cT.BuchungsvermerkLong;
                                    }
                                    if (PropertiesClass.NutzeSmartConfig == false)
                                    {
                                        this.buchungsstapel = this.buchungsstapel + buchung.getDatensatz() + "\r\n";
                                    }
                                    else
                                    {
                                        this.buchungsstapel = this.buchungsstapel + buchung.getDatensatzBAsedOnSmartConfig(buchungsstapelConfig) + "\r\n";
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The header record is built first but placed first only now, and only without
            // SmartConfig. The text then reads: header, column titles, booking lines.
            if (PropertiesClass.NutzeSmartConfig == false)
            {
                this.buchungsstapel = buchungsstapelHeader.getDatensatz() + "\r\n" + this.buchungsstapel;
            }
            
            // This removes the CRLF after the last appended line. The column title line is always
            // appended with its CRLF, so the text here is never shorter than two characters.
            this.buchungsstapel = this.buchungsstapel.Substring(0, this.buchungsstapel.Length - 2);
            // Marking happens only after the whole text has been built, so an exception during
            // building leaves every entry untouched. All entries marked in this run share one
            // stack number, obtained from getBuchhaltungsstapelNummer on the default session, and
            // one timestamp.
            if (mitEntwertung == true)
            {
                var nummer = Helpers.getBuchhaltungsstapelNummer(XpoDefault.Session);
                var date = DateTime.Now;
                // Each entry booked in either pass is loaded again by its ID, including group
                // members created outside the period. It is stamped with the stack number, the
                // date and the logged-in user, and flagged as transferred, so it no longer starts
                // a booking in later runs. Entries are saved one at a time, so a failure partway
                // keeps the earlier saves.
                foreach (int cashterminID in groupForSummaryIntAlreadyUsed.Keys)
                {
                    tblCashTermine cT = dbLookUp.getCashTerminByID(cashterminID.ToString());

                    cT.BuchhaltungsstapelNummer = nummer;
                    cT.BuchhaltungsstapelDatum = date;
                    cT.BuchhaltungsUser = frm_login.Instance().User;
                    cT.inBuchhaltungUebertragen = true;
                    // With replication on, each changed entry is recorded as changed by its
                    // repGuid before it is saved.
                    if (globaleWerte.Instance().nutzeReplikation == true)
                    {
                        streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermin, replikationsStatus.repStatus.geaendert, cT.repGuid, null);
                    }

                    cT.Save();
                }
                // Entries listed in groupForGutschriftAlreadyUsed get the same number, date and
                // user, but are flagged inBuchhaltungUebertragenKasse.
                foreach (int cashterminID in groupForGutschriftAlreadyUsed.Keys)
                {
                    tblCashTermine cT = dbLookUp.getCashTerminByID(cashterminID.ToString());

                    cT.BuchhaltungsstapelNummer = nummer;
                    cT.BuchhaltungsstapelDatum = date;
                    cT.inBuchhaltungUebertragenKasse = true;
                    cT.BuchhaltungsUser = frm_login.Instance().User;
                    if (globaleWerte.Instance().nutzeReplikation == true)
                    {
                        streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermin, replikationsStatus.repStatus.geaendert, cT.repGuid, null);
                    }
                    cT.Save();
                }
            }
        }
    }
        
}
