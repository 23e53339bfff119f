// Stand-in for the DevExpress library (DevExpress.XtraEditors), written from this project's callers.
// The editors are the WinForms controls that do the same work; the Designer's appearance, tool tip,
// button and style settings are kept as set and change nothing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public interface IStyleController
    {
    }

    public class XtraForm : Form
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text) => MessageBox.Show(owner, text);
    }

    public class SimpleButton : Button
    {
        public SuperToolTip SuperTip { get; set; }
        public IStyleController StyleController { get; set; }
    }

    public class LabelControl : Label
    {
        private static readonly Regex LineBreak = new Regex(@"<\s*/?\s*br\s*/?\s*>", RegexOptions.IgnoreCase);
        private static readonly Regex HtmlTag = new Regex(@"<[^>]*>");

        public LabelControl()
        {
            AutoSize = true;
        }

        public bool AllowHtmlString { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public IStyleController StyleController { get; set; }

        // With AllowHtmlString the text is shown with its line breaks and without its other tags.
        private string ShownText => AllowHtmlString ? HtmlTag.Replace(LineBreak.Replace(Text ?? string.Empty, "\n"), string.Empty) : Text;

        public override Size GetPreferredSize(Size proposedSize)
        {
            if (!AllowHtmlString)
                return base.GetPreferredSize(proposedSize);
            Size size = TextRenderer.MeasureText(ShownText, Font);
            return new Size(size.Width + Padding.Horizontal, size.Height + Padding.Vertical);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!AllowHtmlString)
            {
                base.OnPaint(e);
                return;
            }
            // Bold, italic, colour and other formatting tags are dropped instead of applied as
            // DevExpress does, and the text is always drawn from the top left whatever
            // Appearance.TextOptions holds.
            TextRenderer.DrawText(e.Graphics, ShownText, Font, ClientRectangle, ForeColor, TextFormatFlags.Left | TextFormatFlags.Top);
        }
    }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(new ComboBoxItemCollection(Items));
        }

        // Items added through Properties.Items are the items of this combo box.
        public RepositoryItemComboBox Properties { get; }
        public IStyleController StyleController { get; set; }
    }

    public class DateEdit : DateTimePicker
    {
        public DateEdit()
        {
            Format = DateTimePickerFormat.Short;
            // A cleared date shows as the picker's unticked check box, not as the empty text box
            // DevExpress shows.
            ShowCheckBox = true;
        }

        public RepositoryItemDateEdit Properties { get; } = new RepositoryItemDateEdit();
        public IStyleController StyleController { get; set; }

        // null while the check box is cleared, else the date shown.
        public object EditValue
        {
            // The time of day is cut off, so a value set with a time reads back at midnight,
            // whereas DevExpress's DateEdit keeps the time in EditValue.
            get => Checked ? (object)Value.Date : null;
            set
            {
                if (value == null)
                {
                    Checked = false;
                    return;
                }
                Value = Convert.ToDateTime(value);
                Checked = true;
            }
        }
    }

    public class ListBoxControl : ListBox
    {
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo }

    public class EditorButton
    {
        private readonly ButtonPredefines kind;

        public EditorButton(ButtonPredefines kind)
        {
            this.kind = kind;
        }
    }

    public class EditorButtonCollection
    {
        private readonly List<EditorButton> buttons = new List<EditorButton>();

        public void AddRange(EditorButton[] buttons) => this.buttons.AddRange(buttons);
    }

    public class ComboBoxItemCollection
    {
        private readonly ComboBox.ObjectCollection items;

        internal ComboBoxItemCollection(ComboBox.ObjectCollection items)
        {
            this.items = items;
        }

        public int Add(object item) => items.Add(item);

        public void Clear() => items.Clear();
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public abstract class RepositoryItem : ISupportInitialize
    {
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public abstract class RepositoryItemButtonEdit : RepositoryItem
    {
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        internal RepositoryItemComboBox(ComboBoxItemCollection items)
        {
            Items = items;
        }

        public ComboBoxItemCollection Items { get; }
        public int DropDownItemHeight { get; set; }
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
    }

    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
    {
    }
}
