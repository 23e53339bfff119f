using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Ein Kassen- bzw. Rechnungsbetrag (Rate) eines Teilnehmertarifs. Alle Einträge mit derselben
    /// GroupForSummaryInt bilden eine Rechnung (Rechnungsnummer = GroupForSummaryInt).
    /// </summary>
    public class tblCashTermine : XPBaseObject
    {
        public tblCashTermine(Session session) : base(session) { }

        [Key(true)]
        public int AutoIDCashTermin { get; set; }

        public tblTarifeTeilnehmer ReferenzTeilnehmerTarif { get; set; }
        public tblTeilnehmer Besteller { get; set; }
        public tblTeilnehmer VeranstalterAdresse { get; set; }

        /// <summary>TNID des Veranstalters (aus VeranstalterAdresse, 0 ohne Veranstalter).</summary>
        public int VeranstalterAdresseID => VeranstalterAdresse?.TNID ?? 0;

        public string Kursnummer { get; set; }

        /// <summary>Bruttobetrag dieses Eintrags.</summary>
        public decimal CashBetrag { get; set; }

        public DateTime Ausfuehrungstermin { get; set; }
        public DateTime dateCreateCashTermine { get; set; }

        /// <summary>Datum, an dem der Beleg (Rechnung, Gutschrift) erstellt wurde.</summary>
        public DateTime dokErstelltAm { get; set; }

        public int docID { get; set; }
        public int GroupForSummaryInt { get; set; }
        public int GroupForGutschrift { get; set; }

        /// <summary>AutoIDCashTermin der Rechnung, auf die sich eine Gutschrift bezieht.</summary>
        public int UrsprungsrechungsID { get; set; }

        public bool IsGutschrift { get; set; }
        public bool entwertet { get; set; }
        public int Mahnstufe { get; set; }
        public bool processedSpecialESR { get; set; }

        /// <summary>Die Zahlung ist verarbeitet (bezahlt).</summary>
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
        /// Umsatzsteueraufteilung des Eintrags als Text: "UST:Netto[:USTBetrag]" je Steuersatz,
        /// durch ';' getrennt, z.B. "19:100.00;7:46.73" (Helpers.getdtUmsatzsteuerFromString).
        /// </summary>
        public string UmsatzsteuerDetailBetraege { get; set; }

        /// <summary>Extrakosten als XML (Helpers.getExtrakostenFromSTring).</summary>
        public string ExtraKostenTabelle { get; set; }

        /// <summary>
        /// Einzelzahlungen als Text (getPaymentAmountStatusList/setPaymentAmountStatusList),
        /// Format siehe CPaymentAmountStatusList.
        /// </summary>
        public string paymentAmountStatus { get; set; }

        /// <summary>
        /// Summen der gedruckten Rechnung als Text: "Zeilenart:Brutto" durch ';' getrennt, z.B.
        /// "Total:119.00" (getValuesfromInvoicePrintig).
        /// </summary>
        public string InvoiceTotalValues { get; set; }

        public Guid repGuid { get; set; }

        /// <summary>Liest die im Text gespeicherten Einzelzahlungen; nie null.</summary>
        public CPaymentAmountStatusList getPaymentAmountStatusList(string paymentAmountStatus)
        {
            return CPaymentAmountStatusList.FromText(paymentAmountStatus);
        }

        /// <summary>Schreibt die Einzelzahlungen in die Eigenschaft paymentAmountStatus.</summary>
        public void setPaymentAmountStatusList(CPaymentAmountStatusList liste)
        {
            string text = liste == null ? string.Empty : liste.ToText();
            this.paymentAmountStatus = text.Length == 0 ? null : text;
        }

        /// <summary>
        /// Bruttosumme der Rechnung, zu der dieser Eintrag gehört: die CashBetraege aller nicht
        /// entwerteten Einträge ohne Mahnstufe derselben GroupForSummaryInt (und dieses Eintrags
        /// selbst); ohne Gruppe (GroupForSummaryInt 0) nur dieser Eintrag.
        /// </summary>
        public decimal GetTotalAmountOfSpecificInvoice()
        {
            return RechnungsEintraege().Sum(x => x.CashBetrag);
        }

        /// <summary>
        /// Noch offener Betrag der Rechnung: die Rechnungssumme weniger dem, was auf ihre Einträge
        /// gezahlt ist (je Eintrag die Summe seiner Einzelzahlungen, ohne Einzelzahlungen sein
        /// CashBetrag, wenn er als bezahlt verarbeitet ist). Überzahlt ergibt das einen negativen
        /// Betrag.
        /// </summary>
        public decimal GetOpenAmountOfSpecificInvoice()
        {
            List<tblCashTermine> eintraege = RechnungsEintraege();
            return eintraege.Sum(x => x.CashBetrag) - eintraege.Sum(x => x.BezahlterBetrag());
        }

        /// <summary>
        /// Summen der gedruckten Rechnung (InvoiceTotalValues). Trägt dieser Eintrag keine, gelten
        /// die eines anderen Eintrags derselben Rechnung (GroupForSummaryInt); ohne gespeicherte
        /// Summen ist die Liste leer.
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
