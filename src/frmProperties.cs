/*
 * Lets the user edit a PropertiesForDatev object in a property grid, store it as a
 * binary-serialized file under the assembly's datev folder and copy it into the database. loadForm
 * must run first, because it resolves the file path, optionally for one veranstaltername, and
 * loads either the stored object or a new default one into the grid. Saving writes the object back
 * to that file, then reads the file, compresses it and stores it in a centralStorageEngine record
 * whose version number goes up by one.
 */
using K3Daten;
using System;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using System.Runtime.Serialization.Formatters;
using DevExpress.XtraVerticalGrid;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.IO;

namespace DatevSchnittstelle
{
    public partial class frmProperties : DevExpress.XtraEditors.XtraForm
    {
        private static string TLS_ErstDateispeichern = "Sie müssen erst eine Datei speichern, bevor Sie diese durch die DB verteilen";
        PropertiesForDatev PropertiesClass;
        /// <summary>
        /// Path template with a {0} slot; loadForm replaces this field with the resolved path.
        /// </summary>
        string file = Path.Combine(streamHelper.AssemblyDirectory, @"datev\datev{0}.pop");
        string fileNormal = Path.Combine(streamHelper.AssemblyDirectory, @"datev\datev.pop");
        BinaryFormatter bformatter;

        public frmProperties()
        {
            InitializeComponent();
            LocalizeExtension.LocalizeNow(this);
        }

        public void loadForm(string veranstaltername)
        {
            // A null or empty name selects datev\datev.pop, while a name such as X fills the slot
            // and gives datev\datevX.pop. Because file itself is overwritten, a second call finds
            // no slot and keeps the first resolved path.
            if (string.IsNullOrEmpty(veranstaltername))
                file = fileNormal;
            else
                file = string.Format(file, veranstaltername);
            
            FileInfo existFile = new FileInfo(file);
            

            // A missing file is not an error: the grid then shows a new PropertiesForDatev with
            // its default values.
            if (existFile.Exists)
            {
                using (Stream fs = File.Open(file, FileMode.Open))
                {
                    bformatter = new BinaryFormatter();

                    PropertiesClass = (PropertiesForDatev)bformatter.Deserialize(fs);
                    fs.Close();
                }
            }
            else
            {
                PropertiesClass = new PropertiesForDatev();
            }
           
            // Rows are built from the object's public properties, so a property added to
            // PropertiesForDatev appears without designer changes.
            propertyGridControl1.AutoGenerateRows = true;
            propertyGridControl1.SelectedObject = PropertiesClass;
            propertyGridControl1.RetrieveFields();
            propertyGridControl1.Refresh();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            FileInfo existFile = new FileInfo(file);

            // FileMode.Create replaces any existing file, so the previous settings are overwritten
            // rather than appended.
            Stream fs = File.Open(file, FileMode.Create);
            bformatter = new BinaryFormatter();
            bformatter.Serialize(fs, PropertiesClass);
            fs.Close();

            using (UnitOfWork UoW = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            using (XPCollection<centralStorageEngine> doc = new XPCollection<centralStorageEngine>(UoW))
            {
                // Only the first record with docExt DatevProperties is reused, and a new one is
                // created if none exists. VersionsID goes from 0 to 1 on a first save, or for
                // example from 4 to 5 on an existing record.
                CriteriaOperator filter = CriteriaOperator.Parse("docExt like 'DatevProperties'");
                doc.Criteria = filter;
                doc.Load();
                centralStorageEngine csb;
                int versionId = 0;
                if (doc.Count == 0)
                    csb = new centralStorageEngine(UoW);
                else
                {
                    csb = doc[0];
                    versionId = csb.VersionsID;
                }
                MemoryStream memStream = new MemoryStream();
                // The stored document is taken from the file just written, not from the in-memory
                // object.
                memStream = streamHelper.CreateMemoryStream(file);
                csb.doc = streamHelper.convertToCompressedByte(memStream);
                csb.docExt = "DatevProperties";
                // DocName is always datev.pop, even when a file for one veranstaltername was
                // written.
                csb.DocName = "datev.pop";
                csb.VersionsID = versionId + 1;
                csb.Save();
                // Nothing reaches the database until CommitChanges; Save only marks the object in
                // the unit of work.
                UoW.CommitChanges();
                memStream.Close();
            }
        }
        
        /// <summary>
        /// Uses the same store-and-version steps as btnSave_Click, but for the record with docExt
        /// datev and DocName datev.datev. A FileNotFoundException while reading the file is
        /// reported with TLS_ErstDateispeichern instead of propagating.
        /// </summary>
        private void inDBSpeichern()
        {
            using (UnitOfWork UoW = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            using (XPCollection<centralStorageEngine> doc = new XPCollection<centralStorageEngine>(UoW))
            {
                try
                {
                    CriteriaOperator filter = CriteriaOperator.Parse("docExt like 'datev'");
                    doc.Criteria = filter;
                    doc.Load();
                    centralStorageEngine csb;
                    int versionId = 0;
                    if (doc.Count == 0)
                        csb = new centralStorageEngine(UoW);
                    else
                    {
                        csb = doc[0];
                        versionId = csb.VersionsID;
                    }
                    MemoryStream memStream = new MemoryStream();
                    memStream = streamHelper.CreateMemoryStream(file);
                    csb.doc = streamHelper.convertToCompressedByte(memStream);
                    csb.docExt = "datev";
                    csb.DocName = "datev.datev";
                    csb.VersionsID = versionId + 1;
                    csb.Save();
                    UoW.CommitChanges();
                    memStream.Close();
                }
                catch (FileNotFoundException)
                {
                    MessageBox.Show(TLS_ErstDateispeichern);
                }
            }
        }
    }


}
