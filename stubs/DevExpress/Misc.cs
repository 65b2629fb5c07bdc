// Stands in for the DevExpress.XtraEditors forms and plain controls: XtraForm, XtraUserControl,
// LabelControl, GroupControl and SimpleButton, with their Appearance and LookAndFeel settings.
// (No member here is called Properties or Resources: the wizard's classes use those names.)
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Unlike the DevExpress enums, LabelAutoSizeMode here has no Horizontal value, and
    /// ImageAlignToText keeps only None and LeftBottom out of the library's many left, right, top
    /// and bottom placements.
    /// </summary>
    public enum LabelAutoSizeMode { Default, None, Vertical }
    public enum ImageAlignToText { None, LeftBottom }

    public class XtraUserControl : UserControl { }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            LookAndFeel = new UserLookAndFeel();
            Appearance = new AppearanceObject();
            Appearance.Changed += delegate { Appearance.ApplyTo(this); };
        }

        public UserLookAndFeel LookAndFeel { get; private set; }
        public AppearanceObject Appearance { get; private set; }
    }

    /// <summary>
    /// A label. AutoSizeMode Default fits the text; Vertical keeps the width, wraps and grows in
    /// height; None keeps the size. ImageAlignToText LeftBottom puts the Appearance image left of the
    /// text, at its bottom.
    /// </summary>
    public class LabelControl : Label
    {
        private LabelAutoSizeMode autoSizeMode;
        private ImageAlignToText imageAlignToText;

        public LabelControl()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += delegate { ApplyAppearance(); };
            AutoSize = true;
        }

        public AppearanceObject Appearance { get; private set; }

        public LabelAutoSizeMode AutoSizeMode
        {
            get { return autoSizeMode; }
            set
            {
                autoSizeMode = value;
                AutoSize = value == LabelAutoSizeMode.Default;
                FitHeight();
            }
        }

        public ImageAlignToText ImageAlignToText
        {
            get { return imageAlignToText; }
            set { imageAlignToText = value; Invalidate(); }
        }

        private void ApplyAppearance()
        {
            Appearance.ApplyTo(this);
            Invalidate();
            FitHeight();
        }

        private void FitHeight()
        {
            if (autoSizeMode != LabelAutoSizeMode.Vertical || Width <= 0)
                return;
            Size needed = TextRenderer.MeasureText(Text.Length == 0 ? " " : Text, Font, new Size(Width - Padding.Horizontal, int.MaxValue),
                TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl);
            int height = needed.Height + Padding.Vertical;
            if (Height != height)
                Height = height;
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); FitHeight(); }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); FitHeight(); }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); FitHeight(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Image image = Appearance.GetImage();
            if (image == null || imageAlignToText != ImageAlignToText.LeftBottom)
            {
                base.OnPaint(e);
                return;
            }
            Rectangle area = ClientRectangle;
            e.Graphics.DrawImage(image, area.X, area.Bottom - image.Height, image.Width, image.Height);
            Rectangle text = new Rectangle(area.X + image.Width + 3, area.Y, Math.Max(0, area.Width - image.Width - 3), area.Height);
            TextRenderer.DrawText(e.Graphics, Text, Font, text, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.WordBreak | TextFormatFlags.Bottom | TextFormatFlags.Left);
        }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public GroupControl()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += delegate { Appearance.ApplyTo(this); };
            BackColor = Color.Transparent;
        }

        public AppearanceObject Appearance { get; private set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += delegate { ApplyAppearance(); };
            UseVisualStyleBackColor = true;
        }

        public AppearanceObject Appearance { get; private set; }

        /// <summary>The picture is drawn left of the caption.</summary>
        public new Image Image
        {
            get { return base.Image; }
            set
            {
                base.Image = value;
                ImageAlign = ContentAlignment.MiddleLeft;
                TextImageRelation = value != null ? TextImageRelation.ImageBeforeText : TextImageRelation.Overlay;
            }
        }

        private void ApplyAppearance()
        {
            Appearance.ApplyTo(this);
            bool near = Appearance.Options.UseTextOptions && Appearance.TextOptions.HAlignment == HorzAlignment.Near;
            TextAlign = near ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleCenter;
        }
    }
}
