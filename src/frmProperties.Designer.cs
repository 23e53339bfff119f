namespace DatevSchnittstelle
{
    partial class frmProperties
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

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
            this.propertyGridControl1.Size = new System.Drawing.Size(926, 608);
            this.propertyGridControl1.TabIndex = 0;
            // 
            // propertyDescriptionControl1
            // 
            this.propertyDescriptionControl1.Location = new System.Drawing.Point(12, 624);
            this.propertyDescriptionControl1.Name = "propertyDescriptionControl1";
            this.propertyDescriptionControl1.PropertyGrid = this.propertyGridControl1;
            this.propertyDescriptionControl1.Size = new System.Drawing.Size(926, 75);
            this.propertyDescriptionControl1.StyleController = this.layoutControl1;
            this.propertyDescriptionControl1.TabIndex = 1;
            this.propertyDescriptionControl1.TabStop = false;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(942, 12);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(138, 22);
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
            this.layoutControl1.Size = new System.Drawing.Size(1092, 711);
            this.layoutControl1.TabIndex = 4;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(942, 38);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(138, 22);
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
            this.layoutControlGroup1.Size = new System.Drawing.Size(1092, 711);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItempropertyGridControl1
            // 
            this.layoutControlItempropertyGridControl1.Control = this.propertyGridControl1;
            this.layoutControlItempropertyGridControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItempropertyGridControl1.Name = "layoutControlItempropertyGridControl1";
            this.layoutControlItempropertyGridControl1.Size = new System.Drawing.Size(930, 612);
            this.layoutControlItempropertyGridControl1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItempropertyGridControl1.TextVisible = false;
            // 
            // layoutControlItempropertyDescriptionControl1
            // 
            this.layoutControlItempropertyDescriptionControl1.Control = this.propertyDescriptionControl1;
            this.layoutControlItempropertyDescriptionControl1.Location = new System.Drawing.Point(0, 612);
            this.layoutControlItempropertyDescriptionControl1.Name = "layoutControlItempropertyDescriptionControl1";
            this.layoutControlItempropertyDescriptionControl1.Size = new System.Drawing.Size(930, 79);
            this.layoutControlItempropertyDescriptionControl1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItempropertyDescriptionControl1.TextVisible = false;
            // 
            // layoutControlItembtnSave
            // 
            this.layoutControlItembtnSave.Control = this.btnSave;
            this.layoutControlItembtnSave.Location = new System.Drawing.Point(930, 0);
            this.layoutControlItembtnSave.Name = "layoutControlItembtnSave";
            this.layoutControlItembtnSave.Size = new System.Drawing.Size(142, 26);
            this.layoutControlItembtnSave.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnSave.TextVisible = false;
            // 
            // layoutControlItembtnCancel
            // 
            this.layoutControlItembtnCancel.Control = this.btnCancel;
            this.layoutControlItembtnCancel.Location = new System.Drawing.Point(930, 26);
            this.layoutControlItembtnCancel.Name = "layoutControlItembtnCancel";
            this.layoutControlItembtnCancel.Size = new System.Drawing.Size(142, 665);
            this.layoutControlItembtnCancel.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItembtnCancel.TextVisible = false;
            // 
            // frmProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1092, 711);
            this.Controls.Add(this.layoutControl1);
            this.Name = "frmProperties";
            this.Text = "Datev Einstellungen";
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
    }
}
