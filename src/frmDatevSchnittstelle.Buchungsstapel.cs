/*
 * Builds the text of one booking batch export in the buchungsstapel field and, when mitEntwertung
 * is set, stamps the booked cash entries with a new batch number. The method first fixes the
 * period, either from the current month or from the chosen year and month, fills a Header and
 * writes the column heading line. Inside one XPO unit of work it walks the cash entries of the
 * period, or of an existing batch. It books grouped invoices with "S" and credit notes with "H",
 * then walks cancelled entries and books them with "H"; product sales go to
 * CreateDatevDataRowProducts instead. The id of each booked entry goes into one dictionary, which
 * both stops double booking across the passes and lists the entries to stamp. The shared dtUST
 * table is emptied per entry and refilled with its tax rows, each row becoming one booking line,
 * and the header line is put in front only at the very end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Xpo;
using DevExpress.XtraEditors;
using K3Daten;

namespace DatevSchnittstelle
{
	public partial class frmDatevSchnittstelle : DevExpress.XtraEditors.XtraForm
	{
		// helper method to create contents of Buchungsstapel
		private void createBuchungsstapel(bool mitEntwertung)
		{
			// von and bis receive the text of columns 3 and 4 of the chosen month row. They are
			// later joined directly with the year to build dateMinThisYear and dateMaxThisYear,
			// the bounds that select cash entries. They stay empty when no month row matches the
			// selection.
			string von = string.Empty;
			string bis = string.Empty;
			// dheader gathers the batch header fields while the method runs, but it is serialized
			// only at the end and put in front of all booking lines, so a field set anywhere in
			// the method still reaches the output.
			Header dheader = new Header();
			// Monate is rebuilt on each call and read only by column index. Columns 0 and 1 follow
			// the year in the header dates. Column 2 is the month text matched against the month
			// combo box and shown in the label. Columns 3 and 4 become dates once a dot and a year
			// are appended.
			Monate = createdtMonate();
			// With aktuellerMonat the period is the month of today, and neither combo box is read.
			if (this.aktuellerMonat)
			{
				// The row is taken by position, month minus one, so Monate must hold its rows in
				// calendar order from index 0; in month 3 the row at index 2 is used.
				DataRow monatsZeile = this.Monate.Rows[DateTime.Today.Date.Month - 1];
				string jahr = DateTime.Today.Date.Year.ToString();
				// d1 and d2 are parsed with the current culture from the row text, a dot and the
				// year, so columns 3 and 4 must hold text that this culture reads as a date once a
				// dot and the year are added.
				this.d1 = DateTime.Parse(monatsZeile[3] + "." + jahr);
				this.d2 = DateTime.Parse(monatsZeile[4] + "." + jahr);
				von = monatsZeile[3].ToString();
				bis = monatsZeile[4].ToString();
				// heuteDatum is today written as year, month and day with the month and day padded
				// to two digits, so month 3 and day 7 give a text ending in 0307.
				string heuteJahr = DateTime.Today.Year.ToString();
				string heuteMonat = DateTime.Today.Month.ToString();
				if (heuteMonat.Length == 1)
				{
					heuteMonat = "0" + heuteMonat;
				}
				string heuteTag = DateTime.Today.Day.ToString();
				if (heuteTag.Length == 1)
				{
					heuteTag = "0" + heuteTag;
				}
				string heuteDatum = heuteJahr + heuteMonat + heuteTag;
				// The short date text depends on the current culture. Removing the year and all
				// dots leaves only the day and month digits when the culture writes dates with
				// dots, and that remainder goes into the label.
				string shortDateString = DateTime.Today.Date.ToShortDateString();
				shortDateString = shortDateString.Replace(jahr, string.Empty).Replace(".", string.Empty);
				// Datum_von is the year followed by column 0 of the row, while Datum_bis is today.
				// A batch for the running month therefore ends at today in its header, not at the
				// month's last day.
				dheader.Datum_von = jahr + monatsZeile[0] + string.Empty;
				dheader.Datum_bis = heuteDatum + string.Empty;
				// The label reads "RE ", the day-and-month remainder of today's short date, a
				// space and the year.
				dheader.Bezeichnung = string.Concat(new string[]
				{
					"RE ",
					shortDateString,
					" ",
					jahr
				});
				// These two bounds, not d1 and d2, filter the cash entries below, and also the
				// cancellations when an organizer is set; the end bound is moved to 23:59 later
				// on.
				this.dateMinThisYear = DateTime.Parse(von + Convert.ToInt16(jahr).ToString());
				this.dateMaxThisYear = DateTime.Parse(bis + Convert.ToInt16(jahr).ToString());
			}
			else
			{
				// The else branch uses the year and month chosen by the user. Both checks return
				// before buchungsstapel is cleared, so an earlier result stays in the field and
				// only a message is shown.
				if (this.cboBuchungsJahre.SelectedItem == null || this.cboBuchungsJahre.SelectedItem.ToString() == string.Empty)
				{
					MessageBox.Show(TLS_erstBuchungsjahrundmonatwaehlen);
					return;
				}
				if (this.cboBuchungsMonat.SelectedItem == null || this.cboBuchungsMonat.SelectedItem.ToString() == string.Empty)
				{
					MessageBox.Show(TLS_Buchungsmonatwaehlen);
					return;
				}
				// Every row is compared, and the row whose column 2 equals the month combo text
				// sets the period; if several rows matched, the last one would win.
				foreach (DataRow zeile in this.Monate.Rows)
				{
					if (zeile[2].ToString() == this.cboBuchungsMonat.SelectedItem.ToString())
					{
						this.d1 = DateTime.Parse(zeile[3] + "." + this.cboBuchungsJahre.SelectedItem.ToString());
						this.d2 = DateTime.Parse(zeile[4] + "." + this.cboBuchungsJahre.SelectedItem.ToString());
						von = zeile[3].ToString();
						bis = zeile[4].ToString();
						// Here Datum_bis comes from column 1 of the row, so a chosen month keeps
						// its own end in the header, unlike the current-month branch.
						dheader.Datum_von = this.cboBuchungsJahre.SelectedItem.ToString() + zeile[0];
						dheader.Datum_bis = this.cboBuchungsJahre.SelectedItem.ToString() + zeile[1];
						dheader.Bezeichnung = string.Concat(new string[]
						{
							"RE ",
							zeile[2].ToString(),
							" ",
							this.cboBuchungsJahre.SelectedItem.ToString()
						});
					}
				}
				// The selected year text goes through Convert.ToInt16, so a combo entry that is
				// not a whole number throws here.
				this.dateMinThisYear = DateTime.Parse(von + Convert.ToInt16(this.cboBuchungsJahre.SelectedItem.ToString()));
				this.dateMaxThisYear = DateTime.Parse(bis + Convert.ToInt16(this.cboBuchungsJahre.SelectedItem.ToString()));
			}
			// From here on every line is appended with a trailing CRLF; the header line is put in
			// front only after all passes have run.
			this.buchungsstapel = string.Empty;
			// Format tag, version numbers, data category, format name and lock information of the
			// header come from constants and PropertiesClass and are the same for every batch.
			dheader.DATEV_Format_KZ = "EXTF";
			dheader.Versionsnummer = PropertiesClass.DatevVersionsnummer;
			dheader.Datenkategorie = Header.datenkategorie.Buchungsstapel;
			dheader.FormatName = Header.Formatname.Buchungsstapel;
			dheader.FormatVersion = PropertiesClass.Formatversion;
			dheader.Festschreibeinformationen = PropertiesClass.Festschreibeinformation.ToString();
			// The creation timestamp uses today, padded the same way, independent of the chosen
			// period.
			string jahrHeute = DateTime.Today.Year.ToString();
			string monatHeute = DateTime.Today.Month.ToString();
			if (monatHeute.Length == 1)
			{
				monatHeute = "0" + monatHeute;
			}
			string tagHeute = DateTime.Today.Day.ToString();
			if (tagHeute.Length == 1)
			{
				tagHeute = "0" + tagHeute;
			}
			string datumHeute = jahrHeute + monatHeute + tagHeute;
			string uhrzeit = DateTime.Now.ToShortTimeString();
			datumHeute = datumHeute.Replace(".", string.Empty);
			uhrzeit = DateTime.Now.ToLongTimeString();
			uhrzeit = uhrzeit.Replace(":", string.Empty);
			// Erzeugt_am is the date text followed by the long time text without colons and the
			// fixed digits "237". With a culture that writes the time as 14:05:09, the time part
			// is 140509.
			string erzeugtAm = datumHeute + uhrzeit + "237";
			dheader.Erzeugt_am = erzeugtAm + string.Empty;
			// Importiert stays empty, Herkunft is the fixed code "RE", and the consultant and
			// client numbers come from PropertiesClass.
			dheader.Importiert = string.Empty;
			dheader.Herkunft = "RE";
			dheader.Berater = PropertiesClass.BeraterNummer;
			dheader.Mandant = PropertiesClass.MandantenNummer;
			// Month and day of the configured fiscal year start are padded to two digits, so a
			// start in month 7 on day 1 gives "07" and "01".
			string wjBeginn = string.Empty;
			string wjMonat = PropertiesClass.BeginnDesGeschaeftsjahres.Month.ToString();
			string wjTag = PropertiesClass.BeginnDesGeschaeftsjahres.Day.ToString();
			if (wjMonat.Length == 1)
			{
				wjMonat = "0" + wjMonat;
			}
			if (wjTag.Length == 1)
			{
				wjTag = "0" + wjTag;
			}
			// wjBeginnDiesesJahr is that start in the current calendar year, parsed as
			// day.month.year with the current culture. It decides below whether the fiscal year
			// began this calendar year or the one before.
			DateTime wjBeginnDiesesJahr = DateTime.Parse(string.Concat(new string[]
			{
				wjTag,
				".",
				wjMonat,
				".",
				DateTime.Today.Year.ToString()
			}));
			DateTime.Parse(wjTag + "." + wjMonat + "." + jahrHeute);
			// The fiscal year start is derived as follows. Without a deviating fiscal year, it
			// uses the period's year. Otherwise, if this year's start date is still ahead, it
			// uses last year's start; if it is today or has passed, it uses this year's.
			if (PropertiesClass.nutzeKeinAbweichendesWirtschaftjahr)
			{
				wjBeginn = this.dateMinThisYear.Year.ToString() + wjMonat + wjTag;
			}
			else if (wjBeginnDiesesJahr > DateTime.Today)
			{
				// With a start of month 7 day 1 and today in month 3, this year's start still lies
				// ahead, so the previous year followed by 0701 is written.
				wjBeginn = DateTime.Today.AddYears(-1).Year.ToString() + wjMonat + wjTag;
			}
			else
			{
				wjBeginn = DateTime.Today.Year.ToString() + wjMonat + wjTag;
			}
			dheader.WJ_Beginn = wjBeginn;
			// Sachkontenlaenge is copied from PropertiesClass as text, and WKZ is fixed to EUR for
			// the whole batch.
			dheader.Sachkontenlaenge = PropertiesClass.Sachkontenlaenge.ToString();
			dheader.WKZ = "EUR";
			// NutzeSmartConfig picks one of two layouts, fixed headings or headings built from
			// buchungsstapelConfig. Every data line below tests the same flag and uses the
			// matching serializer, so headings and columns stay in step.
			if (!PropertiesClass.NutzeSmartConfig)
			{
				this.buchungsstapel = this.buchungsstapel + Buchungsstapel.getUeberschriften() + "\r\n";
			}
			else
			{
				this.buchungsstapel = this.buchungsstapel + Buchungsstapel.getDatensatzHeadersBAsedOnSmartConfig(this.buchungsstapelConfig) + "\r\n";
			}
			// debitorenDict is cleared and refilled on each call, keyed by participant TNID; when
			// several management entries point to the same participant, the first one met is kept.
			this.debitorenDict.Clear();
			// verarbeiteteTermine holds every cash entry booked or recorded in this run, keyed by
			// AutoIDCashTermin. All passes check it before booking, and with mitEntwertung its
			// keys are exactly the entries stamped with the new batch number.
			Dictionary<int, tblCashTermine> verarbeiteteTermine = new Dictionary<int, tblCashTermine>();
			Dictionary<int, tblCashTermine> kassenTermine = new Dictionary<int, tblCashTermine>();
			// Maps an organizer id from column VID to its account row from dtKontenBonitas.
			// Dictionary.Add throws if two rows share a VID, and Convert.ToInt32 throws on a VID
			// that is not a whole number.
			Dictionary<int, DataRow> dict_VeranstalterIDMitBonitasKonto = new Dictionary<int, DataRow>();
			foreach (DataRow kontoZeile in this.dtKontenBonitas().Rows)
			{
				dict_VeranstalterIDMitBonitasKonto.Add(Convert.ToInt32(kontoZeile["VID"].ToString()), kontoZeile);
			}
			// All reads of the three passes share this unit of work, including the XPQuery lookups
			// of course timelines; the stamping at the end loads the entries again through
			// dbLookUp.
			using (DevExpress.Xpo.UnitOfWork unitOfWork = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
			{
				using (DevExpress.Xpo.XPCollection<tblDebitorenKreditorenManagement> debitorenCollection = new DevExpress.Xpo.XPCollection<tblDebitorenKreditorenManagement>(unitOfWork))
				{
					// The collection is loaded and filtered in memory; entries without a
					// participant reference are left out of debitorenDict.
					foreach (tblDebitorenKreditorenManagement debitor in from c in debitorenCollection
						where c.RefTotblTeilnehmerDeKr != null
						select c)
					{
						if (!this.debitorenDict.ContainsKey(debitor.RefTotblTeilnehmerDeKr.TNID))
						{
							this.debitorenDict.Add(debitor.RefTotblTeilnehmerDeKr.TNID, debitor);
						}
					}
				}
				// cashCollection holds all cash entries, not only those of the period. The group
				// scans below run over it, so members outside the period are booked together with
				// their group.
				using (DevExpress.Xpo.XPCollection<tblCashTermine> cashCollection = new DevExpress.Xpo.XPCollection<tblCashTermine>(unitOfWork))
				{
					// Adding 23 hours and 59 minutes moves the end bound from midnight to 23:59 of
					// the last day, so entries created on that day are included; anything stamped
					// after 23:59:00 falls outside.
					this.dateMaxThisYear = this.dateMaxThisYear.AddHours(23.0);
					this.dateMaxThisYear = this.dateMaxThisYear.AddMinutes(59.0);
					// In the normal mode entries are chosen by document creation date within the
					// bounds, with dunning level 0 and a tariff not listed in ExcludedTarifIDs.
					// ToList fixes this selection, which the product branches later query again.
					if (!this.UsePredefienedStapel)
					{
						this.termineImZeitraum = (from cash in cashCollection
							where cash.dokErstelltAm >= this.dateMinThisYear && cash.dokErstelltAm <= this.dateMaxThisYear && cash.Mahnstufe == 0 && !PropertiesClass.ExcludedTarifIDs.Contains(cash.ReferenzTeilnehmerTarif.RefIDToTarif.AutoIDMitgliedschaft)
							select cash).ToList();
						// With an organizer chosen, the list is narrowed to entries whose
						// VeranstalterAdresseID equals its TNID; this reassignment is a deferred
						// query over the list just built.
						if (this.veranstalter != null)
						{
							this.termineImZeitraum = from c1 in this.termineImZeitraum
								where c1.VeranstalterAdresseID == this.veranstalter.TNID
								select c1;
						}
					}
					else
					{
						// With UsePredefienedStapel an existing batch is exported again: every
						// non-cancelled entry carrying StapelID is taken, regardless of date,
						// dunning level or transfer flag.
						this.termineImZeitraum = (from x in cashCollection
							where x.BuchhaltungsstapelNummer == this.StapelID && !x.entwertet
							select x).ToList();
					}
					// Each entry of the selection is visited once, but a group is booked only at
					// its first member; later members are already in verarbeiteteTermine and
					// skipped.
					foreach (tblCashTermine cashTermin in this.termineImZeitraum)
					{
						// summeCash adds up CashBetrag of the entries gathered for this entry's
						// group or credit note. With zero-euro conversion off, lines are written
						// only when it ends above zero.
						decimal summeCash = 0m;
						// In the normal mode an entry must not be transferred yet, must have
						// processedSpecialESR set and a docID above 1. A predefined batch skips
						// these three checks.
						if ((!cashTermin.inBuchhaltungUebertragen && cashTermin.processedSpecialESR && cashTermin.docID > 1) || this.UsePredefienedStapel)
						{
							// dtUST is shared across entries, so it is emptied here and refilled
							// with the tax rows of the current group only; each row then becomes
							// one booking line.
							this.dtUST.Rows.Clear();
							InvoiceTotalValuesOnDocumentCollection invoiceValues = cashTermin.getValuesfromInvoicePrintig();
							if (invoiceValues.InvoiceValueCollection.Count > 0)
							{
								InvoiceTotalValuesOnDocument totalLine = invoiceValues.InvoiceValueCollection.Where(x => x.LineType == InvoiceTotalValuesOnDocument.lineType.Total).FirstOrDefault();
								decimal bruttoValue = totalLine.BruttoValue;
							}
							// The invoice pass runs for an entry not yet booked that belongs to an
							// invoice group, that is, whose GroupForSummaryInt is above 0.
							if (!verarbeiteteTermine.ContainsKey(cashTermin.AutoIDCashTermin) && cashTermin.GroupForSummaryInt > 0)
							{
								// All non-cancelled entries of the same invoice group with dunning
								// level 0, the current one included, are recorded and their tax
								// rows gathered, so one invoice yields one set of lines however
								// many entries it spans.
								foreach (tblCashTermine gruppenTermin in cashCollection)
								{
									if (gruppenTermin.GroupForSummaryInt == cashTermin.GroupForSummaryInt && !gruppenTermin.entwertet && !verarbeiteteTermine.ContainsKey(gruppenTermin.AutoIDCashTermin) && gruppenTermin.Mahnstufe == 0)
									{
										verarbeiteteTermine.Add(gruppenTermin.AutoIDCashTermin, gruppenTermin);
										summeCash += gruppenTermin.CashBetrag;
										// UmsatzsteuerDetailBetraege is a stored text turned into
										// a table by Helpers.getdtUmsatzsteuerFromString; each of
										// its rows carries a net amount in NettoBetrag and a tax
										// rate in UST.
										DataTable ustTabelle = Helpers.getdtUmsatzsteuerFromString(gruppenTermin.UmsatzsteuerDetailBetraege);
										foreach (DataRow ustZeile in ustTabelle.Rows)
										{
											// The net amount is rewritten with a dot and parsed
											// with the invariant culture, so "12,50" becomes 12.50
											// whatever the machine culture; the rate in UST is
											// parsed with the current culture.
											ustZeile["NettoBetrag"] = ustZeile["NettoBetrag"].ToString().Replace(",", ".");
											decimal nettoBetrag = Convert.ToDecimal(ustZeile["NettoBetrag"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
											// addRowdtUmsatzsteuer returns the table that replaces
											// dtUST, so its result must be kept. It receives the
											// net amount, the rate and a true flag.
											this.dtUST = Helpers.addRowdtUmsatzsteuer(this.dtUST, nettoBetrag, Convert.ToDecimal(ustZeile["UST"].ToString()), true, null);
										}
									}
								}
								// The document number is the invoice group number with the prefix
								// "RE", unless EliminiereREMarker is set; group 815 gives "RE815"
								// or "815".
								string rechnungsnummer = string.Empty;
								if (PropertiesClass.EliminiereREMarker)
								{
									rechnungsnummer = cashTermin.GroupForSummaryInt.ToString();
								}
								else
								{
									rechnungsnummer = "RE" + cashTermin.GroupForSummaryInt.ToString();
								}
								// Product sales are not booked here. CreateDatevDataRowProducts
								// gets the group's non-cancelled entries from termineImZeitraum
								// and the flag true for the invoice case, and writes its own
								// lines.
								if (cashTermin.ReferenzTeilnehmerTarif.tarifKind == tblMitgliedschaft.tarifArt.Produktverkauf)
								{
									// Only entries inside the period selection are found here,
									// although the group scan above recorded members from all cash
									// entries.
									IEnumerable<tblCashTermine> produktTermine = from termin in this.termineImZeitraum
										where termin.GroupForSummaryInt == cashTermin.GroupForSummaryInt && !termin.entwertet
										select termin;
									this.CreateDatevDataRowProducts(produktTermine.ToList(), unitOfWork, true);
								}
								else
								{
									// For all other tariffs the lines are built here. Course
									// label, booking name and mapped course are worked out once
									// per group and shared by all its tax lines.
									string kursBezeichnung = string.Empty;
									string buchungsName = string.Empty;
									tblKursTimelineMainEntry gemappterKurs = null;
									// With a course, the label is its course number after Umlaute
									// and replaceUnSupportedSigns.
									if (cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
									{
										string kursnummer = cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer;
										kursnummer = kursnummer.Umlaute();
										kursnummer = kursnummer.replaceUnSupportedSigns();
										kursBezeichnung = kursnummer;
									}
									else
									{
										// Without a course, the label is built from the tariff
										// description, cleaned the same way.
										string tarifBeschreibung = cashTermin.ReferenzTeilnehmerTarif.RefIDToTarif.Description;
										tarifBeschreibung = tarifBeschreibung.Umlaute();
										tarifBeschreibung = tarifBeschreibung.replaceUnSupportedSigns();
										// The tariff-to-course mapper takes, among the tariffs
										// sharing this entry's VerrechnungsID, the one with the
										// highest AutoIDNMTeilnehmerTarife and uses its course.
										// Any exception, such as an empty list, is swallowed and
										// leaves gemappterKurs null.
										if (PropertiesClass.nutzeTarifToKursmapper)
										{
											try
											{
												tblTarifeTeilnehmer verrechnungsID = cashTermin.ReferenzTeilnehmerTarif.VerrechnungsID;
												List<tblTarifeTeilnehmer> tarifByVerrechnungsID = dbLookUp.getTarifByVerrechnungsID(verrechnungsID);
												gemappterKurs = tarifByVerrechnungsID.OrderBy(x => x.AutoIDNMTeilnehmerTarife).LastOrDefault().GuidIDFromCourse;
											}
											catch
											{
											}
										}
										string tarifKennung = "V" + cashTermin.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();
										// The description is cut so that it and the "V" tag fit in
										// 12 characters. Tariff id 1234 gives "V1234", five
										// characters, so at most seven description characters
										// remain; an id of 12 or more digits leaves none, as
										// Math.Max stops a negative length.
										tarifBeschreibung = tarifBeschreibung.Substring(0, Math.Max(0, Math.Min(tarifBeschreibung.Length, 12 - tarifKennung.Length)));
										kursBezeichnung = tarifBeschreibung + tarifKennung;
										// Appending " KNR: " and the mapped course number makes
										// the label longer than 12 characters; it is cut back to
										// 12 inside the line loop.
										if (gemappterKurs != null)
										{
											kursBezeichnung = kursBezeichnung + " KNR: " + gemappterKurs.Kursnummer;
										}
									}
									// Belegfeld2 has two candidates. belegfeld2Datum is preferred,
									// and belegfeld2Alternativ is used only when the preferred one
									// stays empty. Each date is written as day, month and the last
									// two digits of the year.
									string belegfeld2Datum = string.Empty;
									string belegfeld2Alternativ = string.Empty;
									// The whole Belegfeld2 choice sits in a try with an empty
									// catch. Any failure, such as a missing Besteller, leaves both
									// candidates as they were set so far, usually empty.
									try
									{
										if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.EnddatumDerLeistungsperiodeMonat)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											// The XPQuery runs against the database for the course
											// linked to the tariff; Count and the following Max
											// each run the query.
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime kursEnde = (from x in kursZeiten
													select x.EndTime).Max();
												DateTime hilfsDatum = kursEnde;
												// The end date is moved one month on,
												// FirstDateOfTheMonth is taken and one day is
												// subtracted. Assuming FirstDateOfTheMonth returns
												// day 1, an end on the 14th of a 30-day month gives
												// the 30th.
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												// Substring(2, 2) of a four-digit year keeps its
												// last two digits. add0IfNeeded is applied to day
												// and month before the year is appended.
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												// Without timeline entries, the last day of the
												// month of the tariff's ToDate is used. It is stored
												// as the alternative, so it applies only while the
												// preferred value stays empty.
												DateTime hilfsDatum = cashTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumAnfang)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime stichtag = (from x in kursZeiten
													select x.StartTime).Min();
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime hilfsDatum = cashTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumEnde)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime stichtag = (from x in kursZeiten
													select x.EndTime).Max();
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime hilfsDatum = cashTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Belegdatum)
										{
											DateTime stichtag = cashTermin.dokErstelltAm;
											string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
											string tagText = this.add0IfNeeded(stichtag.Day.ToString());
											belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.BelegdatumNachKursbeginnDatumDesKursesVorKursbeginn)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime kursBeginn = (from x in kursZeiten
													select x.StartTime).Min();
												if (kursBeginn <= cashTermin.dokErstelltAm)
												{
													DateTime stichtag = cashTermin.dokErstelltAm;
													string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
													string tagText = this.add0IfNeeded(stichtag.Day.ToString());
													belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
												}
												else
												{
													DateTime stichtag = kursBeginn;
													string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
													string tagText = this.add0IfNeeded(stichtag.Day.ToString());
													belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
												}
											}
											else
											{
												DateTime hilfsDatum = cashTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Faelligkeitstermin)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime kursBeginn = (from x in kursZeiten
													select x.StartTime).Min();
												// The regular due date lies
												// AllgemeineFaelligkeitInTagen days before the
												// course start. With a start on day 20 and 14 days,
												// it is day 6: a document from day 3 is due on day
												// 6, while a document from day 10 is past it and is
												// instead due the configured alternative number of
												// days after its own date.
												DateTime faelligkeitVorKurs = kursBeginn.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
												DateTime stichtag;
												if (faelligkeitVorKurs >= cashTermin.dokErstelltAm)
												{
													stichtag = kursBeginn.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
												}
												else
												{
													stichtag = cashTermin.dokErstelltAm.AddDays(PropertiesClass.AlternativeFaelligkeitBeiUeberschreitenDerUrspruenglichenFaelligkeitDurchRechnungslegung);
												}
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												// Without course timeline entries, the due date is
												// the document date plus a fixed 30 days, stored as
												// the alternative.
												DateTime stichtag = cashTermin.dokErstelltAm.AddDays(30.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Kundennummer)
										{
											// Kundennummer mode writes ZusatzID of the Besteller.
											// When Besteller is null the exception is swallowed
											// and Belegfeld2 stays empty.
											belegfeld2Alternativ = cashTermin.Besteller.ZusatzID.ToString();
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
										{
											belegfeld2Datum = string.Empty;
										}
									}
									catch
									{
									}
									string belegfeld2 = string.Empty;
									// Example: with KursdatumEnde and no timeline entries,
									// belegfeld2Datum stays empty, so the month end of ToDate held
									// in belegfeld2Alternativ is used.
									if (!string.IsNullOrEmpty(belegfeld2Datum) || PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
									{
										belegfeld2 = belegfeld2Datum;
									}
									else
									{
										belegfeld2 = belegfeld2Alternativ;
									}
									// Belegdatum is the day and month of the document date only,
									// each padded to two digits: day 5 of month 11 gives "0511".
									string belegdatum = string.Empty;
									if (kursBezeichnung == null)
									{
										kursBezeichnung = string.Empty;
									}
									string belegTag = cashTermin.dokErstelltAm.Day.ToString();
									if (belegTag.Length == 1)
									{
										belegTag = "0" + belegTag;
									}
									string belegMonat = cashTermin.dokErstelltAm.Month.ToString();
									if (belegMonat.Length == 1)
									{
										belegMonat = "0" + belegMonat;
									}
									belegdatum = belegTag + belegMonat;
									// The debtor is the Besteller when one is set with a TNID
									// other than 0, otherwise the participant of the tariff. Name,
									// id and internal flag always come from the same person.
									int teilnehmerID = 0;
									internExtern mitarbeiterArt;
									if (cashTermin.Besteller != null && cashTermin.Besteller.TNID != 0)
									{
										buchungsName = cashTermin.Besteller.DisplayName;
										teilnehmerID = cashTermin.Besteller.TNID;
										// mitarbeiterArt matters only for the organizer-row
										// lookups of revenue account and cost centre further down.
										if (cashTermin.Besteller.internerMitarbeiter)
										{
											mitarbeiterArt = internExtern.intern;
										}
										else
										{
											mitarbeiterArt = internExtern.extern1;
										}
									}
									else
									{
										buchungsName = cashTermin.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;
										teilnehmerID = cashTermin.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
										if (cashTermin.ReferenzTeilnehmerTarif.RefToTeilnehmer.internerMitarbeiter)
										{
											mitarbeiterArt = internExtern.intern;
										}
										else
										{
											mitarbeiterArt = internExtern.extern1;
										}
									}
									tblDebitorenKreditorenManagement debitorEintrag;
									this.debitorenDict.TryGetValue(teilnehmerID, out debitorEintrag);
									string debitorKonto = string.Empty;
									// The debtor account comes from getDebitorenKonto for the
									// participant, who is loaded again by id through dbLookUp.
									debitorKonto = this.getDebitorenKonto(dbLookUp.getTeilnehmerByID(teilnehmerID));
									// The organizer id selects, for every line, the account row
									// used for the revenue and cost centre lookups.
									int veranstalterAdresseID = cashTermin.VeranstalterAdresseID;
									InvoiceTotalValuesOnDocumentCollection rechnungsWerte = cashTermin.getValuesfromInvoicePrintig();
									// summeUST adds each tax row's net plus tax, rounded to cents
									// away from zero, so it can be compared with the printed
									// invoice.
									decimal summeUST = 0m;
									foreach (DataRow summenZeile in this.dtUST.Rows)
									{
										decimal netto = Convert.ToDecimal(summenZeile["NettoBetrag"].ToString());
										decimal steuerBetrag = Convert.ToDecimal(summenZeile["USTBetrag"].ToString());
										summeUST += Math.Round(netto + steuerBetrag, 2, MidpointRounding.AwayFromZero);
									}
									bool differenzKorrigieren = false;
									decimal differenz = 0m;
									// When printed values exist and their Total lines do not sum
									// to summeUST, the difference is later taken off the first
									// line. Rows of 10.00 net with 1.90 tax and 4.50 net with
									// 0.855 tax give 11.90 + 5.36 = 17.26. A printed total of
									// 17.25 makes differenz 0.01, so the first line becomes 11.89.
									if (rechnungsWerte.InvoiceValueCollection.Count > 0 && summeUST != (from x in rechnungsWerte.InvoiceValueCollection
										where x.LineType == InvoiceTotalValuesOnDocument.lineType.Total
										select x).Sum(x => x.BruttoValue))
									{
										differenz = summeUST - (from x in rechnungsWerte.InvoiceValueCollection
											where x.LineType == InvoiceTotalValuesOnDocument.lineType.Total
											select x).Sum(x => x.BruttoValue);
										differenzKorrigieren = true;
										// If the rows carry an amount but the printed total is
										// zero, no correction is made for this invoice.
										if (summeUST > 0m && (from x in rechnungsWerte.InvoiceValueCollection
											where x.LineType == InvoiceTotalValuesOnDocument.lineType.Total
											select x).Sum(x => x.BruttoValue) == 0m)
										{
											differenzKorrigieren = false;
										}
									}
									// Each dtUST row becomes one new Buchungsstapel record, so an
									// invoice with two tax rates yields two lines.
									foreach (DataRow buchungsZeile in this.dtUST.Rows)
									{
										Buchungsstapel datensatz = new Buchungsstapel();
										decimal netto = Convert.ToDecimal(buchungsZeile["NettoBetrag"].ToString());
										decimal steuerBetrag = Convert.ToDecimal(buchungsZeile["USTBetrag"].ToString());
										// The line amount is net plus tax without rounding; any
										// rounding is left to getCurVal.
										decimal umsatz = netto + steuerBetrag;
										// The flag is reset at once, so the difference is taken
										// from the first line only.
										if (differenzKorrigieren)
										{
											umsatz -= differenz;
											differenzKorrigieren = false;
										}
										datensatz.Umsatz = this.getCurVal(umsatz);
										// Invoices are booked with "S" on the debtor account.
										datensatz.Soll_haben_Kennzeichen = "S";
										datensatz.Konto = debitorKonto;
										datensatz.Belegdatum = belegdatum;
										datensatz.Belegfeld1 = rechnungsnummer;
										if (kursBezeichnung.Length > 12)
										{
											kursBezeichnung = kursBezeichnung.Substring(0, 12);
										}
										datensatz.Belegfeld2 = belegfeld2;
										// The booking text is the debtor's name, cut to 59
										// characters.
										if (buchungsName.Length > 59)
										{
											buchungsName = buchungsName.Substring(0, 59);
										}
										datensatz.Buchungstext = buchungsName;
										datensatz.Festschreibung = datevsettingsGlobal.datevPropertiesGlobal.Festschreibeinformation.ToString();
										// With KursnummerSchreiben, the second cost centre is the
										// entry's course number without hyphens, so "23-104"
										// becomes "23104".
										if (PropertiesClass.KostenstellenFeld2 == PropertiesForDatev.kostenstellen2Nutzung.KursnummerSchreiben)
										{
											datensatz.Kost2_Kostenstelle = cashTermin.Kursnummer.Replace("-", string.Empty);
										}
										// The organizer's account row is looked up for each line.
										// An organizer without a row falls back to the first row
										// of dtKontenBonitas, which is loaded again for this.
										DataRow kontoZeileVeranstalter = null;
										dict_VeranstalterIDMitBonitasKonto.TryGetValue(veranstalterAdresseID, out kontoZeileVeranstalter);
										if (kontoZeileVeranstalter == null)
										{
											kontoZeileVeranstalter = this.dtKontenBonitas().Rows[0];
										}
										// Under customer override rules, revenue account and first
										// cost centre come from the course when there is no mapped
										// course, from the tariff's base revenue fields when there
										// is neither, and from the mapped course otherwise.
										if (PropertiesClass.VersionOfk3ExportOptions == PropertiesForDatev.k3ToDatevVersion.specificSetupWithCustomerOverriteRules)
										{
											if (gemappterKurs == null && cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
											{
												datensatz.Gegenkonto_ohne_BU = cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.revenueAccount.ToString();
												datensatz.Kost1_Kostenstelle = cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();
											}
											else if (gemappterKurs == null && cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse == null)
											{
												datensatz.Gegenkonto_ohne_BU = cashTermin.ReferenzTeilnehmerTarif.RefIDToTarif.ErloeskontoGrundumsatz;
												datensatz.Kost1_Kostenstelle = cashTermin.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;
											}
											else
											{
												datensatz.Gegenkonto_ohne_BU = gemappterKurs.revenueAccount.ToString();
												datensatz.Kost1_Kostenstelle = gemappterKurs.CostCentre.ToString();
											}
										}
										else
										{
											// Otherwise the revenue account is taken from the
											// chart of accounts by tax rate, from the products, or
											// from the organizer row together with the internal or
											// external flag.
											if (Kontenrahmen.nutzeKontenrahmenErlöskonten)
											{
												datensatz.Gegenkonto_ohne_BU = this.lookUpErlöskontoSKR(buchungsZeile["UST"].ToString());
											}
											else if (Kontenrahmen.ErlöskontenQuelle == CKontenRahmen.erloeskontenSource.FromProducts)
											{
												// The rate text is parsed with the invariant culture
												// after any comma is turned into a dot, so "19,00"
												// gives 19.00 for lookUpErlöskonto.
												string steuerText = buchungsZeile["UST"].ToString().Replace(",", ".");
												decimal steuer = Convert.ToDecimal(steuerText, System.Globalization.CultureInfo.InvariantCulture);
												this.lookUpErlöskonto(datensatz, cashTermin.ReferenzTeilnehmerTarif, cashTermin, steuer);
											}
											else
											{
												this.lookUpErlöskonto(mitarbeiterArt, datensatz, kontoZeileVeranstalter, buchungsZeile["UST"].ToString());
												this.lookUpKostenstelle(mitarbeiterArt, datensatz, kontoZeileVeranstalter, buchungsZeile["UST"].ToString());
											}
											// The first cost centre is then set from the course,
											// the tariff or the mapped course, overwriting any
											// value lookUpKostenstelle stored just before.
											if (gemappterKurs == null && cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
											{
												datensatz.Kost1_Kostenstelle = cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();
											}
											else if (gemappterKurs == null && cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse == null)
											{
												datensatz.Kost1_Kostenstelle = cashTermin.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;
											}
											else
											{
												datensatz.Kost1_Kostenstelle = gemappterKurs.CostCentre.ToString();
											}
										}
										// With zero-euro conversion off, a line is written only
										// when the gathered cash amount is above zero; with it on,
										// every line is written.
										if (!PropertiesClass.KonvertiereNullEuroRechungenZuCentRechnungen && summeCash > 0m)
										{
											if (!PropertiesClass.NutzeSmartConfig)
											{
												this.buchungsstapel = this.buchungsstapel + datensatz.getDatensatz() + "\r\n";
											}
											else
											{
												this.buchungsstapel = this.buchungsstapel + datensatz.getDatensatzBAsedOnSmartConfig(this.buchungsstapelConfig) + "\r\n";
											}
										}
										else if (PropertiesClass.KonvertiereNullEuroRechungenZuCentRechnungen)
										{
											if (!PropertiesClass.NutzeSmartConfig)
											{
												this.buchungsstapel = this.buchungsstapel + datensatz.getDatensatz() + "\r\n";
											}
											else
											{
												this.buchungsstapel = this.buchungsstapel + datensatz.getDatensatzBAsedOnSmartConfig(this.buchungsstapelConfig) + "\r\n";
											}
										}
									}
								}
							}
							// The credit note pass runs for entries with GroupForGutschrift above
							// 0 that the invoice pass has not recorded.
							if (!verarbeiteteTermine.ContainsKey(cashTermin.AutoIDCashTermin) && cashTermin.GroupForGutschrift > 0)
							{
								// This scan gathers every cash entry of the same credit note
								// group, cancelled or not and at any dunning level, unlike the
								// invoice group scan.
								foreach (tblCashTermine gutschriftsTermin in cashCollection)
								{
									if (gutschriftsTermin.GroupForGutschrift == cashTermin.GroupForGutschrift && !verarbeiteteTermine.ContainsKey(gutschriftsTermin.AutoIDCashTermin))
									{
										// A member already recorded, for example by the invoice
										// pass, is skipped and not booked twice.
										verarbeiteteTermine.Add(gutschriftsTermin.AutoIDCashTermin, gutschriftsTermin);
										summeCash += gutschriftsTermin.CashBetrag;
										DataTable ustTabelle = Helpers.getdtUmsatzsteuerFromString(gutschriftsTermin.UmsatzsteuerDetailBetraege);
										foreach (DataRow ustZeile in ustTabelle.Rows)
										{
											ustZeile["NettoBetrag"] = ustZeile["NettoBetrag"].ToString().Replace(",", ".");
											decimal nettoBetrag = Convert.ToDecimal(ustZeile["NettoBetrag"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
											this.dtUST = Helpers.addRowdtUmsatzsteuer(this.dtUST, nettoBetrag, Convert.ToDecimal(ustZeile["UST"].ToString()), true, null);
										}
									}
								}
								// Product credit notes go to CreateDatevDataRowProducts with the
								// flag false.
								if (cashTermin.ReferenzTeilnehmerTarif.tarifKind == tblMitgliedschaft.tarifArt.Produktverkauf)
								{
									IEnumerable<tblCashTermine> produktTermine = from termin in this.termineImZeitraum
										where termin.GroupForGutschrift == cashTermin.GroupForGutschrift && !termin.entwertet
										select termin;
									this.CreateDatevDataRowProducts(produktTermine.ToList(), unitOfWork, false);
								}
								else
								{
									// The credit note number is "GU" plus the group, and the
									// original invoice is loaded through UrsprungsrechungsID. Its
									// invoice group number, without "RE", is used when
									// NutzeBeleginfoArtFuerGutschriftsnummer is set, and stays
									// empty if no invoice is found.
									string gutschriftsnummer = "GU" + cashTermin.GroupForGutschrift.ToString();
									tblCashTermine ursprungsRechnung = dbLookUp.getCashTerminByID(cashTermin.UrsprungsrechungsID, unitOfWork);
									string ursprungsRechnungsnummer = string.Empty;
									if (ursprungsRechnung != null)
									{
										ursprungsRechnungsnummer = ursprungsRechnung.GroupForSummaryInt.ToString();
									}
									// Course label and mapped course follow the same rules as in
									// the invoice pass.
									string kursBezeichnung = string.Empty;
									string buchungsName = string.Empty;
									tblKursTimelineMainEntry gemappterKurs = null;
									if (cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
									{
										string kursnummer = cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer;
										kursnummer = kursnummer.Umlaute();
										kursnummer = kursnummer.replaceUnSupportedSigns();
										kursBezeichnung = kursnummer;
									}
									else
									{
										string tarifBeschreibung = cashTermin.ReferenzTeilnehmerTarif.RefIDToTarif.Description;
										tarifBeschreibung = tarifBeschreibung.Umlaute();
										tarifBeschreibung = tarifBeschreibung.replaceUnSupportedSigns();
										if (PropertiesClass.nutzeTarifToKursmapper)
										{
											try
											{
												tblTarifeTeilnehmer verrechnungsID = cashTermin.ReferenzTeilnehmerTarif.VerrechnungsID;
												List<tblTarifeTeilnehmer> tarifByVerrechnungsID = dbLookUp.getTarifByVerrechnungsID(verrechnungsID);
												gemappterKurs = tarifByVerrechnungsID.OrderBy(x => x.AutoIDNMTeilnehmerTarife).LastOrDefault().GuidIDFromCourse;
											}
											catch
											{
											}
										}
										string tarifKennung = "V" + cashTermin.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();
										tarifBeschreibung = tarifBeschreibung.Substring(0, Math.Max(0, Math.Min(tarifBeschreibung.Length, 12 - tarifKennung.Length)));
										kursBezeichnung = tarifBeschreibung + tarifKennung;
										if (gemappterKurs != null)
										{
											kursBezeichnung = kursBezeichnung + " KNR: " + gemappterKurs.Kursnummer;
										}
									}
									// Belegdatum is the day and month of the credit note's own
									// document date.
									string belegdatum = string.Empty;
									if (kursBezeichnung == null)
									{
										kursBezeichnung = string.Empty;
									}
									string belegTag = cashTermin.dokErstelltAm.Day.ToString();
									if (belegTag.Length == 1)
									{
										belegTag = "0" + belegTag;
									}
									string belegMonat = cashTermin.dokErstelltAm.Month.ToString();
									if (belegMonat.Length == 1)
									{
										belegMonat = "0" + belegMonat;
									}
									belegdatum = belegTag + belegMonat;
									int teilnehmerID = 0;
									internExtern mitarbeiterArt;
									if (cashTermin.Besteller != null && cashTermin.Besteller.TNID != 0)
									{
										buchungsName = cashTermin.Besteller.DisplayName;
										teilnehmerID = cashTermin.Besteller.TNID;
										if (cashTermin.Besteller.internerMitarbeiter)
										{
											mitarbeiterArt = internExtern.intern;
										}
										else
										{
											mitarbeiterArt = internExtern.extern1;
										}
									}
									else
									{
										buchungsName = cashTermin.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;
										teilnehmerID = cashTermin.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
										if (cashTermin.ReferenzTeilnehmerTarif.RefToTeilnehmer.internerMitarbeiter)
										{
											mitarbeiterArt = internExtern.intern;
										}
										else
										{
											mitarbeiterArt = internExtern.extern1;
										}
									}
									string debitorKonto = string.Empty;
									debitorKonto = this.getDebitorenKonto(dbLookUp.getTeilnehmerByID(teilnehmerID));
									int veranstalterAdresseID = cashTermin.VeranstalterAdresseID;
									// The Belegfeld2 candidates are chosen by the same configured
									// mode as for invoices, from this credit note's tariff and
									// dates.
									string belegfeld2Datum = string.Empty;
									string belegfeld2Alternativ = string.Empty;
									try
									{
										if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.EnddatumDerLeistungsperiodeMonat)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime kursEnde = (from x in kursZeiten
													select x.EndTime).Max();
												DateTime hilfsDatum = kursEnde;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime hilfsDatum = cashTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumAnfang)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime stichtag = (from x in kursZeiten
													select x.StartTime).Min();
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime hilfsDatum = cashTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumEnde)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime stichtag = (from x in kursZeiten
													select x.EndTime).Max();
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime hilfsDatum = cashTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Belegdatum)
										{
											DateTime stichtag = cashTermin.dokErstelltAm;
											string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
											string tagText = this.add0IfNeeded(stichtag.Day.ToString());
											belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.BelegdatumNachKursbeginnDatumDesKursesVorKursbeginn)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime kursBeginn = (from x in kursZeiten
													select x.StartTime).Min();
												if (kursBeginn <= cashTermin.dokErstelltAm)
												{
													DateTime stichtag = cashTermin.dokErstelltAm;
													string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
													string tagText = this.add0IfNeeded(stichtag.Day.ToString());
													belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
												}
												else
												{
													DateTime stichtag = kursBeginn;
													string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
													string tagText = this.add0IfNeeded(stichtag.Day.ToString());
													belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
												}
											}
											else
											{
												DateTime hilfsDatum = cashTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Faelligkeitstermin)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime kursBeginn = (from x in kursZeiten
													select x.StartTime).Min();
												DateTime faelligkeitVorKurs = kursBeginn.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
												DateTime stichtag;
												if (faelligkeitVorKurs >= cashTermin.dokErstelltAm)
												{
													stichtag = kursBeginn.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
												}
												else
												{
													stichtag = cashTermin.dokErstelltAm.AddDays(PropertiesClass.AlternativeFaelligkeitBeiUeberschreitenDerUrspruenglichenFaelligkeitDurchRechnungslegung);
												}
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime stichtag = cashTermin.dokErstelltAm.AddDays(30.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Kundennummer)
										{
											belegfeld2Alternativ = cashTermin.Besteller.ZusatzID.ToString();
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
										{
											belegfeld2Datum = string.Empty;
										}
									}
									catch
									{
									}
									string belegfeld2 = string.Empty;
									if (!string.IsNullOrEmpty(belegfeld2Datum) || PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
									{
										belegfeld2 = belegfeld2Datum;
									}
									else
									{
										belegfeld2 = belegfeld2Alternativ;
									}
									// Unlike the invoice pass, a printed total of zero still
									// triggers the correction here.
									InvoiceTotalValuesOnDocumentCollection rechnungsWerte = cashTermin.getValuesfromInvoicePrintig();
									decimal summeUST = 0m;
									foreach (DataRow summenZeile in this.dtUST.Rows)
									{
										decimal netto = Convert.ToDecimal(summenZeile["NettoBetrag"].ToString());
										decimal steuerBetrag = Convert.ToDecimal(summenZeile["USTBetrag"].ToString());
										summeUST += Math.Round(netto + steuerBetrag, 2, MidpointRounding.AwayFromZero);
									}
									bool differenzKorrigieren = false;
									decimal differenz = 0m;
									if (rechnungsWerte.InvoiceValueCollection.Count > 0 && summeUST != (from x in rechnungsWerte.InvoiceValueCollection
										where x.LineType == InvoiceTotalValuesOnDocument.lineType.Total
										select x).Sum(x => x.BruttoValue))
									{
										differenz = summeUST - (from x in rechnungsWerte.InvoiceValueCollection
											where x.LineType == InvoiceTotalValuesOnDocument.lineType.Total
											select x).Sum(x => x.BruttoValue);
										differenzKorrigieren = true;
									}
									foreach (DataRow buchungsZeile in this.dtUST.Rows)
									{
										Buchungsstapel datensatz = new Buchungsstapel();
										// Credit note lines take their amount from the
										// BruttoBetrag column of dtUST, not from net plus tax.
										decimal umsatz = Convert.ToDecimal(buchungsZeile["BruttoBetrag"].ToString());
										if (differenzKorrigieren)
										{
											umsatz -= differenz;
											differenzKorrigieren = false;
										}
										datensatz.Umsatz = this.getCurVal(umsatz);
										// Credit notes are booked with "H" on the debtor account.
										datensatz.Soll_haben_Kennzeichen = "H";
										datensatz.Konto = debitorKonto;
										datensatz.Belegdatum = belegdatum;
										// With NutzeBeleginfoArtFuerGutschriftsnummer, the line
										// carries the original invoice number in Belegfeld1,
										// Generalumkehr "1" and the credit note number as document
										// info content; otherwise Belegfeld1 is the credit note
										// number.
										if (PropertiesClass.NutzeBeleginfoArtFuerGutschriftsnummer)
										{
											datensatz.Belegfeld1 = ursprungsRechnungsnummer;
											datensatz.Generalumkehr = "1";
											datensatz.Beleginfo_Art_1 = "O-Rechnungsummer";
											datensatz.Beleginfo_Inhalt_1 = gutschriftsnummer;
										}
										else
										{
											datensatz.Belegfeld1 = gutschriftsnummer;
										}
										if (kursBezeichnung.Length > 12)
										{
											kursBezeichnung = kursBezeichnung.Substring(0, 12);
										}
										// Belegfeld2 is written only when a Belegfeld2 mode is
										// configured.
										if (PropertiesClass.Belegfeld2 != PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
										{
											datensatz.Belegfeld2 = belegfeld2;
										}
										// The booking text is the name, a space and the course
										// label of at most 12 characters, cut to 59 characters
										// overall.
										string buchungstext = buchungsName + " " + kursBezeichnung;
										if (buchungstext.Length > 59)
										{
											buchungstext = buchungstext.Substring(0, 59);
										}
										datensatz.Buchungstext = buchungstext;
										DataRow kontoZeileVeranstalter = null;
										if (PropertiesClass.KostenstellenFeld2 == PropertiesForDatev.kostenstellen2Nutzung.KursnummerSchreiben)
										{
											datensatz.Kost2_Kostenstelle = cashTermin.Kursnummer.Replace("-", string.Empty);
										}
										dict_VeranstalterIDMitBonitasKonto.TryGetValue(veranstalterAdresseID, out kontoZeileVeranstalter);
										if (kontoZeileVeranstalter == null)
										{
											kontoZeileVeranstalter = this.dtKontenBonitas().Rows[0];
										}
										if (PropertiesClass.VersionOfk3ExportOptions == PropertiesForDatev.k3ToDatevVersion.specificSetupWithCustomerOverriteRules)
										{
											if (gemappterKurs == null && cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
											{
												datensatz.Gegenkonto_ohne_BU = cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.revenueAccount.ToString();
												datensatz.Kost1_Kostenstelle = cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();
											}
											else if (gemappterKurs == null && cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse == null)
											{
												datensatz.Gegenkonto_ohne_BU = cashTermin.ReferenzTeilnehmerTarif.RefIDToTarif.ErloeskontoGrundumsatz;
												datensatz.Kost1_Kostenstelle = cashTermin.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;
											}
											else
											{
												datensatz.Gegenkonto_ohne_BU = gemappterKurs.revenueAccount.ToString();
												datensatz.Kost1_Kostenstelle = gemappterKurs.CostCentre.ToString();
											}
										}
										else
										{
											if (Kontenrahmen.nutzeKontenrahmenErlöskonten)
											{
												datensatz.Gegenkonto_ohne_BU = this.lookUpErlöskontoSKR(buchungsZeile["UST"].ToString());
											}
											else if (Kontenrahmen.ErlöskontenQuelle == CKontenRahmen.erloeskontenSource.FromProducts)
											{
												string steuerText = buchungsZeile["UST"].ToString().Replace(",", ".");
												decimal steuer = Convert.ToDecimal(steuerText, System.Globalization.CultureInfo.InvariantCulture);
												this.lookUpErlöskonto(datensatz, cashTermin.ReferenzTeilnehmerTarif, cashTermin, steuer);
											}
											else
											{
												this.lookUpErlöskonto(mitarbeiterArt, datensatz, kontoZeileVeranstalter, buchungsZeile["UST"].ToString());
												this.lookUpKostenstelle(mitarbeiterArt, datensatz, kontoZeileVeranstalter, buchungsZeile["UST"].ToString());
											}
											if (gemappterKurs == null && cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
											{
												datensatz.Kost1_Kostenstelle = cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();
											}
											else if (gemappterKurs == null && cashTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse == null)
											{
												datensatz.Kost1_Kostenstelle = cashTermin.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;
											}
											else
											{
												datensatz.Kost1_Kostenstelle = gemappterKurs.CostCentre.ToString();
											}
										}
										// The same write gate as for invoices applies: without
										// zero-euro conversion, a zero cash sum writes no line.
										if (!PropertiesClass.KonvertiereNullEuroRechungenZuCentRechnungen && summeCash > 0m)
										{
											if (!PropertiesClass.NutzeSmartConfig)
											{
												this.buchungsstapel = this.buchungsstapel + datensatz.getDatensatz() + "\r\n";
											}
											else
											{
												this.buchungsstapel = this.buchungsstapel + datensatz.getDatensatzBAsedOnSmartConfig(this.buchungsstapelConfig) + "\r\n";
											}
										}
										else if (PropertiesClass.KonvertiereNullEuroRechungenZuCentRechnungen)
										{
											if (!PropertiesClass.NutzeSmartConfig)
											{
												this.buchungsstapel = this.buchungsstapel + datensatz.getDatensatz() + "\r\n";
											}
											else
											{
												this.buchungsstapel = this.buchungsstapel + datensatz.getDatensatzBAsedOnSmartConfig(this.buchungsstapelConfig) + "\r\n";
											}
										}
									}
								}
							}
						}
					}
				}
				// The cancellation pass uses a fresh collection on the same unit of work and the
				// same verarbeiteteTermine, so entries already booked above are not booked again
				// as cancellations.
				using (DevExpress.Xpo.XPCollection<tblCashTermine> stornoCollection = new DevExpress.Xpo.XPCollection<tblCashTermine>(unitOfWork))
				{
					IEnumerable<tblCashTermine> stornoTermine = null;
					if (!this.UsePredefienedStapel)
					{
						// Without an organizer the query has no date bounds: every cancelled entry
						// not yet transferred, with an allowed tariff, is taken.
						if (this.veranstalter == null)
						{
							stornoTermine = from cash in stornoCollection
								where cash.entwertet && !cash.inBuchhaltungUebertragen && !PropertiesClass.ExcludedTarifIDs.Contains(cash.ReferenzTeilnehmerTarif.RefIDToTarif.AutoIDMitgliedschaft)
								select cash;
						}
						else
						{
							// With an organizer, a cancellation must also have
							// dateCreateCashTermine within the period bounds, a different date
							// field from the dokErstelltAm used for invoices.
							stornoTermine = from cash in stornoCollection
								where cash.entwertet && !cash.inBuchhaltungUebertragen && cash.VeranstalterAdresseID == this.veranstalter.TNID && this.dateMinThisYear <= cash.dateCreateCashTermine && this.dateMaxThisYear >= cash.dateCreateCashTermine && !PropertiesClass.ExcludedTarifIDs.Contains(cash.ReferenzTeilnehmerTarif.RefIDToTarif.AutoIDMitgliedschaft)
								select cash;
						}
					}
					else
					{
						// A predefined batch takes every cancelled entry carrying StapelID, with
						// no date check.
						stornoTermine = from x in stornoCollection
							where x.BuchhaltungsstapelNummer == this.StapelID && x.entwertet
							select x;
					}
					// The queries are deferred and run when this loop starts.
					foreach (tblCashTermine stornoTermin in stornoTermine)
					{
						// Only cancellations with a positive CashBetrag get lines; the others are
						// just recorded at the end of the loop body.
						if ((!stornoTermin.inBuchhaltungUebertragen || this.UsePredefienedStapel) && stornoTermin.CashBetrag > 0m)
						{
							this.dtUST.Rows.Clear();
							// Each cancelled invoice entry is booked alone with its own tax rows;
							// other members of its invoice group are not gathered here.
							if (!verarbeiteteTermine.ContainsKey(stornoTermin.AutoIDCashTermin) && stornoTermin.GroupForSummaryInt > 0)
							{
								verarbeiteteTermine.Add(stornoTermin.AutoIDCashTermin, stornoTermin);
								DataTable ustTabelle = Helpers.getdtUmsatzsteuerFromString(stornoTermin.UmsatzsteuerDetailBetraege);
								foreach (DataRow ustZeile in ustTabelle.Rows)
								{
									ustZeile["NettoBetrag"] = ustZeile["NettoBetrag"].ToString().Replace(",", ".");
									decimal nettoBetrag = Convert.ToDecimal(ustZeile["NettoBetrag"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
									this.dtUST = Helpers.addRowdtUmsatzsteuer(this.dtUST, nettoBetrag, Convert.ToDecimal(ustZeile["UST"].ToString()), true, null);
								}
								// Cancelled product sales go to CreateDatevDataRowProducts with
								// the flag true.
								if (stornoTermin.ReferenzTeilnehmerTarif.tarifKind == tblMitgliedschaft.tarifArt.Produktverkauf)
								{
									// Product cancellations are taken from this.termineImZeitraum, which
									// holds the invoice pass selection. Cancelled product entries
									// outside that selection are not found here.
									IEnumerable<tblCashTermine> produktTermine = from termin in this.termineImZeitraum
										where termin.GroupForSummaryInt == stornoTermin.GroupForSummaryInt && termin.entwertet
										select termin;
									this.CreateDatevDataRowProducts(produktTermine.ToList(), unitOfWork, true);
								}
								else
								{
									// The document number follows the same "RE" prefix rule as in
									// the invoice pass.
									string rechnungsnummer = string.Empty;
									if (PropertiesClass.EliminiereREMarker)
									{
										rechnungsnummer = stornoTermin.GroupForSummaryInt.ToString();
									}
									else
									{
										rechnungsnummer = "RE" + stornoTermin.GroupForSummaryInt.ToString();
									}
									string kursBezeichnung = string.Empty;
									string buchungsName = string.Empty;
									tblKursTimelineMainEntry gemappterKurs = null;
									if (stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
									{
										string kursnummer = stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer;
										kursnummer = kursnummer.Umlaute();
										kursnummer = kursnummer.replaceUnSupportedSigns();
										kursBezeichnung = kursnummer;
									}
									else
									{
										string tarifBeschreibung = stornoTermin.ReferenzTeilnehmerTarif.RefIDToTarif.Description;
										tarifBeschreibung = tarifBeschreibung.Umlaute();
										tarifBeschreibung = tarifBeschreibung.replaceUnSupportedSigns();
										if (PropertiesClass.nutzeTarifToKursmapper)
										{
											try
											{
												tblTarifeTeilnehmer verrechnungsID = stornoTermin.ReferenzTeilnehmerTarif.VerrechnungsID;
												List<tblTarifeTeilnehmer> tarifByVerrechnungsID = dbLookUp.getTarifByVerrechnungsID(verrechnungsID);
												gemappterKurs = tarifByVerrechnungsID.OrderBy(x => x.AutoIDNMTeilnehmerTarife).LastOrDefault().GuidIDFromCourse;
											}
											catch
											{
											}
										}
										string tarifKennung = "V" + stornoTermin.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();
										tarifBeschreibung = tarifBeschreibung.Substring(0, Math.Max(0, Math.Min(tarifBeschreibung.Length, 12 - tarifKennung.Length)));
										kursBezeichnung = tarifBeschreibung + tarifKennung;
										if (gemappterKurs != null)
										{
											kursBezeichnung = kursBezeichnung + " KNR: " + gemappterKurs.Kursnummer;
										}
									}
									// Belegfeld2 for a cancelled invoice is chosen by the same
									// modes, from the cancelled entry's own tariff and dates.
									string belegfeld2Datum = string.Empty;
									string belegfeld2Alternativ = string.Empty;
									try
									{
										if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.EnddatumDerLeistungsperiodeMonat)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime kursEnde = (from x in kursZeiten
													select x.EndTime).Max();
												DateTime hilfsDatum = kursEnde;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime hilfsDatum = stornoTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumAnfang)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime stichtag = (from x in kursZeiten
													select x.StartTime).Min();
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime hilfsDatum = stornoTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumEnde)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime stichtag = (from x in kursZeiten
													select x.EndTime).Max();
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime hilfsDatum = stornoTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Belegdatum)
										{
											DateTime stichtag = stornoTermin.dokErstelltAm;
											string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
											string tagText = this.add0IfNeeded(stichtag.Day.ToString());
											belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.BelegdatumNachKursbeginnDatumDesKursesVorKursbeginn)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime kursBeginn = (from x in kursZeiten
													select x.StartTime).Min();
												if (kursBeginn <= stornoTermin.dokErstelltAm)
												{
													DateTime stichtag = stornoTermin.dokErstelltAm;
													string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
													string tagText = this.add0IfNeeded(stichtag.Day.ToString());
													belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
												}
												else
												{
													DateTime stichtag = kursBeginn;
													string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
													string tagText = this.add0IfNeeded(stichtag.Day.ToString());
													belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
												}
											}
											else
											{
												DateTime hilfsDatum = stornoTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Faelligkeitstermin)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime kursBeginn = (from x in kursZeiten
													select x.StartTime).Min();
												DateTime faelligkeitVorKurs = kursBeginn.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
												DateTime stichtag;
												if (faelligkeitVorKurs >= stornoTermin.dokErstelltAm)
												{
													stichtag = kursBeginn.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
												}
												else
												{
													stichtag = stornoTermin.dokErstelltAm.AddDays(PropertiesClass.AlternativeFaelligkeitBeiUeberschreitenDerUrspruenglichenFaelligkeitDurchRechnungslegung);
												}
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime stichtag = stornoTermin.dokErstelltAm.AddDays(30.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Kundennummer)
										{
											belegfeld2Alternativ = stornoTermin.Besteller.ZusatzID.ToString();
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
										{
											belegfeld2Datum = string.Empty;
										}
									}
									catch
									{
									}
									string belegfeld2 = string.Empty;
									if (!string.IsNullOrEmpty(belegfeld2Datum) || PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
									{
										belegfeld2 = belegfeld2Datum;
									}
									else
									{
										belegfeld2 = belegfeld2Alternativ;
									}
									string belegdatum = string.Empty;
									if (kursBezeichnung == null)
									{
										kursBezeichnung = string.Empty;
									}
									// A cancellation without a document date that is not
									// processedSpecialESR takes the day and month of the period
									// end. The two-digit year of that end is appended to
									// belegfeld2, even when belegfeld2 was empty.
									if (!stornoTermin.processedSpecialESR && stornoTermin.dokErstelltAm == DateTime.MinValue)
									{
										string maxTag = this.dateMaxThisYear.Day.ToString();
										if (maxTag.Length == 1)
										{
											maxTag = "0" + maxTag;
										}
										string maxMonat = this.dateMaxThisYear.Month.ToString();
										if (maxMonat.Length == 1)
										{
											maxMonat = "0" + maxMonat;
										}
										belegdatum = maxTag + maxMonat;
										belegfeld2 += this.dateMaxThisYear.Year.ToString().Substring(2, 2);
									}
									else
									{
										string belegTag = stornoTermin.dokErstelltAm.Day.ToString();
										if (belegTag.Length == 1)
										{
											belegTag = "0" + belegTag;
										}
										string belegMonat = stornoTermin.dokErstelltAm.Month.ToString();
										if (belegMonat.Length == 1)
										{
											belegMonat = "0" + belegMonat;
										}
										belegdatum = belegTag + belegMonat;
									}
									// Independently, a missing document date, or one after the
									// dateMax field, which this method does not set, makes
									// dateMax's day and month the document date, replacing the
									// value just chosen.
									if (stornoTermin.dokErstelltAm == DateTime.MinValue || this.dateMax < stornoTermin.dokErstelltAm)
									{
										string grenzTag = this.dateMax.Day.ToString();
										if (grenzTag.Length == 1)
										{
											grenzTag = "0" + grenzTag;
										}
										string grenzMonat = this.dateMax.Month.ToString();
										if (grenzMonat.Length == 1)
										{
											grenzMonat = "0" + grenzMonat;
										}
										belegdatum = grenzTag + grenzMonat;
									}
									int teilnehmerID = 0;
									internExtern mitarbeiterArt;
									if (stornoTermin.Besteller != null && stornoTermin.Besteller.TNID != 0)
									{
										buchungsName = stornoTermin.Besteller.DisplayName;
										teilnehmerID = stornoTermin.Besteller.TNID;
										if (stornoTermin.Besteller.internerMitarbeiter)
										{
											mitarbeiterArt = internExtern.intern;
										}
										else
										{
											mitarbeiterArt = internExtern.extern1;
										}
									}
									else
									{
										buchungsName = stornoTermin.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;
										teilnehmerID = stornoTermin.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
										if (stornoTermin.ReferenzTeilnehmerTarif.RefToTeilnehmer.internerMitarbeiter)
										{
											mitarbeiterArt = internExtern.intern;
										}
										else
										{
											mitarbeiterArt = internExtern.extern1;
										}
									}
									string debitorKonto = string.Empty;
									debitorKonto = this.getDebitorenKonto(dbLookUp.getTeilnehmerByID(teilnehmerID));
									int veranstalterAdresseID = stornoTermin.VeranstalterAdresseID;
									// The reconciliation compares this cancelled entry's own tax
									// rows with its own printed values.
									InvoiceTotalValuesOnDocumentCollection rechnungsWerte = stornoTermin.getValuesfromInvoicePrintig();
									decimal summeUST = 0m;
									foreach (DataRow summenZeile in this.dtUST.Rows)
									{
										decimal netto = Convert.ToDecimal(summenZeile["NettoBetrag"].ToString());
										decimal steuerBetrag = Convert.ToDecimal(summenZeile["USTBetrag"].ToString());
										summeUST += Math.Round(netto + steuerBetrag, 2, MidpointRounding.AwayFromZero);
									}
									bool differenzKorrigieren = false;
									decimal differenz = 0m;
									if (rechnungsWerte.InvoiceValueCollection.Count > 0 && summeUST != (from x in rechnungsWerte.InvoiceValueCollection
										where x.LineType == InvoiceTotalValuesOnDocument.lineType.Total
										select x).Sum(x => x.BruttoValue))
									{
										differenz = summeUST - (from x in rechnungsWerte.InvoiceValueCollection
											where x.LineType == InvoiceTotalValuesOnDocument.lineType.Total
											select x).Sum(x => x.BruttoValue);
										differenzKorrigieren = true;
									}
									foreach (DataRow buchungsZeile in this.dtUST.Rows)
									{
										Buchungsstapel datensatz = new Buchungsstapel();
										// Cancelled invoice lines take their amount from
										// BruttoBetrag, like credit notes.
										decimal umsatz = Convert.ToDecimal(buchungsZeile["BruttoBetrag"].ToString());
										if (differenzKorrigieren)
										{
											umsatz -= differenz;
											differenzKorrigieren = false;
										}
										datensatz.Umsatz = this.getCurVal(umsatz);
										// Cancelled invoices are booked on the credit side, which
										// reverses the invoice. The "Storno" additional info marks
										// them, with the booking note or, if that is empty, the
										// entry id as content.
										datensatz.Soll_haben_Kennzeichen = "H";
										datensatz.Konto = debitorKonto;
										datensatz.Belegdatum = belegdatum;
										datensatz.Belegfeld1 = rechnungsnummer;
										if (kursBezeichnung.Length > 12)
										{
											kursBezeichnung = kursBezeichnung.Substring(0, 12);
										}
										datensatz.Belegfeld2 = belegfeld2;
										if (buchungsName.Length > 59)
										{
											buchungsName = buchungsName.Substring(0, 59);
										}
										datensatz.Buchungstext = buchungsName;
										if (PropertiesClass.KostenstellenFeld2 == PropertiesForDatev.kostenstellen2Nutzung.KursnummerSchreiben)
										{
											datensatz.Kost2_Kostenstelle = stornoTermin.Kursnummer.Replace("-", string.Empty);
										}
										DataRow kontoZeileVeranstalter = null;
										dict_VeranstalterIDMitBonitasKonto.TryGetValue(veranstalterAdresseID, out kontoZeileVeranstalter);
										if (kontoZeileVeranstalter == null)
										{
											kontoZeileVeranstalter = this.dtKontenBonitas().Rows[0];
										}
										if (PropertiesClass.VersionOfk3ExportOptions == PropertiesForDatev.k3ToDatevVersion.specificSetupWithCustomerOverriteRules)
										{
											if (gemappterKurs == null && stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
											{
												datensatz.Gegenkonto_ohne_BU = stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.revenueAccount.ToString();
												datensatz.Kost1_Kostenstelle = stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();
											}
											else if (gemappterKurs == null && stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse == null)
											{
												datensatz.Gegenkonto_ohne_BU = stornoTermin.ReferenzTeilnehmerTarif.RefIDToTarif.ErloeskontoGrundumsatz;
												datensatz.Kost1_Kostenstelle = stornoTermin.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;
											}
											else
											{
												datensatz.Gegenkonto_ohne_BU = gemappterKurs.revenueAccount.ToString();
												datensatz.Kost1_Kostenstelle = gemappterKurs.CostCentre.ToString();
											}
										}
										else
										{
											if (Kontenrahmen.nutzeKontenrahmenErlöskonten)
											{
												datensatz.Gegenkonto_ohne_BU = this.lookUpErlöskontoSKR(buchungsZeile["UST"].ToString());
											}
											else if (Kontenrahmen.ErlöskontenQuelle == CKontenRahmen.erloeskontenSource.FromProducts)
											{
												string steuerText = buchungsZeile["UST"].ToString().Replace(",", ".");
												decimal steuer = Convert.ToDecimal(steuerText, System.Globalization.CultureInfo.InvariantCulture);
												this.lookUpErlöskonto(datensatz, stornoTermin.ReferenzTeilnehmerTarif, stornoTermin, steuer);
											}
											else
											{
												this.lookUpErlöskonto(mitarbeiterArt, datensatz, kontoZeileVeranstalter, buchungsZeile["UST"].ToString());
												this.lookUpKostenstelle(mitarbeiterArt, datensatz, kontoZeileVeranstalter, buchungsZeile["UST"].ToString());
											}
											if (gemappterKurs == null && stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
											{
												datensatz.Kost1_Kostenstelle = stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();
											}
											else if (gemappterKurs == null && stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse == null)
											{
												datensatz.Kost1_Kostenstelle = stornoTermin.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;
											}
											else
											{
												datensatz.Kost1_Kostenstelle = gemappterKurs.CostCentre.ToString();
											}
										}
										datensatz.Zusatzinformation_Art1 = "Storno";
										if (string.IsNullOrEmpty(stornoTermin.BuchungsvermerkLong))
										{
											datensatz.Zusatzinformation_Inhalt1 = stornoTermin.AutoIDCashTermin.ToString();
										}
										else
										{
											datensatz.Zusatzinformation_Inhalt1 = stornoTermin.BuchungsvermerkLong;
										}
										// Cancellation lines are written without the summeCash
										// gate; the positive CashBetrag check above takes its
										// place.
										if (!PropertiesClass.NutzeSmartConfig)
										{
											this.buchungsstapel = this.buchungsstapel + datensatz.getDatensatz() + "\r\n";
										}
										else
										{
											this.buchungsstapel = this.buchungsstapel + datensatz.getDatensatzBAsedOnSmartConfig(this.buchungsstapelConfig) + "\r\n";
										}
									}
								}
							}
							// Cancelled credit notes are handled when the entry is not recorded
							// yet and belongs to a credit note group.
							if (!verarbeiteteTermine.ContainsKey(stornoTermin.AutoIDCashTermin) && stornoTermin.GroupForGutschrift > 0)
							{
								// stornoCollection is not filtered, so every not yet recorded
								// entry of the same credit note group is gathered, cancelled or
								// not.
								foreach (tblCashTermine gutschriftsTermin in stornoCollection)
								{
									if (gutschriftsTermin.GroupForGutschrift == stornoTermin.GroupForGutschrift && !verarbeiteteTermine.ContainsKey(gutschriftsTermin.AutoIDCashTermin))
									{
										verarbeiteteTermine.Add(gutschriftsTermin.AutoIDCashTermin, gutschriftsTermin);
										DataTable ustTabelle = Helpers.getdtUmsatzsteuerFromString(gutschriftsTermin.UmsatzsteuerDetailBetraege);
										foreach (DataRow ustZeile in ustTabelle.Rows)
										{
											ustZeile["NettoBetrag"] = ustZeile["NettoBetrag"].ToString().Replace(",", ".");
											decimal nettoBetrag = Convert.ToDecimal(ustZeile["NettoBetrag"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
											this.dtUST = Helpers.addRowdtUmsatzsteuer(this.dtUST, nettoBetrag, Convert.ToDecimal(ustZeile["UST"].ToString()), true, null);
										}
									}
								}
								if (stornoTermin.ReferenzTeilnehmerTarif.tarifKind == tblMitgliedschaft.tarifArt.Produktverkauf)
								{
									IEnumerable<tblCashTermine> produktTermine = from termin in this.termineImZeitraum
										where termin.GroupForGutschrift == stornoTermin.GroupForGutschrift && termin.entwertet
										select termin;
									this.CreateDatevDataRowProducts(produktTermine.ToList(), unitOfWork, false);
								}
								else
								{
									// Numbers and original invoice follow the same rules as for
									// active credit notes.
									string gutschriftsnummer = "GU" + stornoTermin.GroupForGutschrift.ToString();
									tblCashTermine ursprungsRechnung = dbLookUp.getCashTerminByID(stornoTermin.UrsprungsrechungsID, unitOfWork);
									string ursprungsRechnungsnummer = string.Empty;
									if (ursprungsRechnung != null)
									{
										ursprungsRechnungsnummer = ursprungsRechnung.GroupForSummaryInt.ToString();
									}
									string kursBezeichnung = string.Empty;
									string buchungsName = string.Empty;
									tblKursTimelineMainEntry gemappterKurs = null;
									if (stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
									{
										string kursnummer = stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer;
										kursnummer = kursnummer.Umlaute();
										kursnummer = kursnummer.replaceUnSupportedSigns();
										kursBezeichnung = kursnummer;
									}
									else
									{
										string tarifBeschreibung = stornoTermin.ReferenzTeilnehmerTarif.RefIDToTarif.Description;
										tarifBeschreibung = tarifBeschreibung.Umlaute();
										tarifBeschreibung = tarifBeschreibung.replaceUnSupportedSigns();
										if (PropertiesClass.nutzeTarifToKursmapper)
										{
											try
											{
												tblTarifeTeilnehmer verrechnungsID = stornoTermin.ReferenzTeilnehmerTarif.VerrechnungsID;
												List<tblTarifeTeilnehmer> tarifByVerrechnungsID = dbLookUp.getTarifByVerrechnungsID(verrechnungsID);
												gemappterKurs = tarifByVerrechnungsID.OrderBy(x => x.AutoIDNMTeilnehmerTarife).LastOrDefault().GuidIDFromCourse;
											}
											catch
											{
											}
										}
										string tarifKennung = "V" + stornoTermin.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();
										tarifBeschreibung = tarifBeschreibung.Substring(0, Math.Max(0, Math.Min(tarifBeschreibung.Length, 12 - tarifKennung.Length)));
										kursBezeichnung = tarifBeschreibung + tarifKennung;
										if (gemappterKurs != null)
										{
											kursBezeichnung = kursBezeichnung + " KNR: " + gemappterKurs.Kursnummer;
										}
									}
									string belegdatum = string.Empty;
									if (kursBezeichnung == null)
									{
										kursBezeichnung = string.Empty;
									}
									string startTag = this.dateMaxThisYear.Day.ToString();
									if (startTag.Length == 1)
									{
										startTag = "0" + startTag;
									}
									string startMonat = this.dateMaxThisYear.Month.ToString();
									if (startMonat.Length == 1)
									{
										startMonat = "0" + startMonat;
									}
									belegdatum = startTag + startMonat;
									int teilnehmerID = 0;
									internExtern mitarbeiterArt;
									if (stornoTermin.Besteller != null && stornoTermin.Besteller.TNID != 0)
									{
										buchungsName = stornoTermin.Besteller.DisplayName;
										teilnehmerID = stornoTermin.Besteller.TNID;
										if (stornoTermin.Besteller.internerMitarbeiter)
										{
											mitarbeiterArt = internExtern.intern;
										}
										else
										{
											mitarbeiterArt = internExtern.extern1;
										}
									}
									else
									{
										buchungsName = stornoTermin.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;
										teilnehmerID = stornoTermin.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
										if (stornoTermin.ReferenzTeilnehmerTarif.RefToTeilnehmer.internerMitarbeiter)
										{
											mitarbeiterArt = internExtern.intern;
										}
										else
										{
											mitarbeiterArt = internExtern.extern1;
										}
									}
									string debitorKonto = string.Empty;
									debitorKonto = this.getDebitorenKonto(dbLookUp.getTeilnehmerByID(teilnehmerID));
									int veranstalterAdresseID = stornoTermin.VeranstalterAdresseID;
									// Belegfeld2 uses the same modes, from the cancelled credit
									// note's tariff and dates.
									string belegfeld2Datum = string.Empty;
									string belegfeld2Alternativ = string.Empty;
									try
									{
										if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.EnddatumDerLeistungsperiodeMonat)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime kursEnde = (from x in kursZeiten
													select x.EndTime).Max();
												DateTime hilfsDatum = kursEnde;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime hilfsDatum = stornoTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumAnfang)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime stichtag = (from x in kursZeiten
													select x.StartTime).Min();
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime hilfsDatum = stornoTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumEnde)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime stichtag = (from x in kursZeiten
													select x.EndTime).Max();
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime hilfsDatum = stornoTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Belegdatum)
										{
											DateTime stichtag = stornoTermin.dokErstelltAm;
											string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
											string tagText = this.add0IfNeeded(stichtag.Day.ToString());
											belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.BelegdatumNachKursbeginnDatumDesKursesVorKursbeginn)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime kursBeginn = (from x in kursZeiten
													select x.StartTime).Min();
												if (kursBeginn <= stornoTermin.dokErstelltAm)
												{
													DateTime stichtag = stornoTermin.dokErstelltAm;
													string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
													string tagText = this.add0IfNeeded(stichtag.Day.ToString());
													belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
												}
												else
												{
													DateTime stichtag = kursBeginn;
													string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
													string tagText = this.add0IfNeeded(stichtag.Day.ToString());
													belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
												}
											}
											else
											{
												DateTime hilfsDatum = stornoTermin.ReferenzTeilnehmerTarif.ToDate;
												hilfsDatum = this.FirstDateOfTheMonth(hilfsDatum.AddMonths(1));
												DateTime stichtag = hilfsDatum.AddDays(-1.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Faelligkeitstermin)
										{
											XPQuery<tblKursTimeline> zeitQuery = new XPQuery<tblKursTimeline>(unitOfWork);
											IQueryable<tblKursTimeline> kursZeiten = from c2 in zeitQuery
												where c2.GuidKursID == stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse
												select c2;
											if (kursZeiten.Count() > 0)
											{
												DateTime kursBeginn = (from x in kursZeiten
													select x.StartTime).Min();
												DateTime faelligkeitVorKurs = kursBeginn.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
												DateTime stichtag;
												if (faelligkeitVorKurs >= stornoTermin.dokErstelltAm)
												{
													stichtag = kursBeginn.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);
												}
												else
												{
													stichtag = stornoTermin.dokErstelltAm.AddDays(PropertiesClass.AlternativeFaelligkeitBeiUeberschreitenDerUrspruenglichenFaelligkeitDurchRechnungslegung);
												}
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Datum = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
											else
											{
												DateTime stichtag = stornoTermin.dokErstelltAm.AddDays(30.0);
												string jahrKurz = stichtag.Year.ToString().Substring(2, 2);
												string tagText = this.add0IfNeeded(stichtag.Day.ToString());
												belegfeld2Alternativ = tagText + this.add0IfNeeded(stichtag.Month.ToString()) + jahrKurz;
											}
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Kundennummer)
										{
											belegfeld2Alternativ = stornoTermin.Besteller.ZusatzID.ToString();
										}
										else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
										{
											belegfeld2Datum = string.Empty;
										}
									}
									catch
									{
									}
									string belegfeld2 = string.Empty;
									if (!string.IsNullOrEmpty(belegfeld2Datum) || PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
									{
										belegfeld2 = belegfeld2Datum;
									}
									else
									{
										belegfeld2 = belegfeld2Alternativ;
									}
									// As for cancelled invoices, a missing document date without
									// processedSpecialESR uses the period end; here the dateMax
									// check runs inside each branch.
									if (!stornoTermin.processedSpecialESR && stornoTermin.dokErstelltAm == DateTime.MinValue)
									{
										string maxTag = this.dateMaxThisYear.Day.ToString();
										if (maxTag.Length == 1)
										{
											maxTag = "0" + maxTag;
										}
										string maxMonat = this.dateMaxThisYear.Month.ToString();
										if (maxMonat.Length == 1)
										{
											maxMonat = "0" + maxMonat;
										}
										belegdatum = maxTag + maxMonat;
										if (stornoTermin.dokErstelltAm == DateTime.MinValue || this.dateMax < stornoTermin.dokErstelltAm)
										{
											string grenzTag = this.dateMax.Day.ToString();
											if (grenzTag.Length == 1)
											{
												grenzTag = "0" + grenzTag;
											}
											string grenzMonat = this.dateMax.Month.ToString();
											if (grenzMonat.Length == 1)
											{
												grenzMonat = "0" + grenzMonat;
											}
											belegdatum = grenzTag + grenzMonat;
										}
										// The year digits are appended only when a Belegfeld2 mode
										// is configured, so KeinBelegfeld2 keeps the field empty.
										if (PropertiesClass.Belegfeld2 != PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
										{
											belegfeld2 += this.dateMaxThisYear.Year.ToString().Substring(2, 2);
										}
									}
									else
									{
										string belegTag = stornoTermin.dokErstelltAm.Day.ToString();
										if (belegTag.Length == 1)
										{
											belegTag = "0" + belegTag;
										}
										string belegMonat = stornoTermin.dokErstelltAm.Month.ToString();
										if (belegMonat.Length == 1)
										{
											belegMonat = "0" + belegMonat;
										}
										belegdatum = belegTag + belegMonat;
										if (stornoTermin.dokErstelltAm == DateTime.MinValue || this.dateMax < stornoTermin.dokErstelltAm)
										{
											string grenzTag = this.dateMax.Day.ToString();
											if (grenzTag.Length == 1)
											{
												grenzTag = "0" + grenzTag;
											}
											string grenzMonat = this.dateMax.Month.ToString();
											if (grenzMonat.Length == 1)
											{
												grenzMonat = "0" + grenzMonat;
											}
											belegdatum = grenzTag + grenzMonat;
										}
									}
									InvoiceTotalValuesOnDocumentCollection rechnungsWerte = stornoTermin.getValuesfromInvoicePrintig();
									decimal summeUST = 0m;
									foreach (DataRow summenZeile in this.dtUST.Rows)
									{
										decimal netto = Convert.ToDecimal(summenZeile["NettoBetrag"].ToString());
										decimal steuerBetrag = Convert.ToDecimal(summenZeile["USTBetrag"].ToString());
										summeUST += Math.Round(netto + steuerBetrag, 2, MidpointRounding.AwayFromZero);
									}
									bool differenzKorrigieren = false;
									decimal differenz = 0m;
									if (rechnungsWerte.InvoiceValueCollection.Count > 0 && summeUST != (from x in rechnungsWerte.InvoiceValueCollection
										where x.LineType == InvoiceTotalValuesOnDocument.lineType.Total
										select x).Sum(x => x.BruttoValue))
									{
										differenz = summeUST - (from x in rechnungsWerte.InvoiceValueCollection
											where x.LineType == InvoiceTotalValuesOnDocument.lineType.Total
											select x).Sum(x => x.BruttoValue);
										differenzKorrigieren = true;
									}
									foreach (DataRow buchungsZeile in this.dtUST.Rows)
									{
										Buchungsstapel datensatz = new Buchungsstapel();
										// The amount again comes from BruttoBetrag, with any
										// difference taken off the first line.
										decimal umsatz = Convert.ToDecimal(buchungsZeile["BruttoBetrag"].ToString());
										if (differenzKorrigieren)
										{
											umsatz -= differenz;
											differenzKorrigieren = false;
										}
										datensatz.Umsatz = this.getCurVal(umsatz);
										datensatz.Soll_haben_Kennzeichen = "H";
										datensatz.Konto = debitorKonto;
										datensatz.Belegdatum = belegdatum;
										if (PropertiesClass.NutzeBeleginfoArtFuerGutschriftsnummer)
										{
											datensatz.Belegfeld1 = ursprungsRechnungsnummer;
											datensatz.Generalumkehr = "1";
											datensatz.Beleginfo_Art_1 = "O-Rechnungsummer";
											datensatz.Beleginfo_Inhalt_1 = gutschriftsnummer;
										}
										else
										{
											datensatz.Belegfeld1 = gutschriftsnummer;
										}
										if (kursBezeichnung.Length > 12)
										{
											kursBezeichnung = kursBezeichnung.Substring(0, 12);
										}
										if (PropertiesClass.Belegfeld2 != PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
										{
											datensatz.Belegfeld2 = belegfeld2;
										}
										if (buchungsName.Length > 59)
										{
											buchungsName = buchungsName.Substring(0, 59);
										}
										// The booking text here is only the name, without the
										// course label that active credit notes add.
										datensatz.Buchungstext = buchungsName;
										if (PropertiesClass.KostenstellenFeld2 == PropertiesForDatev.kostenstellen2Nutzung.KursnummerSchreiben)
										{
											datensatz.Kost2_Kostenstelle = stornoTermin.Kursnummer.Replace("-", string.Empty);
										}
										DataRow kontoZeileVeranstalter = null;
										dict_VeranstalterIDMitBonitasKonto.TryGetValue(veranstalterAdresseID, out kontoZeileVeranstalter);
										if (kontoZeileVeranstalter == null)
										{
											kontoZeileVeranstalter = this.dtKontenBonitas().Rows[0];
										}
										if (PropertiesClass.VersionOfk3ExportOptions == PropertiesForDatev.k3ToDatevVersion.specificSetupWithCustomerOverriteRules)
										{
											if (gemappterKurs == null && stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
											{
												datensatz.Gegenkonto_ohne_BU = stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.revenueAccount.ToString();
												datensatz.Kost1_Kostenstelle = stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();
											}
											else if (gemappterKurs == null && stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse == null)
											{
												datensatz.Gegenkonto_ohne_BU = stornoTermin.ReferenzTeilnehmerTarif.RefIDToTarif.ErloeskontoGrundumsatz;
												datensatz.Kost1_Kostenstelle = stornoTermin.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;
											}
											else
											{
												datensatz.Gegenkonto_ohne_BU = gemappterKurs.revenueAccount.ToString();
												datensatz.Kost1_Kostenstelle = gemappterKurs.CostCentre.ToString();
											}
										}
										else
										{
											if (Kontenrahmen.nutzeKontenrahmenErlöskonten)
											{
												datensatz.Gegenkonto_ohne_BU = this.lookUpErlöskontoSKR(buchungsZeile["UST"].ToString());
											}
											else if (Kontenrahmen.ErlöskontenQuelle == CKontenRahmen.erloeskontenSource.FromProducts)
											{
												string steuerText = buchungsZeile["UST"].ToString().Replace(",", ".");
												decimal steuer = Convert.ToDecimal(steuerText, System.Globalization.CultureInfo.InvariantCulture);
												this.lookUpErlöskonto(datensatz, stornoTermin.ReferenzTeilnehmerTarif, stornoTermin, steuer);
											}
											else
											{
												this.lookUpErlöskonto(mitarbeiterArt, datensatz, kontoZeileVeranstalter, buchungsZeile["UST"].ToString());
												this.lookUpKostenstelle(mitarbeiterArt, datensatz, kontoZeileVeranstalter, buchungsZeile["UST"].ToString());
											}
											if (gemappterKurs == null && stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
											{
												datensatz.Kost1_Kostenstelle = stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();
											}
											else if (gemappterKurs == null && stornoTermin.ReferenzTeilnehmerTarif.GuidIDFromCourse == null)
											{
												datensatz.Kost1_Kostenstelle = stornoTermin.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;
											}
											else
											{
												datensatz.Kost1_Kostenstelle = gemappterKurs.CostCentre.ToString();
											}
										}
										datensatz.Zusatzinformation_Art1 = "Storno";
										if (string.IsNullOrEmpty(stornoTermin.BuchungsvermerkLong))
										{
											datensatz.Zusatzinformation_Inhalt1 = stornoTermin.AutoIDCashTermin.ToString();
										}
										else
										{
											datensatz.Zusatzinformation_Inhalt1 = stornoTermin.BuchungsvermerkLong;
										}
										if (!PropertiesClass.NutzeSmartConfig)
										{
											this.buchungsstapel = this.buchungsstapel + datensatz.getDatensatz() + "\r\n";
										}
										else
										{
											this.buchungsstapel = this.buchungsstapel + datensatz.getDatensatzBAsedOnSmartConfig(this.buchungsstapelConfig) + "\r\n";
										}
									}
								}
							}
						}
						// Cancellations with a CashBetrag of zero or below produce no line but are
						// recorded, so with mitEntwertung they are still marked as transferred.
						if ((!stornoTermin.inBuchhaltungUebertragen || this.UsePredefienedStapel) && stornoTermin.CashBetrag <= 0m)
						{
							verarbeiteteTermine.Add(stornoTermin.AutoIDCashTermin, stornoTermin);
						}
					}
				}
			}
			// The header is serialized only now, after all its fields are set, and put in front of
			// the heading and data lines.
			this.buchungsstapel = dheader.getDatensatz() + "\r\n" + this.buchungsstapel;
			// Every append ends with CRLF and the heading line is always present, so the last two
			// characters are always that CRLF; removing it keeps the text from ending with an
			// empty line.
			this.buchungsstapel = this.buchungsstapel.Substring(0, this.buchungsstapel.Length - 2);
			// The stamping below runs only with mitEntwertung; without it, only the text is built.
			if (mitEntwertung)
			{
				// The new batch number is fetched through the default XPO session, not the unit of
				// work used for reading. One number and one timestamp serve all entries of this
				// run.
				int buchhaltungsstapelNummer = Helpers.getBuchhaltungsstapelNummer(DevExpress.Xpo.XpoDefault.Session);
				DateTime now = DateTime.Now;
				foreach (int terminID in verarbeiteteTermine.Keys)
				{
					try
					{
						// Each recorded entry is reloaded by its id as text, given the batch
						// number, date and transferred flag, and saved on its own.
						tblCashTermine termin = dbLookUp.getCashTerminByID(terminID.ToString());
						termin.BuchhaltungsstapelNummer = buchhaltungsstapelNummer;
						termin.BuchhaltungsstapelDatum = now;
						termin.inBuchhaltungUebertragen = true;
						// With replication on, a replication entry is recorded for the cash
						// entry's repGuid before it is saved.
						if (globaleWerte.Instance().nutzeReplikation)
						{
							streamHelper.setReplikationsEintraege(replikationsStatus.propClass.Kasse, replikationsStatus.repStatus.ManuelleRepKasse, termin.repGuid, null);
						}
						termin.Save();
					}
					catch (Exception)
					{
						// A failure on one entry shows a message naming its id, and the loop goes
						// on, so a run can leave some entries stamped and others not.
						XtraMessageBox.Show(this, "Folgende Fehlermeldung ist aufgetreten bei: " + terminID.ToString() + " Datensatz - Bitte melden Sie dies unserem Support an: support@vendor.example");
					}
				}
				foreach (int kassenTerminID in kassenTermine.Keys)
				{
					tblCashTermine kassenTermin = dbLookUp.getCashTerminByID(kassenTerminID.ToString());
					kassenTermin.BuchhaltungsstapelNummer = buchhaltungsstapelNummer;
					kassenTermin.BuchhaltungsstapelDatum = now;
					kassenTermin.inBuchhaltungUebertragenKasse = true;
					if (globaleWerte.Instance().nutzeReplikation)
					{
						streamHelper.setReplikationsEintraege(replikationsStatus.propClass.Kasse, replikationsStatus.repStatus.ManuelleRepKasse, kassenTermin.repGuid, null);
					}
					kassenTermin.Save();
				}
			}
		}
	}
}
