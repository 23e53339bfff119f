/*
 * Works out the booking periods for the DATEV export form and shows key figures for the bookings
 * (first and last date, number not yet transferred) in labelControl1. createdtMonate supplies a
 * twelve-row month table whose day-month strings are joined to a year and parsed. The
 * parameterless getMetaData must run first: it fills dtYears and BuchungsJahre and clears noLoad.
 * The year, fiscal-year and month overloads do nothing while noLoad is true. Each of those
 * overloads reads tblCashTermine through its own UnitOfWork and writes the shared fields dateMin,
 * dateMax, termineImZeitraum and unverarbeitetInsgesamt.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using K3Daten;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
namespace DatevSchnittstelle
{
    public partial class frmDatevSchnittstelle :DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Plain pass-through to _Buchungsstapel with no checks, so null or empty values are stored
        /// as given.
        /// </summary>
        public string buchungsstapel
        {
            get { return _Buchungsstapel; }
            set { _Buchungsstapel = value; }
        }

        /// <summary>
        /// Plain pass-through to _NutzeGroupFunktion; the setter stores any value unchanged.
        /// </summary>
        public bool NutzeGroupFunktion
        {
            get { return _NutzeGroupFunktion; }
            set { _NutzeGroupFunktion = value; }
        }

        /// <summary>
        /// erzeugt Tabelle Monate mit fester Länge/Keine leerzeichen
        /// </summary>
        private DataTable createdtMonate()
        {
            // Readers address the columns by position (2 = month name, 3 = start, 4 = end), so the
            // order of the Add calls below must stay as it is.
            DataTable dtTemp = new DataTable();
            if (!dtTemp.Columns.Contains("DatumVon"))
            {
                dtTemp.Columns.Add("DatumVon", typeof(string));
                dtTemp.Columns.Add("DatumBis", typeof(string));
                dtTemp.Columns.Add("Monat", typeof(string));
                dtTemp.Columns.Add("Start", typeof(string));
                dtTemp.Columns.Add("Ende", typeof(string));
            }
            DataRow dr = dtTemp.NewRow();
            // DatumVon and DatumBis hold a fixed four-character month-and-day value, while Start
            // and End hold "dd.MM." with a trailing dot so a year can be appended and parsed, for
            // example "01.01." + "2024".
            dr[0] = "0101";
            dr[1] = "0131";
            dr[2] = "Januar";
            dr[3] = "01.01.";
            dr[4] = "31.01.";
            dtTemp.Rows.Add(dr);
            dr = dtTemp.NewRow();

            // The February row follows the year the table is read with: the running month's year,
            // else the chosen year; readers of the table build it anew before they use it.
            int jahr = aktuellerMonat || cboBuchungsJahre.SelectedItem == null ? DateTime.Now.Year : Convert.ToInt32(cboBuchungsJahre.SelectedItem.ToString());
            // Example: 2024 is a leap year, so the row becomes 0229 / "29.02."; 2023 takes the
            // else branch and gives 0228 / "28.02.".
            if (DateTime.IsLeapYear(jahr) == true)
            {
                dr[0] = "0201";
                dr[1] = "0229";
                dr[2] = "Februar";
                dr[3] = "01.02.";
                dr[4] = "29.02.";
            }
            else
            {
                dr[0] = "0201";
                dr[1] = "0228";
                dr[2] = "Februar";
                // In non-leap years February ends on the 28th.
                dr[3] = "01.02.";
                dr[4] = "28.02.";
            }
            dtTemp.Rows.Add(dr);
            dr = dtTemp.NewRow();

            dr[0] = "0301";
            dr[1] = "0331";
            dr[2] = "März";
            dr[3] = "01.03.";
            dr[4] = "31.03.";
            dtTemp.Rows.Add(dr);
            dr = dtTemp.NewRow();
            dr[0] = "0401";
            dr[1] = "0430";
            dr[2] = "April";
            dr[3] = "01.04.";
            dr[4] = "30.04.";
            dtTemp.Rows.Add(dr);
            dr = dtTemp.NewRow();
            dr[0] = "0501";
            dr[1] = "0531";
            dr[2] = "Mai";
            dr[3] = "01.05.";
            dr[4] = "31.05.";
            dtTemp.Rows.Add(dr);
            dr = dtTemp.NewRow();
            dr[0] = "0601";
            dr[1] = "0630";
            dr[2] = "Juni";
            dr[3] = "01.06.";
            dr[4] = "30.06.";
            dtTemp.Rows.Add(dr);
            dr = dtTemp.NewRow();
            dr[0] = "0701";
            dr[1] = "0731";
            dr[2] = "Juli";
            dr[3] = "01.07.";
            dr[4] = "31.07.";
            dtTemp.Rows.Add(dr);
            dr = dtTemp.NewRow();
            dr[0] = "0801";
            dr[1] = "0831";
            dr[2] = "August";
            dr[3] = "01.08.";
            dr[4] = "31.08.";
            dtTemp.Rows.Add(dr);
            dr = dtTemp.NewRow();
            dr[0] = "0901";
            dr[1] = "0930";
            dr[2] = "September";
            dr[3] = "01.09.";
            dr[4] = "30.09.";
            dtTemp.Rows.Add(dr);
            dr = dtTemp.NewRow();
            dr[0] = "1001";
            dr[1] = "1031";
            dr[2] = "Oktober";
            dr[3] = "01.10.";
            dr[4] = "31.10.";
            dtTemp.Rows.Add(dr);
            dr = dtTemp.NewRow();
            dr[0] = "1101";
            dr[1] = "1130";
            dr[2] = "November";
            dr[3] = "01.11.";
            dr[4] = "30.11.";
            dtTemp.Rows.Add(dr);
            dr = dtTemp.NewRow();
            dr[0] = "1201";
            dr[1] = "1231";
            dr[2] = "Dezember";
            dr[3] = "01.12.";
            dr[4] = "31.12.";
            dtTemp.Rows.Add(dr);
            return dtTemp;
        }

        /// <summary>
        /// lädt die Kennzahlen der Buchungen in das LabelControl
        /// </summary>
        private void getMetaData()
        {
            // Built without a UnitOfWork, unlike the other overloads, and loaded in full, so every
            // tblCashTermine row is read into memory before the LINQ queries below run on the
            // client.
            XPCollection<tblCashTermine> minXPC = new XPCollection<tblCashTermine>();

            if (!dtYears.Columns.Contains("Jahr"))
            {
                dtYears.Columns.Add("Jahr", typeof(string));
            }

            minXPC.Load();

            // Counts the bookings with inBuchhaltungUebertragen = false, as the other overloads do.
            unverarbeitetInsgesamt = minXPC.Count(c => c.inBuchhaltungUebertragen == false);

            DateTime startJahr, startMonat, endeMonat;

            // The configured date mode decides which date field drives the range: dokErstelltAm
            // when the document-creation date is used, otherwise Ausfuehrungstermin.
            if (PropertiesClass.SchnittstellenDatumsEintrag == PropertiesForDatev.rechnungsdatumModus.nutzeDatumDokumentenErstellung)
            {
                startMonat = this.PropertiesClass.BeginnDesGeschaeftsjahres;
                endeMonat = startMonat.AddDays(-1);
                string startFilter = startMonat.ToShortDateString().Substring(0, 6);
                string endeFilter = endeMonat.ToShortDateString().Substring(0, 6);


                // Keeps only dates after 01.01.1753 and strictly before today's midnight, so
                // bookings dated today or later are left out of the first and last day.
                termineImZeitraum = minXPC.Where(cash => cash.dokErstelltAm > DateTime.Parse("01.01.1753") && cash.dokErstelltAm < DateTime.Today);

                // Min and Max throw InvalidOperationException when no booking falls in the range;
                // 01.01.1753 then stands for "no booking found", as in the other overloads.
                try
                {
                    dateMin = termineImZeitraum.Min(x => x.dokErstelltAm);
                    dateMax = termineImZeitraum.Max(x => x.dokErstelltAm);
                }
                catch
                {
                    dateMin = DateTime.Parse("01.01.1753");
                    dateMax = DateTime.Parse("01.01.1753");
                }
            }
            else
            {
                // Same bounds as the creation-date branch, applied to the execution date instead.
                termineImZeitraum = minXPC.Where(cash => cash.Ausfuehrungstermin > DateTime.Parse("01.01.1753") && cash.Ausfuehrungstermin < DateTime.Today);

                try
                {
                    dateMin = termineImZeitraum.Min(x => x.Ausfuehrungstermin);
                    dateMax = termineImZeitraum.Max(x => x.Ausfuehrungstermin);
                }
                catch
                {
                    dateMin = DateTime.Parse("01.01.1753");
                    dateMax = DateTime.Parse("01.01.1753");
                }
            }
            string YearDB;

            // One row per calendar year, from the year of the fiscal-year start up to and
            // including the current year. Example: a start of 01.04.2019 in 2024 gives 2019
            // through 2024, six entries in both dtYears and BuchungsJahre. Rows are appended to
            // what is already there.
            startJahr = PropertiesClass.BeginnDesGeschaeftsjahres;
            while (startJahr.Year <= DateTime.Today.Year)
            {
                YearDB = startJahr.Year.ToString();
                DataRow drDB = dtYears.NewRow();
                drDB[0] = YearDB;
                dtYears.Rows.Add(drDB);
                BuchungsJahre.Add(YearDB);
                startJahr = startJahr.AddYears(1);
            }

            // Clearing noLoad here allows the other getMetaData overloads to run; until this point
            // they return without doing anything.
            noLoad = false;

            // The text carries b and br tags, and the label shows the real first and last booking
            // dates found above.
            this.labelControl1.Text =
                "<b>erster Tag: </b> " + dateMin.ToShortDateString() + "</br></br>" +
                "<b>letzter Tag: </b>" + dateMax.ToShortDateString() + "</br></br>" +
                "<b>unverarbeitete Buchungen: </b>" + unverarbeitetInsgesamt.ToString();
        }

        /// <summary>
        /// lädt die Kennzahlen der Buchungen eines Jahres in das LabelControl
        /// </summary>
        private void getMetaData(string year)
        {
            // Skips all work while the year list is still being built; see the parameterless
            // overload.
            if (noLoad == true)
            { }
            else
            {
                // The UnitOfWork and collection are disposed when the method ends, so only the
                // computed dates and count remain in fields afterwards.
                using (UnitOfWork uow = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
                {
                    using (XPCollection<tblCashTermine> minXPC = new XPCollection<tblCashTermine>(uow))
                    {
                        minXPC.Load();
                        // The "dd.MM." prefix is parsed with the current culture, so it relies on
                        // a day-first date format. Convert.ToInt16 throws on a year that is not
                        // numeric or is above 32767.
                        DateTime dateMinThisYear = DateTime.Parse("01.01." + Convert.ToInt16(year).ToString());
                        DateTime dateMaxThisYear = DateTime.Parse("31.12." + Convert.ToInt16(year).ToString());

                        // The filter applies to the loaded collection, so the count covers all
                        // years and not just the chosen one, and the queries that follow see only
                        // bookings not yet transferred.
                        minXPC.Filter = CriteriaOperator.Parse("inBuchhaltungUebertragen = false");
                        unverarbeitetInsgesamt = minXPC.Count;

                        // From 01.01. 00:00 up to the end of 31.12.
                        var termineImJahr = minXPC.Where(cash => cash.dokErstelltAm >= dateMinThisYear && cash.dokErstelltAm < dateMaxThisYear.AddDays(1));
                        // When an organiser is selected, only that organiser's bookings count
                        // towards first and last day. This overload always uses dokErstelltAm,
                        // whatever the date mode.
                        if (this.veranstalter != null)
                        {
                            termineImJahr = termineImJahr.Where(c => c.VeranstalterAdresse == this.veranstalter);
                        }
                        try
                        {
                            dateMin = termineImJahr.Min(x => x.dokErstelltAm);
                            dateMax = termineImJahr.Max(x => x.dokErstelltAm);
                        }
                        catch (Exception)
                        {
                            dateMin = DateTime.Parse("01.01.1753");
                            dateMax = DateTime.Parse("01.01.1753");
                        }

                        // Adds one year per step starting at the first booking, as long as the
                        // step date is still before today. Example: dateMin 15.03.2021 on
                        // 10.05.2024 adds 2021, 2022, 2023 and 2024; on 10.02.2024 the 2024 step
                        // (15.03.2024) is not before today, so 2024 is left out.
                        DateTime startJahr = dateMin;

                        while (startJahr < DateTime.Today)
                        {
                            String YearDB = startJahr.Year.ToString();
                            BuchungsJahre.Add(YearDB);
                            startJahr = startJahr.AddYears(1);
                        }

                        this.labelControl1.Text =
                        "<b>erster Tag: </b> " + dateMin.ToShortDateString() + "</br></br>" +
                        "<b>letzter Tag: </b>" + dateMax.ToShortDateString() + "</br></br>" +
                        "<b>unverarbeitete Buchungen: </b>" + unverarbeitetInsgesamt.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Works on the fiscal year that begins in the given year on the day and month of
        /// startBuchungsjahr, and shows that period's bounds rather than the booking dates.
        /// </summary>
        private void getMetaData(string year, DateTime startBuchungsjahr)
        {
            if (noLoad == true)
            { }
            else
            {


                DateTime endBuchungsjahr = startBuchungsjahr.AddDays(-1);

                // The first six characters of the short date give "dd.MM." under a day-first
                // culture. Example: 01.04.2019 becomes "01.04.", so year "2024" gives 01.04.2024.
                string buchungsJahrAnfang = startBuchungsjahr.ToShortDateString().Substring(0, 6);
                string buchungsJahrEnde = endBuchungsjahr.ToShortDateString().Substring(0, 6);
                using (UnitOfWork uow = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
                {
                    using (XPCollection<tblCashTermine> minXPC = new XPCollection<tblCashTermine>(uow))
                    {
                        minXPC.Load();
                        DateTime dateMinThisYear = DateTime.Parse(buchungsJahrAnfang + Convert.ToInt16(year).ToString());
                        // One year on, minus a day, closes the period. Example: 01.04.2024 gives
                        // 31.03.2025.
                        DateTime dateMaxThisYear = dateMinThisYear.AddYears(1).AddDays(-1);



                        // As in the year overload, this count stays the total across all years of
                        // bookings not yet transferred.
                        minXPC.Filter = CriteriaOperator.Parse("inBuchhaltungUebertragen = false");
                        unverarbeitetInsgesamt = minXPC.Count;

                        if (this.PropertiesClass.SchnittstellenDatumsEintrag == PropertiesForDatev.rechnungsdatumModus.nutzeDatumDokumentenErstellung)
                        {
                            // The last day counts up to its end, not only its midnight.
                            termineImZeitraum = minXPC.Where(cash => cash.dokErstelltAm >= dateMinThisYear && cash.dokErstelltAm < dateMaxThisYear.AddDays(1));


                            if (this.veranstalter != null)
                            {
                                termineImZeitraum = termineImZeitraum.Where(c => c.VeranstalterAdresse == this.veranstalter);
                            }
                            try
                            {
                                dateMin = termineImZeitraum.Min(x => x.dokErstelltAm);
                                dateMax = termineImZeitraum.Max(x => x.dokErstelltAm);
                            }
                            catch
                            {
                                dateMin = DateTime.Parse("01.01.1753");
                                dateMax = DateTime.Parse("01.01.1753");
                            }
                        }
                        else
                        {
                            // Execution-date mode has no organiser filter.
                            termineImZeitraum = minXPC.Where(cash => cash.Ausfuehrungstermin >= dateMinThisYear && cash.Ausfuehrungstermin < dateMaxThisYear.AddDays(1));

                            try
                            {
                                dateMin = termineImZeitraum.Min(x => x.Ausfuehrungstermin);
                                dateMax = termineImZeitraum.Max(x => x.Ausfuehrungstermin);
                            }
                            catch
                            {
                                dateMin = DateTime.Parse("01.01.1753");
                                dateMax = DateTime.Parse("01.01.1753");
                            }
                        }
                        // Unlike the first two overloads, the label shows the period's first and
                        // last day, not dateMin or dateMax.
                        this.labelControl1.Text =
                            "<b>erster Tag: </b> " + dateMinThisYear.ToShortDateString() + "</br></br>" +
                            "<b>letzter Tag: </b>" + dateMaxThisYear.ToShortDateString() + "</br></br>" +
                            "<b>unverarbeitete Buchungen: </b>" + unverarbeitetInsgesamt.ToString();
                    }
                }
            }
        }
        /// <summary>
        /// Narrows the figures to one month of the given year, named in German as in the month
        /// table, for example "März".
        /// </summary>
        private void getMetaData(string year, DateTime startBuchungsjahr, string month)
        {
            if (noLoad == true)
            { }
            else
            {

                DateTime endBuchungsjahr = startBuchungsjahr.AddDays(-1);
                string startingDay = string.Empty;
                string endingDay = string.Empty;
                // The table is rebuilt on each call so the February end matches the year the table
                // currently uses.
                Monate = createdtMonate();
                foreach (System.Data.DataRow dr in Monate.Rows)
                {
                    // The month is matched on column 2 by exact, case-sensitive text. If no row
                    // matches, startingDay stays empty and parsing just the year below throws a
                    // FormatException.
                    if (dr[2].ToString() == month)
                    {
                        DateTime dateStartMonth = DateTime.Parse(dr[3].ToString() + year);
                        DateTime dateEndMonth = DateTime.Parse(dr[4].ToString() + year);
                        startingDay = dr[3].ToString();
                        endingDay = dr[4].ToString();
                    }
                }
                using (UnitOfWork uow = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
                {
                    using (XPCollection<tblCashTermine> minXPC = new XPCollection<tblCashTermine>(uow))
                    {
                        minXPC.Load();
                        // Example: startingDay "01.03." with year "2024" gives 01.03.2024, and
                        // endingDay "31.03." gives 31.03.2024.
                        DateTime dateMinThisYear = DateTime.Parse(startingDay + Convert.ToInt16(year).ToString());
                        DateTime dateMaxThisYear = DateTime.Parse(endingDay + Convert.ToInt16(year).ToString());



                        minXPC.Filter = CriteriaOperator.Parse("inBuchhaltungUebertragen = false");
                        unverarbeitetInsgesamt = minXPC.Count;
                        // Sets the fallback before either branch, so dateMin and dateMax hold a
                        // defined value even before the try blocks run.
                        dateMin = DateTime.Parse("01.01.1753");
                        dateMax = DateTime.Parse("01.01.1753");
                        if (this.PropertiesClass.SchnittstellenDatumsEintrag == PropertiesForDatev.rechnungsdatumModus.nutzeDatumDokumentenErstellung)
                        {
                            termineImZeitraum = minXPC.Where(cash => cash.dokErstelltAm >= dateMinThisYear && cash.dokErstelltAm < dateMaxThisYear.AddDays(1));


                            if (this.veranstalter != null)
                            {
                                termineImZeitraum = termineImZeitraum.Where(c => c.VeranstalterAdresse == this.veranstalter);
                            }
                            // In creation-date mode the count is narrowed to the month (and
                            // organiser, if one is set). In execution-date mode it stays the
                            // all-years total set above.
                            unverarbeitetInsgesamt = termineImZeitraum.Count();
                            try
                            {
                                dateMin = termineImZeitraum.Min(x => x.dokErstelltAm);
                                dateMax = termineImZeitraum.Max(x => x.dokErstelltAm);
                            }
                            catch
                            {
                                dateMin = DateTime.Parse("01.01.1753");
                                dateMax = DateTime.Parse("01.01.1753");
                            }
                        }
                        else
                        {
                            termineImZeitraum = minXPC.Where(cash => cash.Ausfuehrungstermin >= dateMinThisYear && cash.Ausfuehrungstermin < dateMaxThisYear.AddDays(1));

                            try
                            {
                                dateMin = termineImZeitraum.Min(x => x.Ausfuehrungstermin);
                                dateMax = termineImZeitraum.Max(x => x.Ausfuehrungstermin);
                            }
                            catch
                            {
                                dateMin = DateTime.Parse("01.01.1753");
                                dateMax = DateTime.Parse("01.01.1753");
                            }
                        }
                        // Shows the month's first and last calendar day, not the dates of the
                        // bookings found.
                        this.labelControl1.Text =
                            "<b>erster Tag: </b> " + dateMinThisYear.ToShortDateString() + "</br></br>" +
                            "<b>letzter Tag: </b>" + dateMaxThisYear.ToShortDateString() + "</br></br>" +
                            "<b>unverarbeitete Buchungen: </b>" + unverarbeitetInsgesamt.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Event handler that builds a booking batch, but only when both the DATEV data and the
        /// chart of accounts are flagged as loaded. Otherwise it shows a message and stops.
        /// </summary>
        private void Create_Buchungsstapel(object sender, EventArgs e)
        {
            // The non-short-circuit | is used, but both operands are plain booleans, so the result
            // is the same as with ||.
            if (datevGeladen == false | kontenrahmenGeladen == false)
            {
                MessageBox.Show(TLS_Grundlagendatenerstellen);
                return;
            }
            // Must be set before createBuchungsstapel, because createdtMonate then takes the year
            // from cboBuchungsJahre instead of the current year.
            aktuellerMonat = false;
            createBuchungsstapel(true);
            // Runs the simpleButton2 click handler directly once the batch is built, before the
            // completion message is shown.
            simpleButton2_Click(this, EventArgs.Empty);
            MessageBox.Show(TLS_Verarbeitungbeendet);
        }
    }

}
