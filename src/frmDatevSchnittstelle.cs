/*
 * Builds a DATEV debtor/creditor master-data export in a WinForms form and loads the settings it
 * needs from binary-serialised files in the datev folder beside the assembly. startApp takes the
 * organiser handed over by the central data store and registers that organiser's settings paths in
 * three dictionaries. It then calls loadProps, which reads those paths and sets the loaded flags.
 * btnGenerateStammdaten_Click checks those flags, can first assign debtor numbers to booking
 * customers, and collects a header, a heading row and one record per qualifying contact in the
 * stammdaten string. btnSaveStammdaten_Click then writes that string to the datev folder and to a
 * file the user picks.
 */
using System.Collections.Generic;
using DevExpress.XtraEditors;
using System;
using System.Data;
using System.IO;
using DevExpress.Xpo;
using K3Daten;
using K3Daten.Data;
using System.Linq;
using static K3Daten.Helpers;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

namespace DatevSchnittstelle
{
    public partial class frmDatevSchnittstelle : DevExpress.XtraEditors.XtraForm
    {
        private int StapelID;
        private bool UsePredefienedStapel;
        private CustomAccountingMapper selectedCustomerAccount;
        /// <summary>
        /// Chart-of-accounts object filled by loadProps; its debtor range bounds decide which
        /// numbers GenerateDebitorenIDsForExistingBookings hands out.
        /// </summary>
        private CKontenRahmen Kontenrahmen;
        private BuchungsstapelConfig buchungsstapelConfig;
        /// <summary>
        /// Settings object filled by loadProps. Its flags decide whether debtor numbers are
        /// generated before export, whether a missing smart config is reported, and whether the
        /// pre-check button is enabled.
        /// </summary>
        private PropertiesForDatev PropertiesClass;
        private BinaryFormatter bformatter;

        private string _Buchungsstapel;
        /// <summary>
        /// Holds the complete CSV text: btnGenerateStammdaten_Click builds it and
        /// btnSaveStammdaten_Click writes it. It is backed by _Stammdaten, not by _Buchungsstapel.
        /// </summary>
        public string stammdaten
        {
            get { return _Stammdaten; }
            set { _Stammdaten = value; }
        }
        private IEnumerable<tblCashTermine> termineImZeitraum;
        private string _GetFallBackKostenstelle;
        private string _GetFallBackBankKonto;

        private DevExpress.XtraEditors.SimpleButton btnLoadProps;
        private DevExpress.Xpo.XPCollection xpCollection1;
        private DevExpress.XtraEditors.SimpleButton btnGenerateStammdaten;
        private DevExpress.XtraEditors.SimpleButton btnSaveStammdaten;
        private DevExpress.XtraEditors.SimpleButton btnBuchungsstapelErzeugen;
        private DevExpress.XtraEditors.ComboBoxEdit cboBuchungsMonat;
        private DevExpress.XtraEditors.SimpleButton btnBuchungsstapelSpeichern;
        private DevExpress.XtraEditors.ComboBoxEdit cboBuchungsJahre;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.ListBoxControl listBoxControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.SimpleButton btnBuchungsstapelProbe;
        private DevExpress.XtraEditors.SimpleButton btnBuchungsstapelProbeSpeichern;
        private DevExpress.XtraEditors.SimpleButton btnOpenKontenrahmen;
        private DevExpress.XtraEditors.SimpleButton btnaktuellenMonatexportieren;
        private DevExpress.XtraEditors.SimpleButton btnBankundKassenabgleich;
        private DevExpress.XtraEditors.SimpleButton btnBankProbe;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupEinstellungen;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnLoadProps;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnOpenKontenrahmen;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupDatensätzeerzeugen;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemcboBuchungsJahre;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemcboBuchungsMonat;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnBuchungsstapelErzeugen;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnBuchungsstapelProbe;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnBankundKassenabgleich;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemsimpleButtonBankProbe;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnGenerateStammdaten;
        private DevExpress.XtraEditors.ComboBoxEdit cbMandantenAuswahl;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemcbMandantenAuswahl;
        private DevExpress.XtraEditors.SimpleButton btnLaufendeDatenProbe;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnLaufendeDatenProbe;
        private DevExpress.XtraEditors.SimpleButton btnPreCheckData;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnPreCheckData;
        private DevExpress.XtraEditors.SimpleButton btnSchnittstellezurücksetzen;
        private DevExpress.XtraEditors.DateEdit dateEdit1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupDiverses;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemdateEdit1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnSchnittstellezurücksetzen;
        private DevExpress.XtraEditors.SimpleButton btnReadBankStapel;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnReadBankStapel;
        private DevExpress.XtraEditors.SimpleButton btnSmartConfig;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnSmartConfig;
        private DevExpress.XtraEditors.SimpleButton btnLaufendeDaten;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnLaufendeDaten;
        private DevExpress.XtraEditors.SimpleButton btnGetSelect3edStapelNumber;
        private DevExpress.XtraEditors.ComboBoxEdit cbStapelNummer;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupStapelwiederholen;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemcbStapelNummer;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnGetSelect3edStapelNumber;
        private DevExpress.XtraEditors.LabelControl lblSTapelVom;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemlblSTapelVom;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;

        /// <summary>
        /// Path pairs used throughout: the {0} forms get an organiser's DisplayName in startApp,
        /// and the plain forms are used when no organiser is selected. loadProps overwrites the
        /// templated fields with the dictionary lookup result, so after it runs they hold a
        /// concrete path rather than a template.
        /// </summary>
        private string fileSmartCOnfig = Path.Combine(K3Daten.streamHelper.AssemblyDirectory, "datev\\datevSmartConfig{0}.pop");
        private string fileNormalSmartConfig = Path.Combine(K3Daten.streamHelper.AssemblyDirectory, "datev\\datevSmartConfig.pop");


        private string fileKontenrahmen = Path.Combine(K3Daten.streamHelper.AssemblyDirectory, "datev\\KontenrahmenDatev{0}.Standard");
        private string fileKontenrahmenNormal = Path.Combine(K3Daten.streamHelper.AssemblyDirectory, "datev\\KontenrahmenDatev.Standard");
        private string file = Path.Combine(K3Daten.streamHelper.AssemblyDirectory, "datev\\datev{0}.pop");
        private string fileNormal = Path.Combine(K3Daten.streamHelper.AssemblyDirectory, "datev\\datev.pop");

        private DataTable dtYears = new DataTable();

        private tblTeilnehmer veranstalter = null;

        /// <summary>
        /// The three dictionaries are keyed by organiser entity. startApp fills them and loadProps
        /// looks the selected organiser up in them to find its settings, chart and smart-config
        /// files.
        /// </summary>
        private Dictionary<tblTeilnehmer, string> dictVeranstalterProps = new Dictionary<tblTeilnehmer, string>();
        private Dictionary<tblTeilnehmer, string> dictVeranstalterKontenrahmen = new Dictionary<tblTeilnehmer, string>();
        private Dictionary<tblTeilnehmer, string> dictVeranstalterSmartConfig = new Dictionary<tblTeilnehmer, string>();

        private bool isLoading = false;

        /// <summary>
        /// Only loadProps sets these to true, after a file has been read, and nothing shown sets
        /// them back. btnGenerateStammdaten_Click refuses to run until both are true.
        /// </summary>
        private bool datevGeladen = false;
        private bool kontenrahmenGeladen = false;


        private string _Stammdaten = string.Empty;

        private DataTable Monate = new DataTable();

        private bool _NutzeGroupFunktion = true;



        /// <summary>
        /// DataTable.Clone copies only the column structure of the table createdtUmsatzsteuer
        /// builds, without any of its rows.
        /// </summary>
        private DataTable dtUST = createdtUmsatzsteuer().Clone();

        private DateTime dateMin = DateTime.Parse("01.01.1753");
        private DateTime dateMax = DateTime.Parse("01.01.1753");
        private int unverarbeitet = 0;
        private int unverarbeitetInsgesamt = 0;
        private int unverarbeitetGutschriften = 0;


        private List<string> BuchungsJahre = new List<string>();

        bool noLoad = true;
        private Dictionary<int, tblDebitorenKreditorenManagement> debitorenDict = new Dictionary<int, tblDebitorenKreditorenManagement>();
        private DateTime dateMinThisYear = new DateTime();
        private DateTime dateMaxThisYear = new DateTime();
        private DateTime d1 = new DateTime();
        private DateTime d2 = new DateTime();
        bool aktuellerMonat = false;

        private CashLoaders data = CashLoaders.Instance();
        private bool Loaded = false;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Only builds and localises the controls; settings, lists and flags are prepared in
        /// startApp.
        /// </summary>
        public frmDatevSchnittstelle()
        {
            InitializeComponent();
            K3Daten.LocalizeExtension.LocalizeNow(this);
        }


        /// <summary>
        /// Prepares the form in a fixed order: it resolves the organiser, registers per-organiser
        /// file paths, loads settings, builds the month table and metadata, ensures the datev
        /// folder exists, and fills the batch-number and year pick lists.
        /// </summary>
        private void startApp()
        {
            // May be null. In that case the default, unsuffixed settings files are used and the
            // organiser choice stays disabled.
            veranstalter = K3Daten.Data.centralTempDataStore.Instance().VeranstalterAuswahlFuerNachfolgeFenster;


            var query = new XPQuery<tblTeilnehmer>(DevExpress.Xpo.XpoDefault.Session);
            // The query is deferred, so it runs against the session again for Count() and again
            // for the foreach.
            IQueryable<tblTeilnehmer> merchQuery = query.Where(c => c.isVeranstalter == true);
            // loadProps reads an organiser's settings files from the dictionaries, so they are
            // filled whenever an organiser is handed on; the choice is offered with several only.
            if (veranstalter != null)
            {
                cbMandantenAuswahl.Enabled = merchQuery.Count() > 1;
                foreach (var item in merchQuery)
                {
                    string fileVeranstalter = string.Format(file, item.DisplayName);
                    string fileKontenrahmenVeranstalter = string.Format(fileKontenrahmen, item.DisplayName);
                    string fileSmartConfigVeranstalter = string.Format(fileSmartCOnfig, item.DisplayName);
                    // Dictionary.Add requires each organiser key to be new, so this loop relies on
                    // the dictionaries still being empty when it runs.
                    dictVeranstalterProps.Add(item, fileVeranstalter);
                    dictVeranstalterKontenrahmen.Add(item, fileKontenrahmenVeranstalter);
                    dictVeranstalterSmartConfig.Add(item, fileSmartConfigVeranstalter);
                    cbMandantenAuswahl.Properties.Items.Add(item.DisplayName);
                }

                // Shows the handed-over organiser as the current choice in the combo box.
                cbMandantenAuswahl.Text = veranstalter.DisplayName;
            }
            else
            {
                cbMandantenAuswahl.Enabled = false;
            }

            // Must come after the dictionary fill above, because with an organiser set loadProps
            // reads its paths from those dictionaries.
            loadProps();
            try
            {

                // A failure is only shown in a message. Startup carries on, and Monate keeps the
                // empty table from its field initializer.
                Monate = createdtMonate();
            }
            catch (Exception ex)
            {

                MessageBox.Show("createMonateFehler" + ex.Message);
            }
            try
            {

                // Errors here are also only shown, so startup continues and the year list filled
                // below may come out empty.
                getMetaData();
            }
            catch (Exception ex)
            {

                MessageBox.Show("getMetaDataFehler" + ex.Message);
            }



            // loadProps ran before this point. If the folder was missing, it found no files and
            // fell back to defaults; the folder is created here for the files the save handler
            // writes.
            string dir = Path.Combine(streamHelper.AssemblyDirectory, "datev");
            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }

            // Distinct batch numbers from the loaded cash records, in ascending order. The query
            // is deferred, so Count() below evaluates it a second time.
            var BuchungsstapelNumbers = CashLoaders.Instance().cashWrapperList.OrderBy(c => c.BuchhaltungsstapelNummer).Select(c => c.BuchhaltungsstapelNummer).Distinct();
            foreach (var item in BuchungsstapelNumbers)
            {
                cbStapelNummer.Properties.Items.Add(item);
            }


            // Without any earlier batch number there is nothing to repeat, so both the selector
            // and its button are disabled.
            if (BuchungsstapelNumbers.Count() == 0)
            {
                cbStapelNummer.Enabled = false;
                btnGetSelect3edStapelNumber.Enabled = false;
            }
            // BuchungsJahre holds whatever years were collected before this point; an empty list
            // leaves the year box empty.
            foreach (var item in BuchungsJahre)
            {
                cboBuchungsJahre.Properties.Items.Add(item);
            }

            noLoad = true;

            noLoad = false;
            isLoading = false;

            btnaktuellenMonatexportieren.Visible = true;
            btnaktuellenMonatexportieren.Enabled = true;
        }


        /// <summary>
        /// Opens the settings dialog for the current organiser, passing an empty name for the
        /// default settings. After the modal dialog closes, all three files are reloaded so edits
        /// take effect at once; the using block disposes the dialog.
        /// </summary>
        private void btnLoadProps_Click(object sender, EventArgs e)
        {

            using (frmProperties frmProperti = new frmProperties())
            {
                if (veranstalter == null)
                {
                    frmProperti.loadForm(string.Empty);
                }
                else
                {
                    frmProperti.loadForm(veranstalter.DisplayName);
                }
                frmProperti.ShowDialog();
                loadProps();
            }

        }




        /// <summary>
        /// Reads three binary-serialised files in a fixed order: DATEV properties, chart of
        /// accounts and smart batch config. Each comes from the organiser's path when one is
        /// selected, otherwise from the default path. A missing file gives a new default object and
        /// a message. The properties must load first, because the smart-config branch reads
        /// NutzeSmartConfig from them.
        /// </summary>
        private void loadProps()
        {
            if (veranstalter != null)
            {
                // Replaces the template in the file field with the organiser's concrete path taken
                // from the dictionary.
                dictVeranstalterProps.TryGetValue(veranstalter, out file);
                FileInfo fileinfo = new FileInfo(file);
                if (fileinfo.Exists == true)
                {
                    using (Stream stream = File.Open(file, FileMode.Open))
                    {
                        bformatter = new BinaryFormatter();

                        // The stream must hold a PropertiesForDatev graph; any other type makes
                        // the cast throw. Deserialisation errors are not caught in this method.
                        PropertiesClass = (PropertiesForDatev)bformatter.Deserialize(stream);
                        stream.Close();
                        datevGeladen = true;
                    }


                }
                else
                {
                    // Defaults keep the form usable, but datevGeladen is not set here. A missing
                    // file leaves any earlier value of the flag in place, and with no earlier load
                    // the export stays blocked.
                    PropertiesClass = new PropertiesForDatev();
                    MessageBox.Show(TLS_GrundeinstellungenDatev);
                }

              




            }
            else
            {
                // Formatting with an empty string turns datev{0}.pop into datev.pop, the same name
                // fileNormal points to, and fileNormal is what is read below.
                file = string.Format(file, string.Empty);
                FileInfo fileinfo = new FileInfo(fileNormal);
                if (fileinfo.Exists == true)
                {
                    using (Stream stream = File.Open(fileNormal, FileMode.Open))
                    {
                        bformatter = new BinaryFormatter();

                        PropertiesClass = (PropertiesForDatev)bformatter.Deserialize(stream);
                        stream.Close();
                        datevGeladen = true;
                    }
                }
                else
                {
                    PropertiesClass = new PropertiesForDatev();
                    MessageBox.Show(TLS_GrundeinstellungenDatev);
                }
            }

            if (veranstalter != null)
            {
                // Same pattern for the chart of accounts: the templated field is overwritten with
                // the organiser's path from its dictionary.
                dictVeranstalterKontenrahmen.TryGetValue(veranstalter, out fileKontenrahmen);
                FileInfo fileinfo = new FileInfo(fileKontenrahmen);
                if (fileinfo.Exists == true)
                {
                    using (Stream stream = File.Open(fileKontenrahmen, FileMode.Open))
                    {
                        bformatter = new BinaryFormatter();

                        Kontenrahmen = (CKontenRahmen)bformatter.Deserialize(stream);
                        stream.Close();
                        kontenrahmenGeladen = true;
                    }
                }
                else
                {
                    // kontenrahmenGeladen is not set here, so without an earlier successful load
                    // the master-data export refuses to run.
                    Kontenrahmen = new CKontenRahmen();
                    MessageBox.Show(TLS_GrundeinstellungenKontenRahmen);
                }
            }
            else
            {
                FileInfo fileinfo = new FileInfo(fileKontenrahmenNormal);
                if (fileinfo.Exists == true)
                {
                    using (Stream stream = File.Open(fileKontenrahmenNormal, FileMode.Open))
                    {
                        bformatter = new BinaryFormatter();

                        Kontenrahmen = (CKontenRahmen)bformatter.Deserialize(stream);
                        stream.Close();
                        kontenrahmenGeladen = true;
                    }
                }
                else
                {
                    Kontenrahmen = new CKontenRahmen();
                    MessageBox.Show(TLS_GrundeinstellungenKontenRahmen);
                }
            }


            if (veranstalter != null)
            {
                // Same pattern for the smart batch configuration, read from the organiser's own
                // file.
                dictVeranstalterSmartConfig.TryGetValue(veranstalter, out fileSmartCOnfig);
                FileInfo fileinfo = new FileInfo(fileSmartCOnfig);
                if (fileinfo.Exists == true)
                {
                    using (Stream stream = File.Open(fileSmartCOnfig, FileMode.Open))
                    {
                        bformatter = new BinaryFormatter();

                        // This file has no loaded flag, so nothing shown tells whether it was read
                        // or defaulted.
                        buchungsstapelConfig = (BuchungsstapelConfig)bformatter.Deserialize(stream);
                        stream.Close();
                    }
                }
                else
                {
                    buchungsstapelConfig = new BuchungsstapelConfig();
                    // A missing smart config is reported only when the loaded properties switch
                    // that feature on.
                    if (PropertiesClass.NutzeSmartConfig == true)
                    {
                        MessageBox.Show(TLS_GrundeinstellungenSmartConfig);
                    }
                   
                }
            }
            else
            {
                FileInfo fileinfo = new FileInfo(fileNormalSmartConfig);
                if (fileinfo.Exists == true)
                {
                    using (Stream stream = File.Open(fileNormalSmartConfig, FileMode.Open))
                    {
                        bformatter = new BinaryFormatter();

                        buchungsstapelConfig = (BuchungsstapelConfig)bformatter.Deserialize(stream);
                        stream.Close();
                    }
                }
                else
                {
                    buchungsstapelConfig = new BuchungsstapelConfig();
                    if (PropertiesClass.NutzeSmartConfig == true)
                    {
                        MessageBox.Show(TLS_GrundeinstellungenSmartConfig);
                    }
                 
                }
            }



            // The pre-check button is offered only for the export version with customer override
            // rules; every other version disables it.
            if (PropertiesClass.VersionOfk3ExportOptions == PropertiesForDatev.k3ToDatevVersion.specificSetupWithCustomerOverriteRules)
            {
                btnPreCheckData.Enabled = true;
            }
            else
            {
                btnPreCheckData.Enabled = false;
            }
            // Publishes the settings to a static holder so other code reads the same object; it is
            // reassigned on every reload.
            datevsettingsGlobal.datevPropertiesGlobal = PropertiesClass;
        }


        /// <summary>
        /// Gives each customer who appears as Besteller on a cash booking and has no debtor record
        /// a new debtor record. The records are saved through the default session. Numbers continue
        /// above the highest stored one once that lies above the lower bound, skipping numbers
        /// already taken; otherwise CashHelpers.DebitorenNummernCheck supplies one.
        /// </summary>
        public void GenerateDebitorenIDsForExistingBookings()
        {
            // First takes the upper bound and Last the lower bound of the chart's debtor range.
            // The code below uses Last as the base number.
            var FirstDebitorenNummer = Kontenrahmen.DebitorenKontenObergrenze;
            var LastDebitorenNummer = Kontenrahmen.DebitorenKontenUntergrenze;

            var query = new XPQuery<tblCashTermine>(DevExpress.Xpo.XpoDefault.Session);
            // Distinct customers across all bookings, so each customer is handled once.
            var besteller = query.Select(c => c.Besteller).Distinct();
            int startpunkt = LastDebitorenNummer;
            foreach (tblTeilnehmer item in besteller)
            {
                if (item.DebitorenKreditoren.Count == 0)
                {
                    //search for highest number;

                    var query1 = new XPQuery<tblDebitorenKreditorenManagement>(DevExpress.Xpo.XpoDefault.Session);
                    // The highest stored number is read again for every customer. Convert.ToInt32
                    // turns a null result into 0 and throws on text that is not numeric.
                    var current = Convert.ToInt32(query1.Max(x => x.Debitorennummer1));
                    // With a lower bound of 10000 and a highest stored number of 10005, startpunkt
                    // becomes 10006. startpunkt keeps its value between customers and is only ever
                    // raised.
                    if (current > LastDebitorenNummer)
                    {
                        startpunkt = current + 1;
                    }
                    if (startpunkt > LastDebitorenNummer)
                    {
                        tblDebitorenKreditorenManagement Debitoren = new tblDebitorenKreditorenManagement() { KindoFRelation = tblDebitorenKreditorenManagement.typeOfAccountingRelation.Debitor };
                        tblDebitorenKreditorenManagement Debitoren1 = dbLookUp.getDebitorenNummer(startpunkt.ToString(), DevExpress.Xpo.XpoDefault.Session);
                        // Steps past numbers already assigned: if 10006 is taken, 10007 is tried,
                        // and so on until a free one is found.
                        while (Debitoren1 != null)
                        {
                            startpunkt = startpunkt + 1;
                            Debitoren1 = dbLookUp.getDebitorenNummer(startpunkt.ToString(), DevExpress.Xpo.XpoDefault.Session);
                        }
                        Debitoren.Debitorennummer1 = startpunkt.ToString();
                        Debitoren.RefTotblTeilnehmerDeKr = item;
                        // Both number fields of the new record get the same value.
                        Debitoren.Debitorennummer2 = Debitoren.Debitorennummer1;
                        Debitoren.Save();
                    }
                    else
                    {
                        //Debitoren not using the Debitorenmanagement but if exists in booking

                        tblDebitorenKreditorenManagement Debitoren = new tblDebitorenKreditorenManagement() { KindoFRelation = tblDebitorenKreditorenManagement.typeOfAccountingRelation.Debitor };
                        // Reached when no stored number lies above the lower bound. A result below
                        // 10000 is replaced by the lower bound itself, so a check result of 500
                        // with a lower bound of 10000 gives 10000.
                        var number = K3Daten.CashHelpers.DebitorenNummernCheck(FirstDebitorenNummer, LastDebitorenNummer);
                        if (number < 10000)
                        {
                            number = LastDebitorenNummer;
                        }



                        Debitoren.Debitorennummer1 = number.ToString();
                        Debitoren.RefTotblTeilnehmerDeKr = item;
                        Debitoren.Debitorennummer2 = Debitoren.Debitorennummer1;
                        Debitoren.Save();
                    }
                }
            }




        }

        /// <summary>
        /// Builds the debtor/creditor master-data CSV in stammdaten and passes it to the save
        /// handler. Both the settings file and the chart must have been read first.
        /// </summary>
        private void btnGenerateStammdaten_Click(object sender, EventArgs e)
        {
            if (datevGeladen == false || kontenrahmenGeladen == false)
            {
                MessageBox.Show(TLS_Grundlagendatenerstellen);
                return;
            }

            // New debtor numbers have to exist before the export loop, because contacts without a
            // number longer than three characters are skipped.
            if (PropertiesClass.NutzeDebitorenErzeugungOnDemand == true)
            {
                GenerateDebitorenIDsForExistingBookings();
            }


            stammdaten = string.Empty;
            Header head = new Header();
            head.DATEV_Format_KZ = "EXTF";
            head.Versionsnummer = PropertiesClass.DatevVersionsnummer;
            head.Datenkategorie = Header.datenkategorie.Debitoren_Kreditoren;
            head.FormatName = Header.Formatname.Debitoren_Kreditoren;
            head.FormatVersion = 1;
            var year = DateTime.Today.Year.ToString();
            var month = DateTime.Today.Month.ToString();
            // Zero-pads month and day so the date reads yyyyMMdd; month 3 becomes "03".
            if (month.Length == 1)
            {
                month = "0" + month;
            }
            var day = DateTime.Today.Day.ToString();
            if (day.Length == 1)
            {
                day = "0" + day;
            }
            var Today = year + month + day;
            var uhr = DateTime.Now.ToShortTimeString();

            Today = Today.Replace(".", string.Empty);
            // The current culture's long time format with colons removed, so a time shown as
            // 14:07:09 gives 140709. It follows the date, and a fixed "237" is appended to form
            // the creation stamp.
            uhr = DateTime.Now.ToLongTimeString();
            uhr = uhr.Replace(":", string.Empty);
            string date = Today + uhr + "237";



            head.Erzeugt_am = date;
            head.Importiert = string.Empty;
            head.Herkunft = "RE";
            head.Berater = PropertiesClass.BeraterNummer;
            head.Mandant = PropertiesClass.MandantenNummer;
            var WJYear = PropertiesClass.BeginnDesGeschaeftsjahres.Year;
            WJYear.ToString();
            var WBMonth = PropertiesClass.BeginnDesGeschaeftsjahres.Month;
            var WBDay = PropertiesClass.BeginnDesGeschaeftsjahres.Day;
            var tester = string.Empty;

            var WJmonth = WBMonth.ToString();
            var WJday = WBDay.ToString();
            if (WJmonth.Length == 1)
            {
                WJmonth = "0" + WJmonth;
            }
            if (WJday.Length == 1)
            {
                WJday = "0" + WJday;
            }
            // DateTime.Parse reads this day.month.year text with the current culture, so that
            // culture has to accept the order day, month, year.
            var endTest = DateTime.Parse(WJday + "." + WJmonth + "." + DateTime.Today.Year.ToString());
            var EndDate = DateTime.Parse(WJday + "." + WJmonth + "." + year);
            // a fiscal year that starts later in the calendar year began in the year before
            var year2 = (endTest > DateTime.Today ? DateTime.Today.Year - 1 : DateTime.Today.Year).ToString();
            // For a fiscal year starting on 1 July, a run in March gives the previous year
            // followed by 0701, and a run in August gives the current year followed by 0701.
            tester = year2 + WJmonth + WJday;
            head.WJ_Beginn = tester;
            head.Sachkontenlaenge = PropertiesClass.Sachkontenlaenge.ToString();
            // The header line and then the column headings, each ended by CRLF; records are
            // appended directly after them.
            stammdaten = head.getDatensatz() + "\r\n";

            stammdaten = stammdaten + Stammdaten.getUeberschrift() + "\r\n";
            // A fresh unit of work loads the contacts and is disposed after the loop.
            using (UnitOfWork unitOfWork = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            {
                using (XPCollection<tblTeilnehmer> listcashContacts = new XPCollection<tblTeilnehmer>(unitOfWork))
                {
                    // Contacts flagged IsMystified are left out of the export.
                    foreach (var item in listcashContacts.Where(x => x.IsMystified == false))
                    {
                        if (item.DebitorenKreditoren.Count > 0)
                        {
                            // Only the first debtor/creditor record of a contact is exported.
                            var DK = item.DebitorenKreditoren[0];
                            if (DK.Debitorennummer1 != null)
                            {
                                // Numbers of three characters or fewer are skipped, as are
                                // contacts without any number.
                                if (DK.Debitorennummer1.Length > 3)
                                {
                                    Stammdaten stamm = new Stammdaten();
                                    //Debitor nummer
                                    stamm.Kontonummer = DK.Debitorennummer1;
                                    if (string.IsNullOrEmpty(item.OrganisationName) == false)
                                    {
                                        stamm.Name_Adressattyp_Unternehmen = (item.OrganisationName + " " + item.FirmenzusatzText).Umlaute();
                                    }

                                    if (item.Nachname != null)
                                    {
                                        stamm.Name_Adresstyp_Natrl_Person = item.Nachname;
                                    }

                                    if (item.Vorname != null)
                                    {
                                        // Names longer than 30 characters are cut to their first
                                        // 29; a name of exactly 30 characters is kept whole.
                                        if (item.Vorname.Length > 30)
                                        {
                                            stamm.Vorname_Adresstyp_Natrl_Person = item.Vorname.Substring(0, 29);
                                        }
                                        else
                                        {
                                            stamm.Vorname_Adresstyp_Natrl_Person = item.Vorname;
                                        }
                                    }
                                    // Adresstyp 2 when an organisation name of more than two
                                    // characters exists, otherwise 1.
                                    if (item.OrganisationName != null && item.OrganisationName.Length > 2)
                                    {
                                        stamm.Adresstyp = "2";
                                    }
                                    else
                                    {
                                        stamm.Adresstyp = "1";
                                    }
                                    if (DK.Umsatzsteuernummer != null)
                                    {
                                        stamm.EU_UStID = DK.Umsatzsteuernummer;
                                    }
                                    if (item.TeilnehmerAdresse.Count > 0)
                                    {
                                        var adresse = item.TeilnehmerAdresse[0];
                                        // Only D and F are mapped to country codes; any other code
                                        // leaves both country fields as Stammdaten sets them.
                                        if (adresse.Landeskennzeichen == "D")
                                        {
                                            stamm.EU_Land = "DE";
                                            stamm.Land = "DE";
                                        }
                                        if (adresse.Landeskennzeichen == "F")
                                        {
                                            stamm.EU_Land = "FR";
                                            stamm.Land = "FR";
                                        }
                                        stamm.Adressart = "STR";
                                        if (string.IsNullOrEmpty(adresse.Strasse) == false)
                                        {
                                            stamm.Strasse = adresse.Strasse + " " + adresse.Hausnummer;
                                            stamm.Strasse = stamm.Strasse.Replace("\n", " ");
                                        }
                                        if (adresse.PLZ != null)
                                        {
                                            stamm.Postleitzahl = adresse.PLZ;
                                        }
                                        if (adresse.Ort != null)
                                        {
                                            if (adresse.Ort.Length > 30)
                                            {
                                                stamm.Ort = adresse.Ort.Substring(0, 29);
                                            }
                                            else
                                            {
                                                stamm.Ort = adresse.Ort;
                                            }
                                        }

                                        // Customer and tax numbers are set only when the contact
                                        // has an address, because they sit inside this block.
                                        if (item.ZusatzID != null)
                                        {
                                            stamm.Kundennummer = item.ZusatzID;
                                        }
                                        if (DK.Steuernummer != null)
                                        {
                                            stamm.Steuernummer = DK.Steuernummer;
                                        }

                                    }
                                    if (item.Anrede != null)
                                    {
                                        stamm.Anrede = item.Anrede;
                                    }
                                    if (item.TeilnehmerBank.Count > 0)
                                    {
                                        stamm.IBAN_Nr1 = item.TeilnehmerBank[0].IBANCode;
                                        // Bank names over 29 characters are cut to 29, a different
                                        // limit from the 30 used for first name and city.
                                        if (item.TeilnehmerBank[0].Bank != null && item.TeilnehmerBank[0].Bank.Length > 29)
                                        {
                                            stamm.Bankbezeichnung1 = item.TeilnehmerBank[0].Bank.Substring(0, 29);
                                        }
                                        else
                                        {
                                            stamm.Bankbezeichnung1 = item.TeilnehmerBank[0].Bank;
                                        }

                                    }
                                    // A line break inside a name would split the CSV record, so it
                                    // is replaced by a space.
                                    stamm.Name_Adressattyp_Unternehmen = stamm.Name_Adressattyp_Unternehmen.Replace("\n", " ");
                                    stamm.Name_Adresstyp_Natrl_Person = stamm.Name_Adresstyp_Natrl_Person.Replace("\n", " ");
                                    stamm.Name_Adressattyp_Unternehmen = stamm.Name_Adressattyp_Unternehmen.Replace("\n\n", " ");
                                    stamm.Name_Adresstyp_Natrl_Person = stamm.Name_Adresstyp_Natrl_Person.Replace("\n\n", " ");


                                    stamm.Name_Adressattyp_Unternehmen = stamm.Name_Adressattyp_Unternehmen.Umlaute();
                                    stammdaten += stamm.getDatensatz();
                                }
                            }
                        }
                    }
                }
            }

            // Drops the last two characters. With no exported contact, this removes the CRLF after
            // the heading line.
            stammdaten = stammdaten.Substring(0, stammdaten.Length - 2);
            // Calls the save handler directly; it writes the file to the datev folder and makes
            // the user save a copy.
            btnSaveStammdaten_Click(this, EventArgs.Empty);
            MessageBox.Show(TLS_Verarbeitungbeendet);
        }

        /// <summary>
        /// Writes stammdaten to the datev folder under a name built from today's short date with
        /// the dots removed, then writes it again to a path the user picks.
        /// </summary>
        private void btnSaveStammdaten_Click(object sender, EventArgs e)
        {
                                    string date = DateTime.Today.ToShortDateString();
                                    date = date.Replace(".", string.Empty);
                                    // With a dd.MM.yyyy culture the name has the form
                                    // EXTF_StammdatenDDMMYYYY.csv.
                                    string filename = "EXTF_Stammdaten" + date + ".csv";
                                    var path = Path.Combine(streamHelper.AssemblyDirectory, Path.Combine("datev", filename));
                                    // Opened with append set to false, so a file of the same name
                                    // from the same day is overwritten; the text is written in
                                    // Encoding.Default.
                                    TextWriter tw = new StreamWriter(path, false, System.Text.Encoding.Default);
                                    // WriteLine adds a line break after the text.
                                    tw.WriteLine(stammdaten);
                                    tw.Close();

                                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                                    saveFileDialog1.Filter = "Datev Stammdaten csv (*.csv|*.csv";
                                    saveFileDialog1.FileName = filename;
                                    // Repeats until the dialog returns anything other than Cancel,
                                    // so the user cannot skip saving a copy. Closing the dialog
                                    // window also counts as Cancel and brings up the message
                                    // again.
                                    while (true)
                                    {
                                        if (saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            MessageBox.Show(TLS_KannFunktionnichtabbrechen);
                                        }
                                    }
                                    // Writes the same text to the chosen path, overwriting an
                                    // existing file there.
                                    TextWriter tw1 = new StreamWriter(saveFileDialog1.FileName, false, System.Text.Encoding.Default);
                                    tw1.WriteLine(stammdaten);
                                    tw1.Close();

        }



    }
}
