using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Xpo;
using K3Daten;

namespace DatevSchnittstelle
{
    public partial class frmDatevSchnittstelle : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Pads a day or month text to two digits, e.g. "5" becomes "05". Longer texts stay as
        /// they are.
        /// </summary>
        private string add0IfNeeded(string zahl)
        {
            return zahl.PadLeft(2, '0');
        }

        private DateTime FirstDateOfTheMonth(DateTime datum)
        {
            return new DateTime(datum.Year, datum.Month, 1);
        }

        /// <summary>
        /// The debtor account of a booking. With letter collective accounts the account of the
        /// name's first letter is used (umlauts count as their base letter, anything outside A to Z
        /// as Sonderzeichen_Debitoren), unless NutzeIndividualDebitorenKontoFallsVorhanden lets the
        /// participant's own debtor number win. A letter account of 0 is not set up and does not
        /// count. Without any account, RegelFuerFehlendeDebitorenNummer decides: the standard
        /// account, or an exception carrying TLS_KeineDebitorennummer, which stops the export
        /// before anything is stamped.
        /// </summary>
        private string getDebitorenKonto(tblTeilnehmer teilnehmer)
        {
            string eigeneNummer = teilnehmer.DebitorenKreditoren.Count > 0 ? teilnehmer.DebitorenKreditoren[0].Debitorennummer1 : null;
            bool eigeneNummerVorhanden = !string.IsNullOrWhiteSpace(eigeneNummer);

            if (Kontenrahmen.nutzeDebitorenSammelkonten && !(eigeneNummerVorhanden && PropertiesClass.NutzeIndividualDebitorenKontoFallsVorhanden))
            {
                char buchstabe = char.ToUpperInvariant((teilnehmer.DisplayName ?? string.Empty).Umlaute().FirstOrDefault());
                int sammelkonto = buchstabe >= 'A' && buchstabe <= 'Z'
                    ? (int)typeof(CKontenRahmen).GetProperty(buchstabe + "_Debitoren").GetValue(Kontenrahmen)
                    : Kontenrahmen.Sonderzeichen_Debitoren;
                if (sammelkonto != 0)
                {
                    return sammelkonto.ToString();
                }
            }

            if (eigeneNummerVorhanden)
            {
                return eigeneNummer;
            }

            if (PropertiesClass.RegelFuerFehlendeDebitorenNummer == PropertiesForDatev.fehlendeDebitorenNummer.StandardNummerVerwenden)
            {
                return PropertiesClass.StandardDebitorenKonto;
            }

            throw new InvalidOperationException(string.Format(TLS_KeineDebitorennummer, teilnehmer.DisplayName));
        }

        /// <summary>
        /// The organiser account table: row 0 holds the chart's own revenue accounts (the same for
        /// internal and external bookings, no cost centres) and is the fallback for organisers
        /// without a row of their own; then one row per ErloesKontenMapper entry, keyed by the
        /// organiser's TNID in VID. Row 0 has VID -1, which no organiser has.
        /// </summary>
        private DataTable dtKontenBonitas()
        {
            DataTable dtKonten = new DataTable();
            foreach (string spalte in new[] { "VID", "E0", "E7", "E19", "E0Ex", "E7Ex", "E19Ex", "Kost1", "Kost7", "Kost1Ex" })
            {
                dtKonten.Columns.Add(spalte, typeof(string));
            }

            dtKonten.Rows.Add("-1", lookUpErlöskontoSKR("0"), lookUpErlöskontoSKR("7"), lookUpErlöskontoSKR("19"),
                lookUpErlöskontoSKR("0"), lookUpErlöskontoSKR("7"), lookUpErlöskontoSKR("19"));

            foreach (CustomAccountingMapper mapper in Kontenrahmen.ErloesKontenMapper)
            {
                dtKonten.Rows.Add(mapper.VID.ToString(), mapper.E0, mapper.E7, mapper.E19, mapper.E0Ex, mapper.E7Ex, mapper.E19Ex,
                    mapper.Kost1, mapper.Kost7, mapper.Kost1Ex);
            }
            return dtKonten;
        }

        private DataTable dtKontenSolsafen()
        {
            return dtKontenBonitas();
        }

        private void btnOpenKontenrahmen_Click(object sender, EventArgs e)
        {
            using (frmPropertiesKontenrahmen frmKontenrahmen = new frmPropertiesKontenrahmen())
            {
                if (veranstalter == null)
                {
                    frmKontenrahmen.loadForm(string.Empty);
                }
                else
                {
                    frmKontenrahmen.loadForm(veranstalter.DisplayName);
                }
                frmKontenrahmen.ShowDialog();
                loadProps();
            }
        }

        private void cboBuchungsJahre_SelectedIndexChanged(object sender, EventArgs e)
        {
            cboBuchungsMonat.Properties.Items.Clear();
            foreach (string monat in Enum.GetNames(typeof(buchungsMonat)))
            {
                cboBuchungsMonat.Properties.Items.Add(monat);
            }

            if (PropertiesClass.nutzeKeinAbweichendesWirtschaftjahr)
            {
                getMetaData(cboBuchungsJahre.SelectedItem.ToString());
            }
            else
            {
                getMetaData(cboBuchungsJahre.SelectedItem.ToString(), PropertiesClass.BeginnDesGeschaeftsjahres);
            }
        }

        private void cboBuchungsMonat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // the month list is refilled on each change of year, which leaves no month chosen
            if (cboBuchungsMonat.SelectedItem == null) return;
            if (cboBuchungsJahre.SelectedItem == null || cboBuchungsJahre.SelectedItem.ToString() == string.Empty)
            {
                MessageBox.Show(TLS_Jahrwaehlen);
                return;
            }
            getMetaData(cboBuchungsJahre.SelectedItem.ToString(), PropertiesClass.BeginnDesGeschaeftsjahres, cboBuchungsMonat.SelectedItem.ToString());
        }

        private void cbMandantenAuswahl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // startApp sets the organiser's name while still loading and loads the settings itself
            if (noLoad) return;
            veranstalter = dictVeranstalterProps.Keys.First(x => x.DisplayName == cbMandantenAuswahl.SelectedItem.ToString());
            loadProps();
        }

        /// <summary>
        /// Writes the batch to datev\ and then asks where to save it; like the other exports, the
        /// dialog cannot be cancelled.
        /// </summary>
        private void buchungsstapelSpeichern(string TextFile)
        {
            string path = Path.Combine(streamHelper.AssemblyDirectory, Path.Combine("datev", TextFile));
            TextWriter tw = new StreamWriter(path, false, System.Text.Encoding.Default);
            tw.WriteLine(buchungsstapel);
            tw.Close();

            SaveFileDialog p = new SaveFileDialog();
            p.Filter = "Datev csv (*.csv|*.csv";
            p.FileName = TextFile;
            while (p.ShowDialog() == DialogResult.Cancel)
            {
                MessageBox.Show(TLS_KannFunktionnichtabbrechen);
            }

            TextWriter tw2 = new StreamWriter(p.FileName, false, System.Text.Encoding.Default);
            tw2.WriteLine(buchungsstapel);
            tw2.Close();
        }

        private void simpleButton2_Click(object sender, EventArgs e)
        {
            buchungsstapelSpeichern("EXTF_Buchungsstapel" + DateTime.Today.ToShortDateString().Replace(".", string.Empty) + ".csv");
        }

        private void btnBuchungsstapelProbeSpeichern_Click(object sender, EventArgs e)
        {
            buchungsstapelSpeichern("EXTF_Buchungsstapel" + DateTime.Today.ToShortDateString().Replace(".", string.Empty) + "Probe.csv");
        }

        private void btnBuchungsstapelProbe_Click(object sender, EventArgs e)
        {
            if (datevGeladen == false | kontenrahmenGeladen == false)
            {
                MessageBox.Show(TLS_Grundlagendatenerstellen);
                return;
            }
            aktuellerMonat = false;
            createBuchungsstapel(false);
            btnBuchungsstapelProbeSpeichern_Click(this, EventArgs.Empty);
            MessageBox.Show(TLS_Verarbeitungbeendet);
        }

        /// <summary>
        /// The running month without stamping; "aktuellen Monat exportieren" does the same.
        /// </summary>
        private void btnLaufendeDatenProbe_Click(object sender, EventArgs e)
        {
            if (!datevGeladen | !kontenrahmenGeladen)
            {
                MessageBox.Show(TLS_Grundlagendatenerstellen);
                return;
            }
            aktuellerMonat = true;
            createBuchungsstapel(false);
            string datevDateiname = DateTime.Today.ToShortDateString().Replace(".", string.Empty);
            buchungsstapelSpeichern("EXTF_Buchungsstapel_lfd_Monat" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Year.ToString() + datevDateiname + "Probe.csv");
            MessageBox.Show(TLS_Verarbeitungbeendet);
        }

        private void simpleButton3_Click(object sender, EventArgs e)
        {
            btnLaufendeDatenProbe_Click(sender, e);
        }

        private void simpleButton4_Click(object sender, EventArgs e)
        {
            if (datevGeladen == false | kontenrahmenGeladen == false)
            {
                MessageBox.Show(TLS_Grundlagendatenerstellen);
                return;
            }
            aktuellerMonat = false;
            createBuchungsstapelKonto(true);
            simpleButton2_Click(this, EventArgs.Empty);
            MessageBox.Show(TLS_Verarbeitungbeendet);
        }

        private void simpleButtonBankProbe_Click(object sender, EventArgs e)
        {
            if (datevGeladen == false | kontenrahmenGeladen == false)
            {
                MessageBox.Show(TLS_Grundlagendatenerstellen);
                return;
            }
            aktuellerMonat = false;
            createBuchungsstapelKonto(false);
            btnBuchungsstapelProbeSpeichern_Click(this, EventArgs.Empty);
            MessageBox.Show(TLS_Verarbeitungbeendet);
        }

        /// <summary>
        /// Builds the chosen month with the customer overwrite rules, without stamping, and checks
        /// every booking line for its revenue account (Gegenkonto) and cost centre (KOST1), found
        /// by the column titles of the batch's second line.
        /// </summary>
        private void btnPreCheckData_Click(object sender, EventArgs e)
        {
            if (datevGeladen == false | kontenrahmenGeladen == false)
            {
                MessageBox.Show(TLS_Grundlagendatenerstellen);
                return;
            }
            aktuellerMonat = false;
            buchungsstapel = string.Empty;
            createBuchungsstapelWithCustomerOverwriteRules(false);
            if (buchungsstapel == string.Empty)
            {
                // no year or month chosen; the export has said so already
                return;
            }

            string[] zeilen = buchungsstapel.Split(new[] { "\r\n" }, StringSplitOptions.None);
            List<string> titel = Helpers.convertToList(zeilen[1]).ToList();
            int gegenkonto = titel.FindIndex(x => x.Contains("Gegenkonto"));
            int kostenstelle = titel.FindIndex(x => x.Contains("KOST1"));
            Func<List<string>, int, bool> leer = (felder, index) => index >= 0 && (index >= felder.Count || felder[index].Trim('"', ' ') == string.Empty);

            bool unvollstaendig = zeilen.Skip(2).Select(x => Helpers.convertToList(x).ToList()).Any(felder => leer(felder, gegenkonto) || leer(felder, kostenstelle));
            MessageBox.Show(unvollstaendig ? TLS_Erlöskontenueberpruefen : TLS_Datensindvalide);
        }

        /// <summary>
        /// Clears the transfer flags of every entry stamped on or after the chosen date, so the
        /// next export takes them again.
        /// </summary>
        private void simpleButton5_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(TLS_AlleK3Nutzerabmelden, btnSchnittstellezurücksetzen.Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            if (!(dateEdit1.EditValue is DateTime datum))
            {
                MessageBox.Show(TLS_FlascheValidierungsdaten);
                return;
            }

            using (UnitOfWork uow = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            {
                using (XPCollection<tblCashTermine> cashTermine = new XPCollection<tblCashTermine>(uow))
                {
                    foreach (tblCashTermine termin in cashTermine.Where(x => x.BuchhaltungsstapelDatum >= datum))
                    {
                        termin.inBuchhaltungUebertragen = false;
                        termin.inBuchhaltungUebertragenKasse = false;
                        if (globaleWerte.Instance().nutzeReplikation)
                        {
                            streamHelper.setReplikationsEintraege(replikationsStatus.propClass.Kasse, replikationsStatus.repStatus.ManuelleRepKasse, termin.repGuid, null);
                        }
                        termin.Save();
                    }
                }
                uow.CommitChanges();
            }
            MessageBox.Show(TLS_Verarbeitungbeendet);
        }
    }
}
