using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;

namespace K3Daten.Data
{
    /// <summary>
    /// Lädt die Kasseneinträge für Listen und Suchen.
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
        /// Jeder Kasseneintrag, frisch aus dem Datenbestand (in XpoDefault.Session, dort schreibt
        /// Save() sofort), nach AutoIDCashTermin geordnet.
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
    /// Ein Kasseneintrag mit den Werten, nach denen gesucht wird.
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
