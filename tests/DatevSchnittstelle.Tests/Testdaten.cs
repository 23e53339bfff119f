/*
 * Builds the XML-like data sets that the tests load. Stamm holds the master records, Rechnung
 * renders one invoice entry as a tblCashTermine element, and ZweiVeranstalter joins Stamm with
 * three such entries. Records link by id: Besteller and RefToTeilnehmer point to TNID, and
 * ReferenzTeilnehmerTarif points to AutoIDNMTeilnehmerTarife.
 */
namespace DatevSchnittstelle.Tests
{
    /// <summary>Data files of the tests: two organisers, three participants, entries of January 2024.</summary>
    public static class Testdaten
    {
        /// <summary>
        /// TNID 1 and 2 are flagged as organisers. TNID 3 and 5 get debtor numbers 10001 and 10002,
        /// only 3 has an address and bank record, and 4 has none of these. Both tariff assignments
        /// use tariff 1 and run from 1 January to 31 March 2024.
        /// </summary>
        public const string Stamm =
            "<tblTeilnehmer><TNID>1</TNID><DisplayName>Akademie Nord</DisplayName><OrganisationName>Akademie Nord e.V.</OrganisationName><isVeranstalter>true</isVeranstalter></tblTeilnehmer>" +
            "<tblTeilnehmer><TNID>2</TNID><DisplayName>Akademie Sued</DisplayName><OrganisationName>Akademie Sued e.V.</OrganisationName><isVeranstalter>true</isVeranstalter></tblTeilnehmer>" +
            "<tblTeilnehmer><TNID>3</TNID><Anrede>Frau</Anrede><Vorname>Anna</Vorname><Nachname>Muster</Nachname><DisplayName>Muster, Anna</DisplayName><ZusatzID>K3</ZusatzID></tblTeilnehmer>" +
            "<tblTeilnehmer><TNID>4</TNID><Vorname>Bernd</Vorname><Nachname>Öztürk</Nachname><DisplayName>Öztürk, Bernd</DisplayName></tblTeilnehmer>" +
            "<tblTeilnehmer><TNID>5</TNID><Vorname>Clara</Vorname><Nachname>Zander</Nachname><OrganisationName>Zander GmbH</OrganisationName><DisplayName>Zander GmbH</DisplayName></tblTeilnehmer>" +
            "<tblTeilnehmerAdresse><AutoID>1</AutoID><Teilnehmer>3</Teilnehmer><Strasse>Hafenstraße</Strasse><Hausnummer>5</Hausnummer><PLZ>20459</PLZ><Ort>Hamburg</Ort><Landeskennzeichen>D</Landeskennzeichen></tblTeilnehmerAdresse>" +
            "<tblTeilnehmerBank><AutoID>1</AutoID><Teilnehmer>3</Teilnehmer><Bank>Hamburger Sparkasse</Bank><IBANCode>DE02200505501015871393</IBANCode></tblTeilnehmerBank>" +
            "<tblDebitorenKreditorenManagement><AutoID>1</AutoID><RefTotblTeilnehmerDeKr>3</RefTotblTeilnehmerDeKr><KindoFRelation>Debitor</KindoFRelation><Debitorennummer1>10001</Debitorennummer1><Debitorennummer2>10001</Debitorennummer2></tblDebitorenKreditorenManagement>" +
            "<tblDebitorenKreditorenManagement><AutoID>2</AutoID><RefTotblTeilnehmerDeKr>5</RefTotblTeilnehmerDeKr><KindoFRelation>Debitor</KindoFRelation><Debitorennummer1>10002</Debitorennummer1><Debitorennummer2>10002</Debitorennummer2></tblDebitorenKreditorenManagement>" +
            "<tblMitgliedschaft><AutoIDMitgliedschaft>1</AutoIDMitgliedschaft><Description>Yoga Grundkurs</Description><InternalShortCode>YG</InternalShortCode><ErloeskontoGrundumsatz>8400</ErloeskontoGrundumsatz><KostenstelleGrundumsatz>100</KostenstelleGrundumsatz><UmsatzsteuerWert>19</UmsatzsteuerWert></tblMitgliedschaft>" +
            "<tblTarifeTeilnehmer><AutoIDNMTeilnehmerTarife>1</AutoIDNMTeilnehmerTarife><RefToTeilnehmer>3</RefToTeilnehmer><RefIDToTarif>1</RefIDToTarif><FromDate>2024-01-01</FromDate><ToDate>2024-03-31</ToDate><VerrechnungsID>1</VerrechnungsID></tblTarifeTeilnehmer>" +
            "<tblTarifeTeilnehmer><AutoIDNMTeilnehmerTarife>2</AutoIDNMTeilnehmerTarife><RefToTeilnehmer>5</RefToTeilnehmer><RefIDToTarif>1</RefIDToTarif><FromDate>2024-01-01</FromDate><ToDate>2024-03-31</ToDate><VerrechnungsID>2</VerrechnungsID></tblTarifeTeilnehmer>";

        /// <summary>An invoice entry that the exports take (docID above 1), gross brutto at 19 % VAT, of organiser veranstalter, with extra properties.</summary>
        public static string Rechnung(int id, int besteller, int tarif, int gruppe, string datum, decimal brutto = 119m, int veranstalter = 1, string extra = "")
        {
            // Net is the gross less 19 % VAT, rounded to cents: 119 gives 100 and 59.5 gives 50.
            decimal netto = decimal.Round(brutto / 1.19m, 2);
            // Amounts are written with the invariant culture, so 59.5 stays "59.5" under a German
            // culture instead of becoming "59,5". datum fills all three date fields. extra is
            // inserted verbatim after repGuid, so it should consist of complete child elements.
            return "<tblCashTermine><AutoIDCashTermin>" + id + "</AutoIDCashTermin><ReferenzTeilnehmerTarif>" + tarif + "</ReferenzTeilnehmerTarif><Besteller>" + besteller +
                "</Besteller><VeranstalterAdresse>" + veranstalter + "</VeranstalterAdresse><docID>5</docID><CashBetrag>" + brutto.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                "</CashBetrag><Ausfuehrungstermin>" + datum + "</Ausfuehrungstermin><dokErstelltAm>" + datum + "</dokErstelltAm><dateCreateCashTermine>" + datum +
                "</dateCreateCashTermine><processedSpecialESR>true</processedSpecialESR><GroupForSummaryInt>" + gruppe + "</GroupForSummaryInt><ProcessIDCashTermine>RE</ProcessIDCashTermine><UmsatzsteuerDetailBetraege>19:" +
                netto.ToString(System.Globalization.CultureInfo.InvariantCulture) + "</UmsatzsteuerDetailBetraege><InvoiceTotalValues>Total:" + brutto.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                "</InvoiceTotalValues><repGuid>" + System.Guid.NewGuid() + "</repGuid>" + extra + "</tblCashTermine>";
        }

        /// <summary>
        /// As a static readonly field it is built once, when the class is first used, so its three
        /// new GUIDs stay the same across tests. Entry 1 belongs to participant 3 in group 1001,
        /// and entries 2 and 3 belong to participant 5 in group 1002. None of them passes
        /// veranstalter, so all take organiser 1.
        /// </summary>
        public static readonly string ZweiVeranstalter = Stamm +
            Rechnung(1, 3, 1, 1001, "2024-01-05") + Rechnung(2, 5, 2, 1002, "2024-01-20") + Rechnung(3, 5, 2, 1002, "2024-01-20", 59.5m);
    }
}
