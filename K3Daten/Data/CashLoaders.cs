using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;

namespace K3Daten.Data
{
    /// <summary>
    /// Loads the cash entries for lists and searches.
    /// </summary>
    public class CashLoaders
    {
        private static readonly CashLoaders instance = new CashLoaders();

        private CashLoaders() { }

        public static CashLoaders Instance()
        {
            return instance;
        }

        /// <summary>
        /// Every cash entry, fresh from the data store (in XpoDefault.Session, where Save() writes
        /// at once), ordered by AutoIDCashTermin.
        /// </summary>
        public List<CashWrapper> cashWrapperList
        {
            get
            {
                return new XPQuery<tblCashTermine>(XpoDefault.Session)
                    .OrderBy(x => x.AutoIDCashTermin)
                    .Select(x => new CashWrapper(x))
                    .ToList();
            }
        }
    }

    /// <summary>
    /// A cash entry with the values that searches look at.
    /// </summary>
    public class CashWrapper
    {
        public CashWrapper(tblCashTermine datensatz)
        {
            Datensatz = datensatz ?? throw new ArgumentNullException(nameof(datensatz));
        }

        public tblCashTermine Datensatz { get; }

        public int AutoIDCashTermin => Datensatz.AutoIDCashTermin;
        public int GroupForSummaryInt => Datensatz.GroupForSummaryInt;
        public int Mahnstufe => Datensatz.Mahnstufe;
        public int UrsprungsIDRechnung => Datensatz.UrsprungsrechungsID;
        public int BuchhaltungsstapelNummer => Datensatz.BuchhaltungsstapelNummer;
        public DateTime BuchhaltungsstapelDatum => Datensatz.BuchhaltungsstapelDatum;
    }
}
