// Stand-in for the DevExpress library (DevExpress.Utils), written from this project's callers.
// Appearance and tool tip objects only hold what the Designer sets.
using System.Collections.Generic;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }

    public enum Locations { Default, Top }

    public enum VertAlignment { Default, Top }

    public enum WordWrap { Default, Wrap }

    public class AppearanceObject
    {
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
    }

    public class SuperToolTip
    {
        public ToolTipItemCollection Items { get; } = new ToolTipItemCollection();
    }

    /// <summary>
    /// Only Add is offered: items cannot be counted, read back or removed, unlike the DevExpress
    /// collection.
    /// </summary>
    public class ToolTipItemCollection
    {
        private readonly List<BaseToolTipItem> items = new List<BaseToolTipItem>();

        public void Add(BaseToolTipItem item) => items.Add(item);
    }

    public abstract class BaseToolTipItem
    {
    }

    public class ToolTipItem : BaseToolTipItem
    {
        public string Text { get; set; }
        public int LeftIndent { get; set; }
    }

    public class ToolTipTitleItem : ToolTipItem
    {
    }
}
