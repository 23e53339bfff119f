// Stand-in for the DevExpress library (DevExpress.XtraLayout), written from this project's callers.
// The Designer sets every control's own Location and Size, so the layout control is a panel that keeps
// its children where the Designer put them; the layout items only hold their settings, and the panel
// draws the caption of each item beside (or above) the item's control.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraLayout
{
    public class LayoutControl : Panel, ISupportInitialize, IStyleController
    {
        public LayoutControl()
        {
            AutoScroll = true;
        }

        public LayoutControlGroup Root { get; set; }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Root != null)
                PaintCaptions(Root, e.Graphics);
        }

        private void PaintCaptions(LayoutControlGroup group, Graphics graphics)
        {
            foreach (BaseLayoutItem item in group.Items)
            {
                if (item is LayoutControlGroup inner)
                    PaintCaptions(inner, graphics);
                else if (item is LayoutControlItem controlItem)
                    PaintCaption(controlItem, graphics);
            }
        }

        private void PaintCaption(LayoutControlItem item, Graphics graphics)
        {
            Control control = item.Control;
            if (control == null || !control.Visible || !item.TextVisible || string.IsNullOrEmpty(item.Text))
                return;
            Size size = item.TextSize.IsEmpty ? TextRenderer.MeasureText(item.Text, Font) : item.TextSize;
            Rectangle bounds = item.TextLocation == Locations.Top
                ? new Rectangle(control.Left, control.Top - size.Height - 2, control.Width, size.Height)
                : new Rectangle(control.Left - size.Width - 4, control.Top, size.Width, control.Height);
            TextRenderer.DrawText(graphics, item.Text, Font, bounds, ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    public abstract class BaseLayoutItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string CustomizationFormText { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Size TextSize { get; set; }
        public bool TextVisible { get; set; } = true;
        public Locations TextLocation { get; set; }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; set; }
    }

    public class EmptySpaceItem : BaseLayoutItem
    {
        public bool AllowHotTrack { get; set; }
    }

    // Collapsed groups still show their controls: the stand-in has no expand button to open them again.
    public class LayoutControlGroup : BaseLayoutItem
    {
        public LayoutGroupItemCollection Items { get; } = new LayoutGroupItemCollection();
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool GroupBordersVisible { get; set; } = true;
        public bool ExpandButtonVisible { get; set; }
        public bool Expanded { get; set; } = true;
    }

    public class LayoutGroupItemCollection : IEnumerable<BaseLayoutItem>
    {
        private readonly List<BaseLayoutItem> items = new List<BaseLayoutItem>();

        public void AddRange(BaseLayoutItem[] items) => this.items.AddRange(items);

        public IEnumerator<BaseLayoutItem> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
