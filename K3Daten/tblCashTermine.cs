using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// A cash or invoice amount (instalment) of a participant tariff. All entries with the same
    /// GroupForSummaryInt form one invoice (invoice number = GroupForSummaryInt).
    /// </summary>
    public class tblCashTermine : XPBaseObject
    {
        public tblCashTermine(Session session) : base(session) { }

        [Key(true)]
        public int AutoIDCashTermin { get; set; }

        public tblTarifeTeilnehmer ReferenzTeilnehmerTarif { get; set; }
        public tblTeilnehmer Besteller { get; set; }
        public tblTeilnehmer VeranstalterAdresse { get; set; }

        public int VeranstalterAdresseID => VeranstalterAdresse?.TNID ?? 0;

        public string Kursnummer { get; set; }

        /// <summary>Gross amount of this entry.</summary>
        public decimal CashBetrag { get; set; }

        public DateTime Ausfuehrungstermin { get; set; }
        public DateTime dateCreateCashTermine { get; set; }

        /// <summary>Date the document (invoice, credit note) was created.</summary>
        public DateTime dokErstelltAm { get; set; }

        public int docID { get; set; }
        public int GroupForSummaryInt { get; set; }
        public int GroupForGutschrift { get; set; }

        /// <summary>AutoIDCashTermin of the invoice a credit note refers to.</summary>
        public int UrsprungsrechungsID { get; set; }

        public bool IsGutschrift { get; set; }
        public bool entwertet { get; set; }
        public int Mahnstufe { get; set; }
        public bool processedSpecialESR { get; set; }

        /// <summary>The payment is processed (paid).</summary>
        public bool isProcessedCashTermine { get; set; }
        public DateTime bezahltAm { get; set; }
        public bool paymentManuallyDocumented { get; set; }
        public string ProcessIDCashTermine { get; set; }
        public string KontonummerBankabgleich { get; set; }

        public bool inBuchhaltungUebertragen { get; set; }
        public bool inBuchhaltungUebertragenKasse { get; set; }
        public int BuchhaltungsstapelNummer { get; set; }
        public DateTime BuchhaltungsstapelDatum { get; set; }
        public string BuchhaltungsUser { get; set; }
        public string BuchungsvermerkLong { get; set; }

        /// <summary>
        /// VAT split of the entry as text: "UST:Netto[:USTBetrag]" per VAT rate, separated by
        /// ';', e.g. "19:100.00;7:46.73" (Helpers.getdtUmsatzsteuerFromString).
        /// </summary>
        public string UmsatzsteuerDetailBetraege { get; set; }

        /// <summary>Extra costs as XML (Helpers.getExtrakostenFromSTring).</summary>
        public string ExtraKostenTabelle { get; set; }

        /// <summary>
        /// Single payments as text (getPaymentAmountStatusList/setPaymentAmountStatusList),
        /// format as in CPaymentAmountStatusList.
        /// </summary>
        public string paymentAmountStatus { get; set; }

        /// <summary>
        /// Totals of the printed invoice as text: "LineType:BruttoValue" separated by ';', e.g.
        /// "Total:119.00" (getValuesfromInvoicePrintig).
        /// </summary>
        public string InvoiceTotalValues { get; set; }

        public Guid repGuid { get; set; }

        /// <summary>Reads the single payments stored in the text; never null.</summary>
        public CPaymentAmountStatusList getPaymentAmountStatusList(string paymentAmountStatus)
        {
            return CPaymentAmountStatusList.FromText(paymentAmountStatus);
        }

        /// <summary>Writes the single payments into the property paymentAmountStatus.</summary>
        public void setPaymentAmountStatusList(CPaymentAmountStatusList liste)
        {
            string text = liste == null ? string.Empty : liste.ToText();
            this.paymentAmountStatus = text.Length == 0 ? null : text;
        }

        /// <summary>
        /// Gross total of this entry's invoice: the CashBetrag of every entry of the same
        /// GroupForSummaryInt that is not voided and has no dunning level (and of this entry
        /// itself); without a group (GroupForSummaryInt 0) only this entry.
        /// </summary>
        public decimal GetTotalAmountOfSpecificInvoice()
        {
            return RechnungsEintraege().Sum(x => x.CashBetrag);
        }

        /// <summary>
        /// Amount still open on the invoice: the invoice total minus what is paid on its entries
        /// (per entry the sum of its single payments; without single payments its CashBetrag if
        /// it is processed as paid). An overpaid invoice gives a negative amount.
        /// </summary>
        public decimal GetOpenAmountOfSpecificInvoice()
        {
            List<tblCashTermine> eintraege = RechnungsEintraege();
            return eintraege.Sum(x => x.CashBetrag) - eintraege.Sum(x => x.BezahlterBetrag());
        }

        /// <summary>
        /// Totals of the printed invoice (InvoiceTotalValues). If this entry holds none, those of
        /// another entry of the same invoice (GroupForSummaryInt) apply; without stored totals
        /// the list is empty.
        /// </summary>
        public InvoiceTotalValuesOnDocumentCollection getValuesfromInvoicePrintig()
        {
            string text = InvoiceTotalValues;
            if (string.IsNullOrWhiteSpace(text) && GroupForSummaryInt > 0)
            {
                int gruppe = GroupForSummaryInt;
                text = new XPQuery<tblCashTermine>(Session)
                    .Where(x => x.GroupForSummaryInt == gruppe && x.InvoiceTotalValues != null && x.InvoiceTotalValues.Trim() != string.Empty)
                    .OrderBy(x => x.AutoIDCashTermin)
                    .Select(x => x.InvoiceTotalValues)
                    .FirstOrDefault();
            }
            return InvoiceTotalValuesOnDocumentCollection.FromText(text);
        }

        private decimal BezahlterBetrag()
        {
            CPaymentAmountStatusList zahlungen = getPaymentAmountStatusList(paymentAmountStatus);
            if (zahlungen.Data.Count > 0)
            {
                return zahlungen.totalPayedAmount;
            }
            return isProcessedCashTermine ? CashBetrag : 0m;
        }

        private List<tblCashTermine> RechnungsEintraege()
        {
            List<tblCashTermine> eintraege = new List<tblCashTermine>();
            if (GroupForSummaryInt > 0)
            {
                int gruppe = GroupForSummaryInt;
                eintraege.AddRange(new XPQuery<tblCashTermine>(Session)
                    .Where(x => x.GroupForSummaryInt == gruppe && !x.entwertet && x.Mahnstufe == 0));
            }
            if (!eintraege.Contains(this))
            {
                eintraege.Add(this);
            }
            return eintraege;
        }
    }
}
