/*
 * Holds the total lines of a printed invoice and reads them from their text form. FromText splits
 * the text at ';', splits each part at its first ':' into a line type and a gross value, and
 * collects the results in InvoiceValueCollection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace K3Daten
{
    /// <summary>
    /// One total line of the printed invoice.
    /// </summary>
    public class InvoiceTotalValuesOnDocument
    {
        public enum lineType
        {
            /// <summary>Invoice total (gross).</summary>
            Total
        }

        public lineType LineType { get; set; }
        public decimal BruttoValue { get; set; }
    }

    /// <summary>
    /// The total lines of a printed invoice (tblCashTermine.InvoiceTotalValues).
    /// Text form: "LineType:BruttoValue" per line, separated by ';', dot as decimal separator,
    /// e.g. "Total:119.00".
    /// </summary>
    public class InvoiceTotalValuesOnDocumentCollection
    {
        public List<InvoiceTotalValuesOnDocument> InvoiceValueCollection { get; set; } = new List<InvoiceTotalValuesOnDocument>();

        internal static InvoiceTotalValuesOnDocumentCollection FromText(string text)
        {
            InvoiceTotalValuesOnDocumentCollection summen = new InvoiceTotalValuesOnDocumentCollection();
            // Null, empty or blank text gives an empty collection rather than an error.
            if (string.IsNullOrWhiteSpace(text))
            {
                return summen;
            }
            foreach (string zeile in text.Split(';'))
            {
                if (zeile.Trim().Length == 0)
                {
                    continue;
                }
                // Only the first ':' separates; the rest is the value, so "Total:119,00" parses to
                // 119.00 because a comma is turned into a dot before parsing with
                // InvariantCulture.
                int trenner = zeile.IndexOf(':');
                if (trenner < 0)
                {
                    throw new FormatException("Rechnungssumme ohne Zeilenart: " + zeile);
                }
                InvoiceTotalValuesOnDocument wert = new InvoiceTotalValuesOnDocument();
                // Case is ignored, so "total" reads as Total; a name that is no lineType makes
                // Enum.Parse throw.
                wert.LineType = (InvoiceTotalValuesOnDocument.lineType)Enum.Parse(typeof(InvoiceTotalValuesOnDocument.lineType), zeile.Substring(0, trenner).Trim(), true);
                wert.BruttoValue = decimal.Parse(zeile.Substring(trenner + 1).Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture);
                summen.InvoiceValueCollection.Add(wert);
            }
            return summen;
        }
    }
}
