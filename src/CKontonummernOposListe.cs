using System;
using System.ComponentModel;

namespace DatevSchnittstelle
{
    /// <summary>
    /// One row of CKontenRahmen.KontonummernOpos: a bank account number as the payments record it,
    /// and the ledger account the bank batch books it on. Stored with BinaryFormatter as part of
    /// the chart of accounts, so the private fields form the stored shape.
    /// </summary>
    [Serializable]
    public class CKontonummernOposListe
    {
        private string _KontonummerBank;
        private string _KontonummerFiBu;

        [Description("Kontonummer der Bankverbindung, wie sie bei den Zahlungen erfasst ist")]
        public string KontonummerBank { get => _KontonummerBank; set => _KontonummerBank = value; }

        [Description("Sachkonto der Finanzbuchhaltung, auf das Zahlungen dieser Bankverbindung gebucht werden")]
        public string KontonummerFiBu { get => _KontonummerFiBu; set => _KontonummerFiBu = value; }

        /// <summary>
        /// The entry's name in the list of the collection editor.
        /// </summary>
        public override string ToString() => KontonummerBank + " -> " + KontonummerFiBu;
    }
}
