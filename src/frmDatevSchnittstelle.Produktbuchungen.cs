/*
 * Turns one group of cash appointments into DATEV booking records and appends them, one line each,
 * to the form's shared buchungsstapel text. The document number, service date field, booking date
 * and customer all come from the first appointment. Gross order amounts are summed per revenue
 * account across all appointments in the group. Each account then yields one record carrying the
 * debit/credit flag, counter-account, cost centre and cancellation details. The record layout is
 * either the standard one or the smart-config one, depending on NutzeSmartConfig.
 */
using K3Daten;
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using static K3Daten.dbLookUpClientSpezifisch;

namespace DatevSchnittstelle
{
	public partial class frmDatevSchnittstelle : DevExpress.XtraEditors.XtraForm
	{
		/// <summary>
		/// cT is treated as a single document, so every header field reads cT.FirstOrDefault();
		/// Invoice false switches to credit-note handling.
		/// </summary>
		private void CreateDatevDataRowProducts(List<K3Daten.tblCashTermine> cT, DevExpress.Xpo.UnitOfWork uow, bool Invoice = true)
		{
			// Nothing is exported if the list is empty or if any appointment has a zero amount.
			if (cT.Any(x => x.CashBetrag == 0) || cT.Count == 0) { return; }

			//RE + Termin Nummer - FPC-260 in general without "RE"
			var beleg1 = string.Empty;
			// With the marker removed, a GroupForSummaryInt of 4711 gives "4711"; otherwise it
			// gives "RE4711".
			if (PropertiesClass.EliminiereREMarker)
			{
				beleg1 = cT.FirstOrDefault().GroupForSummaryInt.ToString();
			}
			else
			{
				beleg1 = "RE" + cT.FirstOrDefault().GroupForSummaryInt.ToString();
			}

			//Gutschriftennummer
			string gutschriftennummer = string.Empty;

			// For credit notes the number becomes "GU" plus GroupForGutschrift, and
			// gutschriftennummer takes the invoice number of the originating appointment; it stays
			// empty if that appointment is not found.
			if (!Invoice)
			{
				beleg1 = "GU" + cT.FirstOrDefault().GroupForGutschrift.ToString();

				var gu = dbLookUp.getCashTerminByID(cT.FirstOrDefault().UrsprungsrechungsID, uow);
				if (gu != null)
				{
					gutschriftennummer = gu.GroupForSummaryInt.ToString();
				}
			}

			//Text
			string text = string.Empty;

			string tarifBezeichnung = cT.FirstOrDefault().ReferenzTeilnehmerTarif.RefIDToTarif.Description;

			//zeichen rausfiltern
			tarifBezeichnung = tarifBezeichnung.Umlaute();
			tarifBezeichnung = tarifBezeichnung.replaceUnSupportedSigns();

			//Tarif Id StringErstellen
			var tarifTnString = "V" + cT.FirstOrDefault().ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();

			//addiert wird nicht mehr nur die ID, sondern die InterneID des letzte Tarifes angehängt
			var tarifLen = tarifTnString.Length;

			// Description and tariff string together fit 12 characters; with "V123" (4 chars) only
			// 8 description chars remain, and Math.Max keeps the length at zero once the tariff
			// string reaches 12.
			tarifBezeichnung = tarifBezeichnung.Substring(0, Math.Min(tarifBezeichnung.Length, Math.Max(0, 12 - tarifLen)));

			text = tarifBezeichnung + tarifTnString + " ID: " + cT.FirstOrDefault().ReferenzTeilnehmerTarif.RefIDToTarif.InternalShortCode;

			//DATUM des Leistungszeitraums des Kurses / Tarifes   	Belegfeld-2 	102 	11, String
			var leistungsdatum = string.Empty;

			var belegfeld2 = string.Empty;
			// Any exception while building the date fields is swallowed, leaving both fields as
			// they were when it occurred.
			try
			{
				// Last day of the month of the latest timeline end: the date moves to the first of
				// the next month, then back one day, so an end on the 15th of a 30-day month
				// becomes the 30th.
				if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.EnddatumDerLeistungsperiodeMonat)
				{
					var q = new DevExpress.Xpo.XPQuery<tblKursTimeline>(uow);
					var tl = q.Where(c2 => c2.GuidKursID == cT.FirstOrDefault().ReferenzTeilnehmerTarif.GuidIDFromCourse);

					// Without timeline entries the tariff ToDate is used instead, and the result
					// goes to belegfeld2 rather than leistungsdatum.
					if (tl.Count() > 0)
					{
						var maxDate = tl.Max(x => x.EndTime);
						var newDate = Convert.ToDateTime(maxDate);
						newDate = FirstDateOfTheMonth(newDate.AddMonths(1));
						var newDate1 = newDate.AddDays(-1);
						// Substring(2, 2) keeps the last two digits of a four-digit year, so the
						// field reads day, month, two-digit year.
						var mYear = newDate1.Year.ToString().Substring(2, 2);
						leistungsdatum = add0IfNeeded(newDate1.Day.ToString()) + add0IfNeeded(newDate1.Month.ToString()) + mYear;
					}
					else
					{
						var newDate = cT.FirstOrDefault().ReferenzTeilnehmerTarif.ToDate;
						newDate = FirstDateOfTheMonth(newDate.AddMonths(1));
						var newDate1 = newDate.AddDays(-1);
						var mYear = newDate1.Year.ToString().Substring(2, 2);
						belegfeld2 = add0IfNeeded(newDate1.Day.ToString()) + add0IfNeeded(newDate1.Month.ToString()) + mYear;
					}
				}
				else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumAnfang)
				{
					var mYear = cT.FirstOrDefault().ReferenzTeilnehmerTarif.FromDate.Year.ToString().Substring(2, 2);
					leistungsdatum = add0IfNeeded(cT.FirstOrDefault().ReferenzTeilnehmerTarif.FromDate.Day.ToString()) + add0IfNeeded(cT.FirstOrDefault().ReferenzTeilnehmerTarif.FromDate.Month.ToString()) + mYear;
				}
				else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KursdatumEnde)
				{
					var mYear = cT.FirstOrDefault().ReferenzTeilnehmerTarif.ToDate.Year.ToString().Substring(2, 2);
					leistungsdatum = add0IfNeeded(cT.FirstOrDefault().ReferenzTeilnehmerTarif.ToDate.Day.ToString()) + add0IfNeeded(cT.FirstOrDefault().ReferenzTeilnehmerTarif.ToDate.Month.ToString()) + mYear;
				}
				else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Belegdatum)
				{
					// Document creation date.
					var dt = cT.FirstOrDefault().dokErstelltAm;

					var mYear = dt.Year.ToString().Substring(2, 2);

					leistungsdatum = add0IfNeeded(dt.Day.ToString()) + add0IfNeeded(dt.Month.ToString()) + mYear;
				}
				else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.BelegdatumNachKursbeginnDatumDesKursesVorKursbeginn)
				{
					// This option uses the tariff FromDate, the same source as KursdatumAnfang.
					var tlDate = cT.FirstOrDefault().ReferenzTeilnehmerTarif.FromDate;

					var mYear = tlDate.Year.ToString().Substring(2, 2);

					leistungsdatum = add0IfNeeded(tlDate.Day.ToString()) + add0IfNeeded(tlDate.Month.ToString()) + mYear;
				}
				else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Faelligkeitstermin)
				{
					var tlDate = cT.FirstOrDefault().ReferenzTeilnehmerTarif.FromDate;

					// Course start minus the general due period, e.g. 14 days before the start;
					// written to belegfeld2.
					var faktur = tlDate.AddDays(-1 * PropertiesClass.AllgemeineFaelligkeitInTagen);

					var mYear = faktur.Year.ToString().Substring(2, 2);

					belegfeld2 = add0IfNeeded(faktur.Day.ToString()) + add0IfNeeded(faktur.Month.ToString()) + mYear;

				}
				else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.Kundennummer)
				{
					belegfeld2 = cT.FirstOrDefault().Besteller.ZusatzID.ToString();
				}
				else if (PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
				{
					leistungsdatum = string.Empty;
				}
			}
			catch
			{ }

			var belegFeld2 = string.Empty;
			// leistungsdatum wins when set; otherwise belegfeld2 is used, except KeinBelegfeld2
			// keeps the field empty.
			if (!string.IsNullOrEmpty(leistungsdatum) || PropertiesClass.Belegfeld2 == PropertiesForDatev.belgfeld2Belegung.KeinBelegfeld2)
			{
				belegFeld2 = leistungsdatum;
			}
			else
			{
				belegFeld2 = belegfeld2;
			}

			//Buchungsdatum in der Form TTMM
			var buchungsdatum = string.Empty;

			if (string.IsNullOrEmpty(text))
			{
				text = string.Empty;
			}

			// Booking date is day and month only (TTMM), each padded to two digits.
			var tag = cT.FirstOrDefault().dokErstelltAm.Day.ToString();
			if (tag.Length == 1)
			{
				tag = "0" + tag;
			}

			var monat = cT.FirstOrDefault().dokErstelltAm.Month.ToString();
			if (monat.Length == 1)
			{
				monat = "0" + monat;
			}

			buchungsdatum = tag + monat;

			// An unset creation date (DateTime.MinValue) is replaced by dateMaxThisYear.
			if (cT.FirstOrDefault().dokErstelltAm == DateTime.MinValue)
			{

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


				buchungsdatum = day + month;
			}

			//Kunden,Bechreibungstext
			var kundenname = string.Empty;

			int kundennummer = 0;

			// The orderer is used when present with a nonzero TNID; otherwise the participant of
			// the tariff is used.
			if (cT.FirstOrDefault().Besteller != null && cT.FirstOrDefault().Besteller.TNID != 0)
			{
				kundenname = cT.FirstOrDefault().Besteller.DisplayName;

				kundennummer = cT.FirstOrDefault().Besteller.TNID;
			}
			else
			{
				kundenname = cT.FirstOrDefault().ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;

				kundennummer = cT.FirstOrDefault().ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
			}

			debitorenDict.TryGetValue(kundennummer, out tblDebitorenKreditorenManagement tdkmout);

			var debitorenKonto = string.Empty;

			// This debtor account becomes Konto on every record of the group.
			debitorenKonto = getDebitorenKonto(dbLookUp.getTeilnehmerByID(kundennummer));

			List<DatevEinlesen> list = new List<DatevEinlesen>();
			tblTarifeTeilnehmer tt = null;

			//calculate Grp
			var erloeskonten = new List<string>();

			List<string> ek = new List<string>();
			// Collects each distinct revenue account used by any order of any appointment in the
			// group.
			foreach (var mCash in cT)
			{
				tt = mCash.ReferenzTeilnehmerTarif;

				ek.Clear();
				// Accounts come from the product info only when chart-of-account revenue accounts
				// are off and the source is FromProducts; a missing ProductInfos yields a null
				// account.
				if (Kontenrahmen.nutzeKontenrahmenErlöskonten == false && Kontenrahmen.ErlöskontenQuelle == CKontenRahmen.erloeskontenSource.FromProducts)
					ek.AddRange(tt.ReferenceOrderToTarif.Select(x => x.ProductInfos?.ErloesKonto).Distinct()); //"DISTINCT
				else
				{
					foreach (tblOrders o in tt.ReferenceOrderToTarif)
					{
						// Otherwise the VAT rate times 100, as text, is the lookup key for the
						// account.
						string konto = lookUpErlöskontoSKR((o.VAT * 100).ToString());

						ek.Add(konto);
					}
				}


				foreach (string av in ek)
				{
					if (!erloeskonten.Contains(av))
					{
						erloeskonten.Add(av);
					}
				}
			}

			// when the revenue accounts above come from the VAT rate lookup
			if (!(Kontenrahmen.nutzeKontenrahmenErlöskonten == false && Kontenrahmen.ErlöskontenQuelle == CKontenRahmen.erloeskontenSource.FromProducts))
			{
				// VAT path: one entry per account, adding each order's gross total; RENummer comes
				// from the appointment that first created the entry.
				foreach (var mCash in cT)
				{
					tt = mCash.ReferenzTeilnehmerTarif;

					List<tblOrders> orders = new List<tblOrders>();
					orders.AddRange(tt.ReferenceOrderToTarif.ToList());
					foreach (tblOrders o in orders)
					{
						string konto = lookUpErlöskontoSKR((o.VAT * 100).ToString());
						var eintragKonto = list.FirstOrDefault(x => x.BuchungsKonto == konto);

						if (eintragKonto == null)
						{
							DatevEinlesen de = new DatevEinlesen();

							tt = mCash.ReferenzTeilnehmerTarif;

							de.BuchungsKonto = konto;
							de.Betrag += o.TotalPriceBrutto;
							de.RENummer = mCash.GroupForSummaryInt.ToString();

							var order = tt.ReferenceOrderToTarif.FirstOrDefault();

							// The cost centre comes from the tariff's first order, not from the
							// order being summed.
							if (order != null)
								de.KostenStelle = order.ProductInfos?.CostCentre.ToString();

							list.Add(de);
						}
						else
						{
							eintragKonto.Betrag += o.TotalPriceBrutto;

						}
					}
				}
			}
			else
			{
				//Datev List Entries
				foreach (string konto in erloeskonten)
				{
					// Product path: one entry per account; Betrag accumulates over all
					// appointments, while RENummer and KostenStelle are overwritten each pass, so
					// the last appointment's values remain.
					DatevEinlesen d = new DatevEinlesen();

					foreach (var mCash in cT)
					{
						tt = mCash.ReferenzTeilnehmerTarif;

						d.BuchungsKonto = konto;
						d.Betrag += tt.ReferenceOrderToTarif.Where(x => x.ProductInfos?.ErloesKonto == konto).Sum(x => x.TotalPriceBrutto);
						d.RENummer = mCash.GroupForSummaryInt.ToString();

						var order = tt.ReferenceOrderToTarif.FirstOrDefault();

						if (order != null)
							d.KostenStelle = order.ProductInfos?.CostCentre.ToString();
					}
					list.Add(d);
				}
			}

			foreach (var mDatevEinlesen in list)
			{
				Buchungsstapel b = new Buchungsstapel();


				// A zero sum is exported as 0.01, so the booking still produces a line.
				if (mDatevEinlesen.Betrag == 0)
				{
					mDatevEinlesen.Betrag = Convert.ToDecimal(0.01);
				}


				var umsatz = mDatevEinlesen.Betrag;

				b.Umsatz = getCurVal(umsatz);

				//wichtig für export kostenloserkursbuchungscodes


				if (Invoice)
				{
					// Invoices post as debit "S"; a negative sum flips to credit "H" with the
					// amount negated to positive. Credit notes always post "H" with the amount
					// unchanged.
					b.Soll_haben_Kennzeichen = "S";

					if (mDatevEinlesen.Betrag < 0)
					{
						b.Soll_haben_Kennzeichen = "H";
						b.Umsatz = getCurVal(-1 * umsatz);
					}
				}
				else
				{
					b.Soll_haben_Kennzeichen = "H";
				}

				b.Konto = debitorenKonto;
				b.Belegdatum = buchungsdatum;


				//v20403: Bezeichnung geändert K3=RE-Datum, DATEV=Leistungsdatum wg. USt
				if (cT.FirstOrDefault().GroupForGutschrift > 0)
				{

					// With this option a credit note carries the original invoice number in
					// Belegfeld1, and its own GU number moves to Belegfeld2 (set below, overriding
					// the date field).
					if (PropertiesClass.NutzeBeleginfoArtFuerGutschriftsnummer)
					{
						b.Belegfeld1 = gutschriftennummer;
					}
					else
					{
						b.Belegfeld1 = beleg1;
					}
				}
				else
				{
					b.Belegfeld1 = beleg1;
				}

				if (text.Length > 12)
				{
					text = text.Substring(0, 12);
				}

				b.Belegfeld2 = belegFeld2;




				if (cT.FirstOrDefault().GroupForGutschrift > 0 && PropertiesClass.NutzeBeleginfoArtFuerGutschriftsnummer)
				{
					b.Belegfeld2 = beleg1;
				}

				// Booking text is cut to 59 characters.
				if (kundenname.Length > 59)
				{
					kundenname = kundenname.Substring(0, 59);
				}
				b.Buchungstext = kundenname;





				b.Festschreibung = datevsettingsGlobal.datevPropertiesGlobal.Festschreibeinformation.ToString();


				// An empty account falls back to the 19% revenue account of SKR04.
				if (string.IsNullOrEmpty(mDatevEinlesen.BuchungsKonto))
				{
					b.Gegenkonto_ohne_BU = Kontenrahmen.ErloesKonto19SKR04;
				}
				else
				{
					b.Gegenkonto_ohne_BU = mDatevEinlesen.BuchungsKonto;
				}

				// A fully voided credit note is marked "Storno"; the content is the long booking
				// note, or the appointment id when that note is empty. Generalumkehr "1" is set as
				// well.
				if (cT.FirstOrDefault().entwertet && cT.FirstOrDefault().GroupForGutschrift > 0)
				{
					b.Zusatzinformation_Art1 = "Storno";
					if (string.IsNullOrEmpty(cT.FirstOrDefault().BuchungsvermerkLong))
					{
						b.Zusatzinformation_Inhalt1 = cT.FirstOrDefault().AutoIDCashTermin.ToString();
					}
					else
					{
						b.Zusatzinformation_Inhalt1 = cT.FirstOrDefault().BuchungsvermerkLong;
					}

					//v20304 FPC-170 Generalumkehr 1
					b.Generalumkehr = "1";
				}

				b.Kost1_Kostenstelle = mDatevEinlesen.KostenStelle;



				//zusatzfeld 1 storno by              M   1       148     1,Boolean
				if (cT.FirstOrDefault().entwertet == false && cT.FirstOrDefault().GroupForGutschrift > 0)
				{
					// A credit note that is not voided gets the same fields, but labelled
					// "Teilstorno".
					b.Zusatzinformation_Art1 = "Teilstorno";
					if (string.IsNullOrEmpty(cT.FirstOrDefault().BuchungsvermerkLong))
					{
						b.Zusatzinformation_Inhalt1 = cT.FirstOrDefault().AutoIDCashTermin.ToString();
					}
					else
					{
						b.Zusatzinformation_Inhalt1 = cT.FirstOrDefault().BuchungsvermerkLong;
					}

					//v20304 FPC-170 Generalumkehr 1
					b.Generalumkehr = "1";
				}

				//DATEV Standard-Importformat für den Buchungsstapel
				//Buchungsdaten:

				//siehe auch FPC39
				if (PropertiesClass.NutzeSmartConfig == false)
					buchungsstapel += b.getDatensatz() + "\r\n";
				else
				{
					// Each record is appended with CRLF; the smart-config layout takes its field
					// order from buchungsstapelConfig.
					buchungsstapel += b.getDatensatzBAsedOnSmartConfig(buchungsstapelConfig) + "\r\n";
				}
			}
		}
	}
}
