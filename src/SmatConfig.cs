/*
 * A WinForms dialog that loads a BuchungsstapelConfig from a binary .pop file under the assembly's
 * datev folder. It shows the object in a DevExpress property grid for editing, and on save writes
 * it back to that file and stores a compressed copy in a centralStorageEngine database record.
 * loadForm must run first, because it resolves the file path and creates the object the grid
 * edits. The save handler reuses both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Xpo;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraVerticalGrid;

using K3Daten;

namespace DatevSchnittstelle
{
    public class SmatConfig : XtraForm
    {
        /// <summary>
        /// Format template whose {0} is filled with the name passed to loadForm, which overwrites
        /// this field with the final path.
        /// </summary>
        private string file = Path.Combine(K3Daten.streamHelper.AssemblyDirectory, @"datev\datevSmartConfig{0}.pop"); 
        private string fileNormal = Path.Combine(K3Daten.streamHelper.AssemblyDirectory, @"datev\datevSmartConfig.pop");
        /// <summary>
        /// Shown by inDBSpeichern when the configuration file cannot be read from disk.
        /// </summary>
        private static string TLS_ErstDateispeichern = "Sie müssen erst eine Datei speichern, bebvor Sie diese durch die DB verteilen";
        /// <summary>
        /// Null until loadForm runs. The grid edits this same instance, so saving serializes the
        /// edited values.
        /// </summary>
        private BuchungsstapelConfig buchungsstapelConfig = null;
        private BinaryFormatter bformatter = null;
        private System.ComponentModel.IContainer components = null;



        private PropertyGridControl propertyGridControl1;
        private PropertyDescriptionControl propertyDescriptionControl1;
        private SimpleButton btnSave;
        private SimpleButton btnCancel;
        private LayoutControl layoutControl1;
        private LayoutControlGroup layoutControlGroup1;
        private LayoutControlItem layoutControlItempropertyGridControl1;
        private LayoutControlItem layoutControlItempropertyDescriptionControl1;
        private LayoutControlItem layoutControlItembtnSave;
        private LayoutControlItem layoutControlItembtnCancel;

        public SmatConfig()
        {
            InitializeComponent();
            K3Daten.LocalizeExtension.LocalizeNow(this);
        }


        /// <summary>
        /// Resolves the path and loads or creates the configuration. For example, "Muster" gives
        /// datev\datevSmartConfigMuster.pop, while null or "" gives datev\datevSmartConfig.pop. A
        /// missing file yields a default object, and a deserialization error propagates to the
        /// caller.
        /// </summary>
        public void loadForm(string veranstaltername)
        {
            if (string.IsNullOrEmpty(veranstaltername))
                file = fileNormal;
            else
                file = string.Format(file, veranstaltername);

            FileInfo fileInfo = new FileInfo(file);

            if(fileInfo.Exists)
            {
                using (Stream fs = File.Open(file, FileMode.Open))
                {
                    bformatter = new BinaryFormatter();
                    this.buchungsstapelConfig = (BuchungsstapelConfig)bformatter.Deserialize(fs);
                    fs.Close();
                }
            }
            else
            {
                buchungsstapelConfig = new BuchungsstapelConfig();
            }
            
            
            // Rows are generated from the selected object's properties, so these settings must
            // follow the assignment of SelectedObject.
            propertyGridControl1.AutoGenerateRows = true;
            this.propertyGridControl1.SelectedObject = this.buchungsstapelConfig;
            this.propertyGridControl1.RetrieveFields();
            this.propertyGridControl1.Refresh();
        }

        /// <summary>
        /// FileMode.Create truncates an existing file or creates a new one, but the datev folder
        /// must already exist. The form stays open afterwards, because btnSave sets no
        /// DialogResult.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            FileInfo fileInfo = new FileInfo(file);

            Stream fs = File.Open(file, FileMode.Create);
            bformatter = new BinaryFormatter();

            bformatter.Serialize(fs, this.buchungsstapelConfig);
            fs.Close();
            using (UnitOfWork uow = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            {
                using (XPCollection<centralStorageEngine> CcsE = new XPCollection<centralStorageEngine>(uow))
                {

                    // Without wildcards, the like pattern matches only docExt values equal to the
                    // pattern. Only the first match is updated; when nothing matches, a new record
                    // is created.
                    CriteriaOperator cOSearch = CriteriaOperator.Parse($"docExt like 'DatevSmartConfig'");
                    CcsE.Criteria = cOSearch;
                    CcsE.Load();
                    centralStorageEngine csE;
                    // The stored version counts upward per save: an existing VersionsID of 3
                    // becomes 4, and a new record starts at 1.
                    int version = 0;
                    if (CcsE.Count == 0)
                    {
                        csE = new centralStorageEngine(uow);
                    }
                    else
                    {
                        csE = CcsE[0];
                        version = csE.VersionsID;
                    }

                    MemoryStream ms = new MemoryStream();
                    // Reads back the file just written, so the database receives the same bytes
                    // that are on disk.
                    ms = streamHelper.CreateMemoryStream(file);
                    csE.doc = K3Daten.streamHelper.convertToCompressedByte(ms);
                    csE.docExt = "DatevSmartConfig";
                    csE.DocName = "datevSmartConfig.pop";
                    csE.VersionsID = version + 1;
                    csE.Save();

                    // Save only registers the change in the unit of work, and nothing reaches the
                    // database until this commit.
                    uow.CommitChanges();
                    ms.Close();

                }
            }
        }

        /// <summary>
        /// Repeats the database upload with docExt "datevSmartConfig" and DocName
        /// "datevSmartConfig.datev". A FileNotFoundException while reading the file becomes a
        /// message box instead of an exception.
        /// </summary>
        private void inDBSpeichern()
        {
            using (UnitOfWork uow = K3Daten.globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            {
                using (XPCollection<centralStorageEngine> CcsE = new XPCollection<centralStorageEngine>(uow))
                {
                    try
                    {
                        CriteriaOperator cOSearch = CriteriaOperator.Parse($"docExt like 'datevSmartConfig'");
                        CcsE.Criteria = cOSearch;
                        CcsE.Load();
                        centralStorageEngine csE;
                        int version = 0;
                        if (CcsE.Count == 0)
                        {
                            csE = new centralStorageEngine(uow);
                        }
                        else
                        {
                            csE = CcsE[0];
                            version = csE.VersionsID;
                        }

                        MemoryStream ms = new MemoryStream();
                        ms = streamHelper.CreateMemoryStream(file);
                        csE.doc = K3Daten.streamHelper.convertToCompressedByte(ms);
                        csE.docExt = "datevSmartConfig";
                        csE.DocName = "datevSmartConfig.datev";
                        csE.VersionsID = version + 1;
                        csE.Save();

                        uow.CommitChanges();
                        ms.Close();
                    }
                    catch (FileNotFoundException)
                    {
                        MessageBox.Show(TLS_ErstDateispeichern);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes designer-created components before the base form's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Places the grid at the top left with the description panel below it, bound to the grid
        /// through PropertyGrid. The buttons sit on the right. Because Cancel carries
        /// DialogResult.Cancel, it closes the form when shown modally.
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
            this.propertyGridControl1.Size = new System.Drawing.Size(1056, 638);
            this.propertyGridControl1.TabIndex = 0;
            // 
            // propertyDescriptionControl1
            // 
            this.propertyDescriptionControl1.Location = new System.Drawing.Point(12, 654);
            this.propertyDescriptionControl1.Name = "propertyDescriptionControl1";
            this.propertyDescriptionControl1.PropertyGrid = this.propertyGridControl1;
            this.propertyDescriptionControl1.Size = new System.Drawing.Size(1056, 88);
            this.propertyDescriptionControl1.StyleController = this.layoutControl1;
            this.propertyDescriptionControl1.TabIndex = 1;
            this.propertyDescriptionControl1.TabStop = false;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(1072, 12);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(126, 22);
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
            this.layoutControl1.Size = new System.Drawing.Size(1210, 754);
            this.layoutControl1.TabIndex = 4;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(1072, 38);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(126, 22);
            this.btnCancel.StyleController = this.layoutControl1;
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItempropertyGridControl1,
            this.layoutControlItempropertyDescriptionControl1,
            this.layoutControlItembtnSave,
            this.layoutControlItembtnCancel});
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(1210, 754);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItempropertyGridControl1
            // 
            this.layoutControlItempropertyGridControl1.Control = this.propertyGridControl1;
            this.layoutControlItempropertyGridControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItempropertyGridControl1.Name = "layoutControlItempropertyGridControl1";
            this.layoutControlItempropertyGridControl1.Size = new System.Drawing.Size(1060, 642);
            this.layoutControlItempropertyGridControl1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItempropertyGridControl1.TextVisible = false;
            // 
            // layoutControlItempropertyDescriptionControl1
            // 
            this.layoutControlItempropertyDescriptionControl1.Control = this.propertyDescriptionControl1;
            this.layoutControlItempropertyDescriptionControl1.Location = new System.Drawing.Point(0, 642);
            this.layoutControlItempropertyDescriptionControl1.Name = "layoutControlItempropertyDescriptionControl1";
            this.layoutControlItempropertyDescriptionControl1.Size = new System.Drawing.Size(1060, 92);
            this.layoutControlItempropertyDescriptionControl1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItempropertyDescriptionControl1.TextVisible = false;
            // 
            // layoutControlItembtnSave
            // 
            this.layoutControlItembtnSave.Control = this.btnSave;
            this.layoutControlItembtnSave.Location = new System.Drawing.Point(1060, 0);
            this.layoutControlItembtnSave.Name = "layoutControlItembtnSave";
            this.layoutControlItembtnSave.Size = new System.Drawing.Size(130, 26);
            this.layoutControlItembtnSave.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnSave.TextVisible = false;
            // 
            // layoutControlItembtnCancel
            // 
            this.layoutControlItembtnCancel.Control = this.btnCancel;
            this.layoutControlItembtnCancel.Location = new System.Drawing.Point(1060, 26);
            this.layoutControlItembtnCancel.Name = "layoutControlItembtnCancel";
            this.layoutControlItembtnCancel.Size = new System.Drawing.Size(130, 708);
            this.layoutControlItembtnCancel.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnCancel.TextVisible = false;

            // 
            // SmatConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1210, 754);
            this.Controls.Add(this.layoutControl1);
            this.Name = "SmatConfig";
            this.Text = "Smart Konfig";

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
        #endregion
    }
}
