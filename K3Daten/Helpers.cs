using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Helpers: VAT table, extra costs, DATEV lines, booking batch number.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Empty VAT table with the columns UST (rate in percent), NettoBetrag, USTBetrag and
        /// BruttoBetrag, all decimal. Text written into a column is read with a dot as decimal
        /// separator (Locale InvariantCulture).
        /// </summary>
        public static DataTable createdtUmsatzsteuer()
        {
            DataTable dt = new DataTable("Umsatzsteuer");
            dt.Locale = CultureInfo.InvariantCulture;
            dt.Columns.Add("UST", typeof(decimal));
            dt.Columns.Add("NettoBetrag", typeof(decimal));
            dt.Columns.Add("USTBetrag", typeof(decimal));
            dt.Columns.Add("BruttoBetrag", typeof(decimal));
            return dt;
        }

        /// <summary>
        /// Adds an amount at the VAT rate ust (percent) to the table; if the rate is already there,
        /// net, tax and gross are added to that row. betragIstNetto: the amount is net (otherwise
        /// gross). ustBetrag: the tax if it is already known (otherwise it is calculated,
        /// unrounded; rounding happens when the booking is written).
        /// </summary>
        public static DataTable addRowdtUmsatzsteuer(DataTable dt, decimal betrag, decimal ust, bool betragIstNetto, decimal? ustBetrag = null)
        {
            if (dt == null)
            {
                dt = createdtUmsatzsteuer();
            }
            ust = Normalisieren(ust);
            decimal netto, steuer, brutto;
            if (betragIstNetto)
            {
                netto = betrag;
                steuer = ustBetrag ?? netto * ust / 100m;
                brutto = netto + steuer;
            }
            else
            {
                brutto = betrag;
                steuer = ustBetrag ?? brutto * ust / (100m + ust);
                netto = brutto - steuer;
            }

            DataRow zeile = dt.Rows.Cast<DataRow>().FirstOrDefault(r => r["UST"] != DBNull.Value && Convert.ToDecimal(r["UST"], CultureInfo.InvariantCulture) == ust);
            if (zeile == null)
            {
                zeile = dt.NewRow();
                zeile["UST"] = ust;
                zeile["NettoBetrag"] = netto;
                zeile["USTBetrag"] = steuer;
                zeile["BruttoBetrag"] = brutto;
                dt.Rows.Add(zeile);
            }
            else
            {
                zeile["NettoBetrag"] = Wert(zeile["NettoBetrag"]) + netto;
                zeile["USTBetrag"] = Wert(zeile["USTBetrag"]) + steuer;
                zeile["BruttoBetrag"] = Wert(zeile["BruttoBetrag"]) + brutto;
            }
            return dt;
        }

        /// <summary>
        /// Reads the VAT split of an entry (tblCashTermine.UmsatzsteuerDetailBetraege): per rate
        /// "UST:Netto" or "UST:Netto:USTBetrag", separated by ';', with dot or comma as decimal
        /// separator, e.g. "19:100.00;7:46.73". A rate that occurs more than once gives one row.
        /// The table has the columns of createdtUmsatzsteuer; UST is decimal, the amounts are text
        /// with a dot as decimal separator ("100.00"), so they are read with InvariantCulture
        /// whatever the culture. Empty text: empty table.
        /// </summary>
        public static DataTable getdtUmsatzsteuerFromString(string s)
        {
            DataTable summen = createdtUmsatzsteuer();
            if (!string.IsNullOrWhiteSpace(s))
            {
                foreach (string teil in s.Split(';'))
                {
                    if (teil.Trim().Length == 0)
                    {
                        continue;
                    }
                    string[] werte = teil.Split(':');
                    if (werte.Length < 2 || werte.Length > 3)
                    {
                        throw new FormatException("Umsatzsteuerangabe nicht als UST:Netto[:USTBetrag]: " + teil);
                    }
                    decimal ust = Zahl(werte[0]);
                    decimal netto = Zahl(werte[1]);
                    decimal? steuer = werte.Length == 3 ? Zahl(werte[2]) : (decimal?)null;
                    addRowdtUmsatzsteuer(summen, netto, ust, true, steuer);
                }
            }

            DataTable dt = new DataTable("Umsatzsteuer");
            dt.Locale = CultureInfo.InvariantCulture;
            dt.Columns.Add("UST", typeof(decimal));
            dt.Columns.Add("NettoBetrag", typeof(string));
            dt.Columns.Add("USTBetrag", typeof(string));
            dt.Columns.Add("BruttoBetrag", typeof(string));
            foreach (DataRow summe in summen.Rows)
            {
                DataRow zeile = dt.NewRow();
                zeile["UST"] = summe["UST"];
                zeile["NettoBetrag"] = Wert(summe["NettoBetrag"]).ToString(CultureInfo.InvariantCulture);
                zeile["USTBetrag"] = Wert(summe["USTBetrag"]).ToString(CultureInfo.InvariantCulture);
                zeile["BruttoBetrag"] = Wert(summe["BruttoBetrag"]).ToString(CultureInfo.InvariantCulture);
                dt.Rows.Add(zeile);
            }
            return dt;
        }

        /// <summary>
        /// Reads the extra costs of an entry (XML, see DocumentElementExtraKosten). Empty text: no
        /// extra costs.
        /// </summary>
        public static DocumentElementExtraKosten getExtrakostenFromSTring(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return new DocumentElementExtraKosten();
            }
            XmlSerializer serializer = new XmlSerializer(typeof(DocumentElementExtraKosten));
            using (StringReader reader = new StringReader(s))
            {
                DocumentElementExtraKosten extrakosten = (DocumentElementExtraKosten)serializer.Deserialize(reader);
                if (extrakosten.ExtraKostenTabelle == null)
                {
                    extrakosten.ExtraKostenTabelle = new DocumentElementExtraKostenExtraKostenTabelle[0];
                }
                return extrakosten;
            }
        }

        /// <summary>
        /// Splits a line of a DATEV CSV file at ';' into its fields. A field in double quotes may
        /// contain ';'; the enclosing quotes are dropped, a doubled quote ("") stands for one.
        /// </summary>
        public static List<string> convertToList(string line)
        {
            List<string> felder = new List<string>();
            if (line == null)
            {
                return felder;
            }
            StringBuilder feld = new StringBuilder();
            bool inAnfuehrung = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (inAnfuehrung)
                {
                    if (c == '"')
                    {
                        if (i + 1 < line.Length && line[i + 1] == '"')
                        {
                            feld.Append('"');
                            i++;
                        }
                        else
                        {
                            inAnfuehrung = false;
                        }
                    }
                    else
                    {
                        feld.Append(c);
                    }
                }
                else if (c == '"')
                {
                    inAnfuehrung = true;
                }
                else if (c == ';')
                {
                    felder.Add(feld.ToString());
                    feld.Clear();
                }
                else
                {
                    feld.Append(c);
                }
            }
            felder.Add(feld.ToString());
            return felder;
        }

        /// <summary>
        /// Next free booking batch number: the highest BuchhaltungsstapelNummer in use plus 1 (1 if
        /// no batch number is in use yet).
        /// </summary>
        public static int getBuchhaltungsstapelNummer(Session session)
        {
            int hoechste = new XPQuery<tblCashTermine>(session)
                .Select(x => x.BuchhaltungsstapelNummer)
                .DefaultIfEmpty(0)
                .Max();
            return Math.Max(hoechste, 0) + 1;
        }

        /// <summary>
        /// VAT rate in percent without trailing zeros (19, 7, 0), as the revenue account mapping
        /// expects it as text. A rate between 0 and 1 counts as a fraction (0.19 = 19 %). The rates
        /// are the same for every organiser; veranstalter names the organiser whose course the
        /// rate belongs to.
        /// </summary>
        public static decimal vatTranslator(this decimal vat, tblTeilnehmer veranstalter)
        {
            if (vat > 0m && vat < 1m)
            {
                vat = vat * 100m;
            }
            return Normalisieren(vat);
        }

        private static decimal Normalisieren(decimal wert)
        {
            // Dividing by 1.000... removes the trailing zeros: 19.00 becomes 19.
            return wert / 1.0000000000000000000000000000m;
        }

        private static decimal Wert(object zelle)
        {
            return zelle == DBNull.Value ? 0m : Convert.ToDecimal(zelle, CultureInfo.InvariantCulture);
        }

        private static decimal Zahl(string text)
        {
            return decimal.Parse(text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture);
        }
    }
}
