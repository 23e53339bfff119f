/*
 * XPO record that ties debtor, tax and VAT numbers to one participant through the
 * Teilnehmer-DebitorenKreditoren association.
 */
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Debtor number (personal account in the books) of a participant.
    /// </summary>
    public class tblDebitorenKreditorenManagement : XPBaseObject
    {
        /// <summary>
        /// Debitor is the only member, so a new record's KindoFRelation is Debitor.
        /// </summary>
        public enum typeOfAccountingRelation
        {
            Debitor
        }

        /// <summary>New entry in XpoDefault.Session.</summary>
        public tblDebitorenKreditorenManagement() : base() { }

        public tblDebitorenKreditorenManagement(Session session) : base(session) { }

        [Key(true)]
        public int AutoID { get; set; }

        /// <summary>
        /// Pairs with tblTeilnehmer.DebitorenKreditoren by association name, so both sides must be
        /// renamed together.
        /// </summary>
        [Association("Teilnehmer-DebitorenKreditoren")]
        public tblTeilnehmer RefTotblTeilnehmerDeKr { get; set; }

        public typeOfAccountingRelation KindoFRelation { get; set; }

        public string Debitorennummer1 { get; set; }
        public string Debitorennummer2 { get; set; }
        public string Steuernummer { get; set; }
        public string Umsatzsteuernummer { get; set; }
    }
}
