using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Suchen von Datensätzen nach Schlüssel oder Nummer. Ohne angegebene Session wird in
    /// XpoDefault.Session gesucht; dort schreibt Save() sofort.
    /// </summary>
    public static class dbLookUp
    {
        /// <summary>Kasseneintrag mit der AutoIDCashTermin id (als Text), null wenn es keinen gibt.</summary>
        public static tblCashTermine getCashTerminByID(string id)
        {
            int nummer;
            if (!int.TryParse(id?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out nummer))
            {
                return null;
            }
            return getCashTerminByID(nummer, XpoDefault.Session);
        }

        /// <summary>Kasseneintrag mit der AutoIDCashTermin id in session, null wenn es keinen gibt.</summary>
        public static tblCashTermine getCashTerminByID(int id, Session session)
        {
            return new XPQuery<tblCashTermine>(session).FirstOrDefault(x => x.AutoIDCashTermin == id);
        }

        /// <summary>Teilnehmer mit der TNID id, null wenn es keinen gibt.</summary>
        public static tblTeilnehmer getTeilnehmerByID(int id)
        {
            return new XPQuery<tblTeilnehmer>(XpoDefault.Session).FirstOrDefault(x => x.TNID == id);
        }

        /// <summary>Eintrag mit der Debitorennummer nummer (Debitorennummer1), null wenn sie frei ist.</summary>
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
        /// Alle Teilnehmertarife, deren VerrechnungsID der Tarif verrechnungsID ist (in dessen
        /// Session); leer ohne Tarif.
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
    /// Kundenspezifische Suchen. Die DATEV-Schnittstelle braucht keine; die Klasse wird nur per
    /// "using static" eingebunden.
    /// </summary>
    public static class dbLookUpClientSpezifisch
    {
    }
}
