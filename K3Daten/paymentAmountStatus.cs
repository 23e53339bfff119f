/*
 * Keeps the payments made on a cash entry and converts them between list and text form. FromText
 * parses each section into a paymentAmountStatus, ToText writes them back in the same field order,
 * and totalPayedAmount sums the amounts. Text fields pass through Verschluesseln on writing and
 * Entschluesseln on reading, so a value holding a separator survives a round trip.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace K3Daten
{
    /// <summary>
    /// A single or partial payment on a cash entry.
    /// </summary>
    public class paymentAmountStatus
    {
        public DateTime dateOfPayment { get; set; }
        public decimal payedAmount { get; set; }

        /// <summary>Account the payment came in on (empty = cash).</summary>
        public string usedAccount { get; set; }

        public bool isTransferedToAccounting { get; set; }
        public string documentationByUser { get; set; }
        public string additionalDescription { get; set; }
    }

    /// <summary>
    /// The single payments of a cash entry (tblCashTermine.paymentAmountStatus).
    /// Text form: one payment per section, sections separated by ';', fields by '|':
    /// date (yyyy-MM-dd)|amount (dot as decimal separator)|account|transferred (true/false)|user|note,
    /// e.g. "2024-02-05|50.00|1200|true|anna|;2024-02-20|69.00|1200|true|anna|Restbetrag".
    /// In the text fields '%', '|' and ';' are written as %25, %7C and %3B.
    /// </summary>
    public class CPaymentAmountStatusList
    {
        private const char Trenner = ';';
        private const char Feldtrenner = '|';

        public List<paymentAmountStatus> Data { get; set; } = new List<paymentAmountStatus>();

        /// <summary>
        /// Sum over all payments; 0 when Data is empty.
        /// </summary>
        public decimal totalPayedAmount => Data.Sum(x => x.payedAmount);

        internal static CPaymentAmountStatusList FromText(string text)
        {
            CPaymentAmountStatusList liste = new CPaymentAmountStatusList();
            if (string.IsNullOrWhiteSpace(text))
            {
                return liste;
            }
            foreach (string abschnitt in text.Split(Trenner))
            {
                if (abschnitt.Trim().Length == 0)
                {
                    continue;
                }
                string[] felder = abschnitt.Split(Feldtrenner);
                // Date and amount are required. Account, transfer flag, user and note may be
                // missing, and then stay null or false.
                if (felder.Length < 2)
                {
                    throw new FormatException("Zahlung ohne Datum und Betrag: " + abschnitt);
                }
                paymentAmountStatus zahlung = new paymentAmountStatus();
                zahlung.dateOfPayment = DateTime.Parse(felder[0].Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None);
                // A comma is turned into a dot first, so "69,00" and "69.00" both give 69.00.
                zahlung.payedAmount = decimal.Parse(felder[1].Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture);
                zahlung.usedAccount = felder.Length > 2 ? Entschluesseln(felder[2]) : null;
                zahlung.isTransferedToAccounting = felder.Length > 3 && IstWahr(felder[3]);
                zahlung.documentationByUser = felder.Length > 4 ? Entschluesseln(felder[4]) : null;
                zahlung.additionalDescription = felder.Length > 5 ? Entschluesseln(felder[5]) : null;
                liste.Data.Add(zahlung);
            }
            return liste;
        }

        internal string ToText()
        {
            // Null entries are skipped. A date without a time of day is written as yyyy-MM-dd,
            // otherwise with the time, and DateTime.Parse in FromText reads both forms back. An
            // amount keeps its scale, so 50.00 stays "50.00".
            return string.Join(Trenner.ToString(), Data.Where(x => x != null).Select(x => string.Join(Feldtrenner.ToString(),
                x.dateOfPayment.TimeOfDay == TimeSpan.Zero
                    ? x.dateOfPayment.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                    : x.dateOfPayment.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                x.payedAmount.ToString(CultureInfo.InvariantCulture),
                Verschluesseln(x.usedAccount),
                x.isTransferedToAccounting ? "true" : "false",
                Verschluesseln(x.documentationByUser),
                Verschluesseln(x.additionalDescription))));
        }

        private static bool IstWahr(string text)
        {
            text = text.Trim();
            // Only "1" and "true" in any case count as true; any other text, including "yes",
            // gives false.
            return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
        }

        private static string Verschluesseln(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            // '%' must be replaced first, otherwise the '%' of a new %7C would be escaped again to
            // %257C. null becomes empty text, which Entschluesseln reads back as null.
            return text.Replace("%", "%25").Replace("|", "%7C").Replace(";", "%3B");
        }

        private static string Entschluesseln(string text)
        {
            if (text.Length == 0)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                // Any '%' followed by two hex digits is decoded, not only the three escapes, e.g.
                // "a%7Cb" gives "a|b". A '%' without two hex digits after it is kept as it is.
                if (text[i] == '%' && i + 2 < text.Length
                    && int.TryParse(text.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                {
                    sb.Append((char)code);
                    i += 2;
                }
                else
                {
                    sb.Append(text[i]);
                }
            }
            return sb.ToString();
        }
    }
}
