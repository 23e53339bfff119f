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
    /// Hilfsfunktionen: Umsatzsteuertabelle, Extrakosten, DATEV-Zeilen, Buchungsstapelnummer.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Leere Umsatzsteuertabelle mit den Spalten UST (Satz in Prozent), NettoBetrag, USTBetrag
        /// und BruttoBetrag, alle decimal. Texte, die in eine Spalte geschrieben werden, liest die
        /// Tabelle mit Punkt als Dezimalzeichen (Locale InvariantCulture).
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
        /// Fügt der Tabelle einen Betrag zum Steuersatz ust (Prozent) hinzu; gibt es den Satz schon,
        /// werden Netto, Steuer und Brutto zu dieser Zeile addiert. betragIstNetto: der Betrag ist
        /// netto (sonst brutto). ustBetrag: die Steuer, wenn sie schon feststeht (sonst wird sie
        /// gerechnet, ungerundet; gerundet wird beim Schreiben der Buchung).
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
        /// Liest die Umsatzsteueraufteilung eines Eintrags (tblCashTermine.UmsatzsteuerDetailBetraege):
        /// je Steuersatz "UST:Netto" oder "UST:Netto:USTBetrag", durch ';' getrennt, Punkt oder Komma
        /// als Dezimalzeichen, z.B. "19:100.00;7:46.73". Ein Satz, der mehrfach vorkommt, ergibt eine
        /// Zeile. Die Tabelle hat die Spalten von createdtUmsatzsteuer; UST ist decimal, die Beträge
        /// stehen als Text mit Punkt als Dezimalzeichen darin ("100.00"), so dass sie unabhängig von
        /// der Kultur mit InvariantCulture gelesen werden. Leerer Text: leere Tabelle.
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
        /// Liest die Extrakosten eines Eintrags (XML, siehe DocumentElementExtraKosten). Leerer Text:
        /// keine Extrakosten.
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
        /// Zerlegt eine Zeile einer DATEV-CSV-Datei an ';' in ihre Felder. Ein Feld in
        /// Anführungszeichen darf ';' enthalten; die umschließenden Anführungszeichen fallen weg,
        /// verdoppelte ("") stehen für eines.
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
        /// Nächste freie Buchungsstapelnummer: die höchste vergebene BuchhaltungsstapelNummer plus 1
        /// (1, wenn noch kein Stapel vergeben ist).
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
        /// Umsatzsteuersatz in Prozent ohne nachgestellte Nullen (19, 7, 0), so wie die
        /// Erlöskontenzuordnung ihn als Text erwartet. Ein Satz zwischen 0 und 1 gilt als Anteil
        /// (0.19 = 19 %). Die Sätze gelten für jeden Veranstalter gleich; veranstalter nennt den
        /// Veranstalter, dessen Kurs der Satz gehört.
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
            // Teilen durch 1.000... entfernt die nachgestellten Nullen: 19.00 wird 19.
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
