using System;
using System.ComponentModel;

namespace DatevSchnittstelle
{
    /// <summary>
    /// One row of CKontenRahmen.ErloesKontenMapper: the revenue accounts and cost centres of one
    /// organiser. The export books an internal participant on E0/E7/E19 and an external one on
    /// E0Ex/E7Ex/E19Ex by VAT rate (0, 7, 19 %); the cost centre is Kost1 (internal) or Kost1Ex
    /// (external) for 0 and 19 %, and Kost7 for 7 % in both cases. Stored with BinaryFormatter as
    /// part of the chart of accounts, so the private fields form the stored shape.
    /// </summary>
    [Serializable]
    public class CustomAccountingMapper
    {
        private int _VID;
        private string _E0;
        private string _E7;
        private string _E19;
        private string _E0Ex;
        private string _E7Ex;
        private string _E19Ex;
        private string _Kost1;
        private string _Kost7;
        private string _Kost1Ex;

        [Category("Veranstalter")]
        [Description("ID des Veranstalters, dessen Buchungen diese Konten nutzen")]
        public int VID { get => _VID; set => _VID = value; }

        [Category("Erlöskonten intern")]
        [Description("Erlöskonto für 0 % Umsatzsteuer, interne Teilnehmer")]
        public string E0 { get => _E0; set => _E0 = value; }

        [Category("Erlöskonten intern")]
        [Description("Erlöskonto für 7 % Umsatzsteuer, interne Teilnehmer")]
        public string E7 { get => _E7; set => _E7 = value; }

        [Category("Erlöskonten intern")]
        [Description("Erlöskonto für 19 % Umsatzsteuer, interne Teilnehmer")]
        public string E19 { get => _E19; set => _E19 = value; }

        [Category("Erlöskonten extern")]
        [Description("Erlöskonto für 0 % Umsatzsteuer, externe Teilnehmer")]
        public string E0Ex { get => _E0Ex; set => _E0Ex = value; }

        [Category("Erlöskonten extern")]
        [Description("Erlöskonto für 7 % Umsatzsteuer, externe Teilnehmer")]
        public string E7Ex { get => _E7Ex; set => _E7Ex = value; }

        [Category("Erlöskonten extern")]
        [Description("Erlöskonto für 19 % Umsatzsteuer, externe Teilnehmer")]
        public string E19Ex { get => _E19Ex; set => _E19Ex = value; }

        [Category("Kostenstellen")]
        [Description("Kostenstelle für 0 % und 19 % Umsatzsteuer, interne Teilnehmer")]
        public string Kost1 { get => _Kost1; set => _Kost1 = value; }

        [Category("Kostenstellen")]
        [Description("Kostenstelle für 7 % Umsatzsteuer, interne und externe Teilnehmer")]
        public string Kost7 { get => _Kost7; set => _Kost7 = value; }

        [Category("Kostenstellen")]
        [Description("Kostenstelle für 0 % und 19 % Umsatzsteuer, externe Teilnehmer")]
        public string Kost1Ex { get => _Kost1Ex; set => _Kost1Ex = value; }

        /// <summary>
        /// The entry's name in the list of the collection editor.
        /// </summary>
        public override string ToString() => "Veranstalter " + VID;
    }
}
