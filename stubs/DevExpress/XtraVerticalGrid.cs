// Stand-in for the DevExpress library (DevExpress.XtraVerticalGrid), written from this project's callers.
// The property grid is the WinForms PropertyGrid; the description control shows the name and
// description of the grid's selected property in place of the grid's own help pane.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.XtraVerticalGrid
{
    public class PropertyGridControl : PropertyGrid, ISupportInitialize
    {
        public bool AutoGenerateRows { get; set; }

        // The rows come from SelectedObject; this reads its properties again.
        public void RetrieveFields() => Refresh();

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class PropertyDescriptionControl : Label
    {
        private PropertyGridControl propertyGrid;

        public IStyleController StyleController { get; set; }

        public PropertyGridControl PropertyGrid
        {
            get => propertyGrid;
            set
            {
                if (propertyGrid != null)
                    propertyGrid.SelectedGridItemChanged -= ShowDescription;
                propertyGrid = value;
                if (propertyGrid != null)
                {
                    propertyGrid.HelpVisible = false;
                    propertyGrid.SelectedGridItemChanged += ShowDescription;
                }
            }
        }

        private void ShowDescription(object sender, SelectedGridItemChangedEventArgs e)
        {
            GridItem item = e.NewSelection;
            Text = item == null ? string.Empty : item.Label + Environment.NewLine + item.PropertyDescriptor?.Description;
        }
    }
}
