/*
 * A Windows Forms dialog loads a serialized CKontenRahmen object from a file under the assembly's
 * datev folder, lets the user edit it in a property grid and, on save, writes it back and uploads
 * a compressed copy to a database record. loadForm must run first: it resolves the file path and
 * sets the edited object that btnSave_Click later serializes. The upload finds an existing
 * centralStorageEngine record by its docExt text, or creates one, and raises its version by one on
 * each save. A separate static class holds default account number strings as process-wide,
 * settable values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using K3Daten;
using DevExpress.Xpo;

namespace DatevSchnittstelle
{
    public class frmPropertiesKontenrahmen : DevExpress.XtraEditors.XtraForm
    {

        /// <summary>
        /// The object shown in the grid; it stays null until loadForm assigns it, and btnSave_Click
        /// serializes this same instance.
        /// </summary>
        private CKontenRahmen PropertiesClass;
        BinaryFormatter bformatter;

        private DevExpress.XtraVerticalGrid.PropertyGridControl propertyGridControl1;
        private DevExpress.XtraVerticalGrid.PropertyDescriptionControl propertyDescriptionControl1;
        private DevExpress.XtraEditors.SimpleButton btnSave;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItempropertyGridControl1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItempropertyDescriptionControl1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnSave;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItembtnCancel;

       
        /// <summary>
        /// Path template whose {0} placeholder loadForm fills with the organizer name.
        /// </summary>
        private string fileKontenrahmen = Path.Combine(streamHelper.AssemblyDirectory, @"datev\KontenrahmenDatev{0}.Standard");
        /// <summary>
        /// Fallback path used when loadForm receives a null or empty name.
        /// </summary>
        private string fileKontenrahmenNormal = Path.Combine(streamHelper.AssemblyDirectory, @"datev\KontenrahmenDatev.Standard");

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Localization runs after InitializeComponent so that it finds the controls already
        /// created.
        /// </summary>
        public frmPropertiesKontenrahmen()
        {            
            InitializeComponent();
            LocalizeExtension.LocalizeNow(this);

        }

        /// <summary>
        /// For the name "Muster", the path becomes datev\KontenrahmenDatevMuster.Standard under the
        /// assembly directory; for null or "" it becomes datev\KontenrahmenDatev.Standard.
        /// </summary>
        public void loadForm(string veranstaltername)
        {
            if (!string.IsNullOrEmpty(veranstaltername))
                fileKontenrahmen = string.Format(fileKontenrahmen, veranstaltername);
            else fileKontenrahmen = fileKontenrahmenNormal;

          

            // If the file exists, its contents are deserialized; otherwise a freshly constructed
            // CKontenRahmen with its own defaults is edited.
            FileInfo findFiles = new FileInfo(fileKontenrahmen);
            if (findFiles.Exists == true)
            {
                using (Stream SteamLeseStrom = File.Open(fileKontenrahmen, FileMode.Open))
                {
                    bformatter = new BinaryFormatter();
                    // Deserialization or cast errors are not caught here and reach the caller of
                    // loadForm.
                    PropertiesClass = (CKontenRahmen)bformatter.Deserialize(SteamLeseStrom);
                    SteamLeseStrom.Close();
                }
            }
            else
            {
                PropertiesClass = new CKontenRahmen();                
            }

            // The grid generates rows from the object's properties, and RetrieveFields rebuilds
            // them for the newly selected object.
            propertyGridControl1.AutoGenerateRows = true;
            propertyGridControl1.SelectedObject = PropertiesClass;
            propertyGridControl1.RetrieveFields();
            propertyGridControl1.Refresh();
        }

        /// <summary>
        /// The object is saved to disk first, and then that same file is read back for the upload,
        /// so the database copy matches the file just written. FileMode.Create replaces any
        /// existing file.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            FileInfo findFiles = new FileInfo(fileKontenrahmen);

                Stream SteamSchreibeStrom = File.Open(fileKontenrahmen, FileMode.Create);
                bformatter = new BinaryFormatter();
                bformatter.Serialize(SteamSchreibeStrom, PropertiesClass);
                SteamSchreibeStrom.Close();

            using (UnitOfWork unitOfWorkcs = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            {
                using (XPCollection<centralStorageEngine> xpCSEList = new XPCollection<centralStorageEngine>(unitOfWorkcs))
                {
                    try
                    {                        
                        // LIKE without wildcards matches the exact text, and only the first
                        // matching record is updated.
                        xpCSEList.Criteria = DevExpress.Data.Filtering.CriteriaOperator.Parse("docExt like 'KontenrahmenDatev'");
                        xpCSEList.Load();
                        centralStorageEngine xpCSE = null;                        
                        // A new record starts from 0, so its first save stores version 1; an
                        // existing record with version 3 is saved as 4.
                        int versionNumber = 0;
                        if (xpCSEList.Count == 0)
                        {
                            xpCSE = new centralStorageEngine(unitOfWorkcs);
                        }
                        else
                        {
                            xpCSE = xpCSEList[0];
                            versionNumber = xpCSE.VersionsID;
                        }
                       
                       MemoryStream steamuploadfile = new MemoryStream();
                        // Reads the file written above into memory for compression.
                        steamuploadfile = streamHelper.CreateMemoryStream(fileKontenrahmen);

                        // Only the compressed bytes are stored in the record.
                        xpCSE.doc = streamHelper.convertToCompressedByte(steamuploadfile);                        
                        
                        xpCSE.docExt = "KontenrahmenDatev";
                        xpCSE.DocName = "KontenrahmenDatev.Standard";
                        xpCSE.VersionsID = versionNumber + 1;                        

                        xpCSE.Save();                        
                        // Nothing reaches the database until this commit; any exception in this
                        // block, including a failed commit, is shown to the user as a message box,
                        // while the local file has already been overwritten.
                        unitOfWorkcs.CommitChanges();

                        steamuploadfile.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }

            }
        }

        /// <summary>
        /// Message shown by inDBSpeichern when the file to upload cannot be found.
        /// </summary>
        private static string TLS_ErstDateispeichern = "Sie müssen erst eine Datei speichern, bebvor Sie diese durch die DB verteilen";
        /// <summary>
        /// Speichert die Datei in der Datenbank
        /// </summary>
        private void inDBSpeichern()
        {
            // Uploads the same file as btnSave_Click, but into a record keyed by docExt "Standard"
            // and with its own version counter. Only FileNotFoundException is handled; any other
            // error propagates to the caller.
            using (UnitOfWork unitOfWorkcs = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            {
                using (XPCollection<centralStorageEngine> xpCSEList = new XPCollection<centralStorageEngine>(unitOfWorkcs))
                {
                    try
                    {
                        // Exact-text match on "Standard"; this record is separate from the
                        // "KontenrahmenDatev" one.
                        xpCSEList.Criteria = DevExpress.Data.Filtering.CriteriaOperator.Parse("docExt like 'Standard'");
                        xpCSEList.Load();
                        centralStorageEngine xpCSE = null;

                        int versionNumber = 0;
                        if (xpCSEList.Count == 0)
                        {
                            xpCSE = new centralStorageEngine(unitOfWorkcs);
                        }
                        else
                        {
                            xpCSE = xpCSEList[0];
                            // The version continues from the stored value, as in btnSave_Click.
                            versionNumber = xpCSE.VersionsID;
                        }

                        MemoryStream steamuploadfile = new MemoryStream();
                        steamuploadfile = streamHelper.CreateMemoryStream(fileKontenrahmen);
                        xpCSE.doc = streamHelper.convertToCompressedByte(steamuploadfile);

                        xpCSE.docExt = "Standard";
                        xpCSE.DocName = "KontenrahmenDatev.Standard";
                        xpCSE.VersionsID = versionNumber + 1;                        

                        xpCSE.Save();
                        unitOfWorkcs.CommitChanges();

                        steamuploadfile.Close();
                    }
                    catch (FileNotFoundException)
                    {

                        // Reached when reading the file raises FileNotFoundException, for example
                        // before the form has ever saved it.
                        MessageBox.Show(TLS_ErstDateispeichern);
                    }
                }

            }
        }

        /// <summary>
        /// Releases designer components, then lets the base form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the grid fills the left, its description panel sits below it, and the
        /// buttons sit to the right. The cancel button's DialogResult closes the form when it is
        /// shown modally; the save button has no DialogResult, so the form stays open after saving.
        /// </summary>
        private void InitializeComponent()
        {
            this.propertyGridControl1 = new DevExpress.XtraVerticalGrid.PropertyGridControl();
            this.propertyDescriptionControl1 = new DevExpress.XtraVerticalGrid.PropertyDescriptionControl();
            this.btnSave = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItempropertyGridControl1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItempropertyDescriptionControl1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnSave = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItembtnCancel = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.propertyGridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItempropertyGridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItempropertyDescriptionControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnSave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnCancel)).BeginInit();
            this.SuspendLayout();
            // 
            // propertyGridControl1
            // 
            this.propertyGridControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.propertyGridControl1.Location = new System.Drawing.Point(12, 12);
            this.propertyGridControl1.Name = "propertyGridControl1";
            this.propertyGridControl1.Size = new System.Drawing.Size(1073, 676);
            this.propertyGridControl1.TabIndex = 0;
            // 
            // propertyDescriptionControl1
            // 
            this.propertyDescriptionControl1.Location = new System.Drawing.Point(12, 692);
            this.propertyDescriptionControl1.Name = "propertyDescriptionControl1";
            this.propertyDescriptionControl1.PropertyGrid = this.propertyGridControl1;
            this.propertyDescriptionControl1.Size = new System.Drawing.Size(1073, 85);
            this.propertyDescriptionControl1.StyleController = this.layoutControl1;
            this.propertyDescriptionControl1.TabIndex = 1;
            this.propertyDescriptionControl1.TabStop = false;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(1089, 12);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(81, 22);
            this.btnSave.StyleController = this.layoutControl1;
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Speichern";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.btnCancel);
            this.layoutControl1.Controls.Add(this.btnSave);
            this.layoutControl1.Controls.Add(this.propertyDescriptionControl1);
            this.layoutControl1.Controls.Add(this.propertyGridControl1);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(1182, 789);
            this.layoutControl1.TabIndex = 4;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(1089, 38);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(81, 22);
            this.btnCancel.StyleController = this.layoutControl1;
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItempropertyGridControl1,
            this.layoutControlItempropertyDescriptionControl1,
            this.layoutControlItembtnSave,
            this.layoutControlItembtnCancel});
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(1182, 789);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItempropertyGridControl1
            // 
            this.layoutControlItempropertyGridControl1.Control = this.propertyGridControl1;
            this.layoutControlItempropertyGridControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItempropertyGridControl1.Name = "layoutControlItempropertyGridControl1";
            this.layoutControlItempropertyGridControl1.Size = new System.Drawing.Size(1077, 680);
            this.layoutControlItempropertyGridControl1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItempropertyGridControl1.TextVisible = false;
            // 
            // layoutControlItempropertyDescriptionControl1
            // 
            this.layoutControlItempropertyDescriptionControl1.Control = this.propertyDescriptionControl1;
            this.layoutControlItempropertyDescriptionControl1.Location = new System.Drawing.Point(0, 680);
            this.layoutControlItempropertyDescriptionControl1.Name = "layoutControlItempropertyDescriptionControl1";
            this.layoutControlItempropertyDescriptionControl1.Size = new System.Drawing.Size(1077, 89);
            this.layoutControlItempropertyDescriptionControl1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItempropertyDescriptionControl1.TextVisible = false;
            // 
            // layoutControlItembtnSave
            // 
            this.layoutControlItembtnSave.Control = this.btnSave;
            this.layoutControlItembtnSave.Location = new System.Drawing.Point(1077, 0);
            this.layoutControlItembtnSave.Name = "layoutControlItembtnSave";
            this.layoutControlItembtnSave.Size = new System.Drawing.Size(85, 26);
            this.layoutControlItembtnSave.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnSave.TextVisible = false;
            // 
            // layoutControlItembtnCancel
            // 
            this.layoutControlItembtnCancel.Control = this.btnCancel;
            this.layoutControlItembtnCancel.Location = new System.Drawing.Point(1077, 26);
            this.layoutControlItembtnCancel.Name = "layoutControlItembtnCancel";
            this.layoutControlItembtnCancel.Size = new System.Drawing.Size(85, 743);
            this.layoutControlItembtnCancel.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnCancel.TextVisible = false;
            // 
            // frmPropertiesKontenrahmen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1182, 789);
            this.Controls.Add(this.layoutControl1);
            this.Name = "frmPropertiesKontenrahmen";
            this.Text = "Kontenrahmen Einstellungen";
            ((System.ComponentModel.ISupportInitialize)(this.propertyGridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItempropertyGridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItempropertyDescriptionControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnSave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItembtnCancel)).EndInit();
            this.ResumeLayout(false);

        }
    }

    /// <summary>
    /// Default account numbers held as static strings, so a value changed through a setter applies
    /// to every reader in the process. The SKR04-suffixed properties form a second set that
    /// parallels the first four, with the same name stems.
    /// </summary>
    internal class StandardKontorahmen
    {

        /// <summary>
        /// Stored as a string rather than a number, so callers receive the account text exactly as
        /// written.
        /// </summary>
        private static string _ErloesKonto19 = "8400";
        public static string ErloesKonto19
        {
            get
            {
                return _ErloesKonto19;
            }
            set
            {
                _ErloesKonto19 = value;
            }
        }
        private static string _ErloesKonto7 = "8300";
        public static string ErloesKonto7
        {
            get
            {
                return _ErloesKonto7;
            }
            set
            {
                _ErloesKonto7 = value;
            }
        }
        private static string _ErloesKonto0 = "8100";
        public static string ErloesKonto0
        {
            get
            {
                return _ErloesKonto0;
            }
            set
            {
                _ErloesKonto0 = value;
            }
        }
        private static string _ErloesKontoEG = "8125";
        public static string ErloesKontoEG
        {
            get
            {
                return _ErloesKontoEG;
            }
            set
            {
                _ErloesKontoEG = value;
            }
        }
        /// <summary>
        /// First of the SKR04 counterparts; each one pairs with the unsuffixed property of the same
        /// stem, such as ErloesKonto19.
        /// </summary>
        private static string _ErloesKonto19SKR04 = "4400";
        public static string ErloesKonto19SKR04
        {
            get
            {
                return _ErloesKonto19SKR04;
            }
            set
            {
                _ErloesKonto19SKR04 = value;
            }
        }
        private static string _ErloesKonto7SKR04 = "4300";
        public static string ErloesKonto7SKR04
        {
            get
            {
                return _ErloesKonto7SKR04;
            }
            set
            {
                _ErloesKonto7SKR04 = value;
            }
        }
        private static string _ErloesKonto0SKR04 = "4100";
        public static string ErloesKonto0SKR04
        {
            get
            {
                return _ErloesKonto0SKR04;
            }
            set
            {
                _ErloesKonto0SKR04 = value;
            }
        }
        private static string _ErloesKontoEGSKR04 = "4125";
        public static string ErloesKontoEGSKR04
        {
            get
            {
                return _ErloesKontoEGSKR04;
            }
            set
            {
                _ErloesKontoEGSKR04 = value;
            }
        }
    }
}
