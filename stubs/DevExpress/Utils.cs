// Stands in for DevExpress.Utils, DevExpress.Utils.Localization and DevExpress.LookAndFeel:
// appearances, look-and-feel settings, super tooltips and the localizer base.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace DevExpress.LookAndFeel
{
    /// <summary>
    /// Turns appearance settings into Windows Forms control properties and shows super tooltips as
    /// plain text. An AppearanceObject raises Changed whenever its options, text options or image
    /// settings change. ApplyTo copies to a control only the colours and font whose Use flag is on
    /// and that are set. ToolTipController shows a SuperToolTip's text through a Windows Forms
    /// ToolTip. XtraLocalizer keeps one Active localizer per id type, which it creates on first
    /// read only for the two id types it checks.
    /// </summary>
    public enum TouchUIMode { Default, False }

    /// <summary>Skin settings; the stand-in always draws with the system look.</summary>
    public class UserLookAndFeel
    {
        public string SkinName { get; set; }
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public TouchUIMode TouchUIMode { get; set; }
    }
}

namespace DevExpress.Utils
{
    public enum WordWrap { Default, Wrap }
    public enum HorzAlignment { Default, Near }

    public class AppearanceOptions
    {
        private bool useBackColor, useForeColor, useFont, useTextOptions;
        internal event EventHandler Changed;
        public bool UseBackColor { get { return useBackColor; } set { useBackColor = value; Raise(); } }
        public bool UseForeColor { get { return useForeColor; } set { useForeColor = value; Raise(); } }
        public bool UseFont { get { return useFont; } set { useFont = value; Raise(); } }
        public bool UseTextOptions { get { return useTextOptions; } set { useTextOptions = value; Raise(); } }
        internal void Raise() { Changed?.Invoke(this, EventArgs.Empty); }
    }

    public class TextOptions
    {
        private WordWrap wordWrap;
        private HorzAlignment hAlignment;
        internal event EventHandler Changed;
        public WordWrap WordWrap { get { return wordWrap; } set { wordWrap = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public HorzAlignment HAlignment { get { return hAlignment; } set { hAlignment = value; Changed?.Invoke(this, EventArgs.Empty); } }
    }

    /// <summary>
    /// Colours, font, image and text options of a control. As in DevExpress, assigning a colour or
    /// font switches on its Use flag; the owner applies the result at once.
    /// </summary>
    public class AppearanceObject
    {
        private Color backColor = Color.Empty, foreColor = Color.Empty;
        private Font font;
        private ContentAlignment imageAlign = ContentAlignment.MiddleCenter;
        private int imageIndex = -1;
        private object imageList;

        public AppearanceObject()
        {
            Options = new AppearanceOptions();
            TextOptions = new TextOptions();
            Options.Changed += delegate { OnChanged(); };
            TextOptions.Changed += delegate { OnChanged(); };
        }

        internal event EventHandler Changed;
        public AppearanceOptions Options { get; private set; }
        public TextOptions TextOptions { get; private set; }
        public Color BackColor { get { return backColor; } set { backColor = value; Options.UseBackColor = true; } }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; Options.UseForeColor = true; } }
        public Font Font { get { return font; } set { font = value; Options.UseFont = true; } }
        public ContentAlignment ImageAlign { get { return imageAlign; } set { imageAlign = value; OnChanged(); } }
        public int ImageIndex { get { return imageIndex; } set { imageIndex = value; OnChanged(); } }
        public object ImageList { get { return imageList; } set { imageList = value; OnChanged(); } }

        private void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        /// <summary>Copies the used colours and font to a control (transparency only where the control allows it).</summary>
        internal void ApplyTo(Control control)
        {
            if (Options.UseBackColor && !backColor.IsEmpty)
            {
                try { control.BackColor = backColor; }
                catch (ArgumentException) { }
            }
            if (Options.UseForeColor && !foreColor.IsEmpty)
                control.ForeColor = foreColor;
            if (Options.UseFont && font != null)
                control.Font = font;
        }

        internal Image GetImage()
        {
            ImageList list = imageList as ImageList;
            return list != null && imageIndex >= 0 && imageIndex < list.Images.Count ? list.Images[imageIndex] : null;
        }
    }

    public abstract class BaseToolTipItem
    {
        public string Text { get; set; }
    }

    public class ToolTipTitleItem : BaseToolTipItem { }

    public class ToolTipItem : BaseToolTipItem
    {
        public int LeftIndent { get; set; }
    }

    public class ToolTipItemCollection : Collection<BaseToolTipItem> { }

    /// <summary>Title and text lines shown together as one tooltip.</summary>
    public class SuperToolTip
    {
        public SuperToolTip() { Items = new ToolTipItemCollection(); }
        public ToolTipItemCollection Items { get; private set; }

        /// <summary>
        /// Items without text are skipped and the others are joined as plain text, with a single
        /// line break before a title and a blank line before any other item, so LeftIndent has no
        /// effect; DevExpress instead draws the items itself.
        /// </summary>
        internal string ToText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (BaseToolTipItem item in Items)
            {
                if (string.IsNullOrEmpty(item.Text))
                    continue;
                if (sb.Length > 0)
                    sb.Append(item is ToolTipTitleItem ? "\r\n" : "\r\n\r\n");
                sb.Append(item.Text);
            }
            return sb.ToString();
        }
    }

    /// <summary>Shows super tooltips through a Windows Forms ToolTip.</summary>
    public class ToolTipController : Component
    {
        private static ToolTipController defaultController;
        private readonly ToolTip toolTip = new ToolTip();

        public ToolTipController() { toolTip.AutoPopDelay = 5000; }
        public ToolTipController(IContainer container) : this() { container.Add(this); }

        internal static ToolTipController DefaultController
        {
            get { return defaultController ?? (defaultController = new ToolTipController()); }
        }

        public int AutoPopDelay
        {
            get { return toolTip.AutoPopDelay; }
            set { toolTip.AutoPopDelay = value; }
        }

        /// <summary>Sets the tooltip of a control; null removes it.</summary>
        public void SetSuperTip(Control control, SuperToolTip superTip)
        {
            string text = superTip == null ? null : superTip.ToText();
            toolTip.SetToolTip(control, string.IsNullOrEmpty(text) ? null : text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace DevExpress.Utils.Localization
{
    /// <summary>
    /// Base of the string localizers. One Active instance per id type for the whole process;
    /// controls read their strings from it each time they show one.
    /// </summary>
    public abstract class XtraLocalizer<T> where T : struct
    {
        private static XtraLocalizer<T> active;

        public static XtraLocalizer<T> Active
        {
            get
            {
                if (active == null)
                {
                    if (typeof(T) == typeof(DevExpress.XtraEditors.Controls.StringId))
                        active = (XtraLocalizer<T>)(object)new DevExpress.XtraEditors.Controls.EditResLocalizer();
                    else if (typeof(T) == typeof(DevExpress.XtraGrid.Localization.GridStringId))
                        active = (XtraLocalizer<T>)(object)new DevExpress.XtraGrid.Localization.GridLocalizer();
                }
                return active;
            }
            set { active = value; }
        }

        public virtual string Language { get { return "English"; } }

        public virtual string GetLocalizedString(T id)
        {
            return id.ToString();
        }
    }
}
