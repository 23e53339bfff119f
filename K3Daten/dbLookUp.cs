using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Looks up records by key or number. Without a given Session the lookup uses
    /// XpoDefault.Session, where Save() writes at once.
    /// </summary>
    public static class dbLookUp
    {
        /// <summary>Cash entry with the AutoIDCashTermin id (as text), null if there is none.</summary>
        public static tblCashTermine getCashTerminByID(string id)
        {
            int nummer;
            if (!int.TryParse(id?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out nummer))
            {
                return null;
            }
            return getCashTerminByID(nummer, XpoDefault.Session);
        }

        /// <summary>Cash entry with the AutoIDCashTermin id in session, null if there is none.</summary>
        public static tblCashTermine getCashTerminByID(int id, Session session)
        {
            return new XPQuery<tblCashTermine>(session).FirstOrDefault(x => x.AutoIDCashTermin == id);
        }

        /// <summary>Participant with the TNID id, null if there is none.</summary>
        public static tblTeilnehmer getTeilnehmerByID(int id)
        {
            return new XPQuery<tblTeilnehmer>(XpoDefault.Session).FirstOrDefault(x => x.TNID == id);
        }

        /// <summary>Entry with the debtor number nummer (Debitorennummer1), null if it is free.</summary>
        public static tblDebitorenKreditorenManagement getDebitorenNummer(string nummer, Session session)
        {
            if (string.IsNullOrWhiteSpace(nummer))
            {
                return null;
            }
            string gesucht = nummer.Trim();
            return new XPQuery<tblDebitorenKreditorenManagement>(session)
                .FirstOrDefault(x => x.Debitorennummer1 != null && x.Debitorennummer1.Trim() == gesucht);
        }

        /// <summary>
        /// All participant tariffs whose VerrechnungsID is verrechnungsID (in its Session);
        /// empty without a tariff.
        /// </summary>
        public static List<tblTarifeTeilnehmer> getTarifByVerrechnungsID(tblTarifeTeilnehmer verrechnungsID)
        {
            if (verrechnungsID == null)
            {
                return new List<tblTarifeTeilnehmer>();
            }
            return new XPQuery<tblTarifeTeilnehmer>(verrechnungsID.Session)
                .Where(x => x.VerrechnungsID == verrechnungsID)
                .ToList();
        }
    }

    /// <summary>
    /// Client-specific lookups. The DATEV interface needs none; the class is only pulled in by
    /// "using static".
    /// </summary>
    public static class dbLookUpClientSpezifisch
    {
    }
}
