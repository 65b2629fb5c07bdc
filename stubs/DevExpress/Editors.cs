// Stands in for the DevExpress.XtraEditors editors (BaseEdit, TextEdit, ComboBoxEdit,
// ImageComboBoxEdit, LookUpEdit, SpinEdit, CheckEdit, RadioGroup, PictureEdit, HyperLinkEdit,
// MarqueeProgressBarControl, CheckedListBoxControl), each built on the nearest Windows Forms control.
// EditValue is the source of truth: it changes only by assignment or by the user, never through
// item lists, and EditValueChanged is raised only when the value really changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>What every editor has in common (the wizard only reads EditValue through it).</summary>
    public interface BaseEdit
    {
        object EditValue { get; set; }
    }

    /// <summary>Links an editor to its repository item and runs the DevExpress validation chain.</summary>
    internal sealed class EditorSupport
    {
        private readonly Control owner;
        private readonly RepositoryItem item;
        private DXErrorProvider.DXErrorProvider errors;
        internal InvalidValueExceptionEventHandler InvalidValue;

        internal EditorSupport(Control owner, RepositoryItem item, Action apply)
        {
            this.owner = owner;
            this.item = item;
            item.OwnerEdit = owner;
            item.Changed += delegate { apply(); };
        }

        /// <summary>
        /// Called after the control's own Validating handlers: raises Properties.Validating; a
        /// cancelled validation raises InvalidValue and shows its ErrorText beside the editor.
        /// </summary>
        internal void Validate(CancelEventArgs e)
        {
            if (!e.Cancel)
                item.RaiseValidating(e);
            if (e.Cancel)
            {
                InvalidValueExceptionEventArgs args = new InvalidValueExceptionEventArgs(Texts.Get(StringId.InvalidValueText));
                InvalidValue?.Invoke(owner, args);
                if (errors == null)
                    errors = new DXErrorProvider.DXErrorProvider();
                errors.SetError(owner, args.ErrorText ?? "");
            }
            else if (errors != null)
                errors.SetError(owner, "");
        }
    }

    public class TextEdit : TextBox, BaseEdit
    {
        private readonly RepositoryItemTextEdit properties;
        private readonly EditorSupport support;
        private object editValue;
        private int syncing;

        public TextEdit()
        {
            properties = new RepositoryItemTextEdit();
            support = new EditorSupport(this, properties, ApplyProperties);
            ContextMenuStrip = CreateMenu();
        }

        public RepositoryItemTextEdit Properties { get { return properties; } }

        public object EditValue
        {
            get { return editValue; }
            set { SetEditValue(value, true); }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                if (properties == null)
                    base.Text = value;
                else
                    EditValue = value;
            }
        }

        public event EventHandler EditValueChanged
        {
            add { properties.EditValueChanged += value; }
            remove { properties.EditValueChanged -= value; }
        }

        public event InvalidValueExceptionEventHandler InvalidValue
        {
            add { support.InvalidValue += value; }
            remove { support.InvalidValue -= value; }
        }

        private void SetEditValue(object value, bool showText)
        {
            bool changed = !Equals(editValue, value);
            editValue = value;
            if (showText)
            {
                syncing++;
                try { base.Text = value == null ? "" : Convert.ToString(value); }
                finally { syncing--; }
            }
            if (changed)
                properties.RaiseEditValueChanged();
        }

        private void ApplyProperties()
        {
            MaxLength = properties.MaxLength > 0 ? properties.MaxLength : 32767;
            CharacterCasing = properties.CharacterCasing;
            PasswordChar = properties.PasswordChar;
            ReadOnly = properties.ReadOnly;
            AutoSize = properties.AutoHeight;
            properties.Appearance.ApplyTo(this);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (syncing == 0 && properties != null)
                SetEditValue(base.Text, false);
            base.OnTextChanged(e);
        }

        /// <summary>A RegEx mask lets through only keystrokes that can still lead to a match; text set from code is not checked.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || char.IsControl(e.KeyChar) || ReadOnly)
                return;
            char c = e.KeyChar;
            if (CharacterCasing == CharacterCasing.Upper)
                c = char.ToUpper(c);
            string candidate = base.Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, c.ToString());
            if (!properties.Mask.AcceptsPrefix(candidate))
                e.Handled = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Return && properties.ValidateOnEnterKey && CausesValidation)
            {
                CancelEventArgs ce = new CancelEventArgs();
                OnValidating(ce);
                if (!ce.Cancel)
                    OnValidated(EventArgs.Empty);
            }
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            support.Validate(e);
        }

        /// <summary>The editor menu; its texts are read from the active localizer each time it opens.</summary>
        private ContextMenuStrip CreateMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Opening += delegate
            {
                bool editable = !ReadOnly && Enabled;
                bool selected = SelectionLength > 0;
                bool visible = PasswordChar == '\0';
                menu.Items.Clear();
                AddItem(menu, StringId.TextEditMenuUndo, editable && CanUndo, Undo);
                menu.Items.Add(new ToolStripSeparator());
                AddItem(menu, StringId.TextEditMenuCut, editable && selected && visible, Cut);
                AddItem(menu, StringId.TextEditMenuCopy, selected && visible, Copy);
                AddItem(menu, StringId.TextEditMenuPaste, editable, Paste);
                AddItem(menu, StringId.TextEditMenuDelete, editable && selected, delegate { SelectedText = ""; });
                menu.Items.Add(new ToolStripSeparator());
                AddItem(menu, StringId.TextEditMenuSelectAll, TextLength > 0, SelectAll);
            };
            return menu;
        }

        private static void AddItem(ContextMenuStrip menu, StringId id, bool enabled, Action action)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(Texts.Get(id));
            item.Enabled = enabled;
            item.Click += delegate { action(); };
            menu.Items.Add(item);
        }
    }

    /// <summary>
    /// Drop-down editors over a ComboBox. The list is rebuilt from the repository items without
    /// raising anything; the selection always follows EditValue. Opening the list (by the user or
    /// through ShowPopup) raises QueryPopUp, which can cancel it.
    /// </summary>
    public abstract class PopupBaseEdit : ComboBox, BaseEdit
    {
        private readonly RepositoryItemPopupBase item;
        private readonly EditorSupport support;
        private object editValue;
        private int updating;
        private bool popupAllowed, popupOpen, raisingSelectedValue;

        internal PopupBaseEdit(RepositoryItemPopupBase item, ComboBoxStyle style)
        {
            this.item = item;
            DropDownStyle = style;
            if (style == ComboBoxStyle.DropDownList)
            {
                DrawMode = DrawMode.OwnerDrawFixed;
                ItemHeight = Math.Max(Font.Height, 16);
            }
            support = new EditorSupport(this, item, ApplyProperties);
        }

        internal RepositoryItemPopupBase Item { get { return item; } }
        internal bool Updating { get { return updating > 0; } }

        public object EditValue
        {
            get { return editValue; }
            set { SetEditValue(value); }
        }

        public event EventHandler EditValueChanged
        {
            add { item.EditValueChanged += value; }
            remove { item.EditValueChanged -= value; }
        }

        public event CancelEventHandler QueryPopUp
        {
            add { item.QueryPopUp += value; }
            remove { item.QueryPopUp -= value; }
        }

        public event CancelEventHandler QueryCloseUp
        {
            add { item.QueryCloseUp += value; }
            remove { item.QueryCloseUp -= value; }
        }

        public event InvalidValueExceptionEventHandler InvalidValue
        {
            add { support.InvalidValue += value; }
            remove { support.InvalidValue -= value; }
        }

        /// <summary>The value an entry of the list stands for.</summary>
        protected abstract object ValueOf(object listItem);

        protected virtual Image ImageOf(object listItem) { return null; }

        internal void SetEditValue(object value)
        {
            bool changed = !Equals(editValue, value);
            editValue = value;
            ShowEditValue();
            if (changed)
            {
                item.RaiseEditValueChanged();
                raisingSelectedValue = true;
                try { OnSelectedValueChanged(EventArgs.Empty); }
                finally { raisingSelectedValue = false; }
            }
        }

        private void ShowEditValue()
        {
            updating++;
            try
            {
                int index = -1;
                for (int i = 0; i < Items.Count && index < 0; i++)
                    if (Equals(ValueOf(Items[i]), editValue))
                        index = i;
                if (SelectedIndex != index)
                    SelectedIndex = index;
                if (index < 0 && DropDownStyle != ComboBoxStyle.DropDownList)
                {
                    string text = editValue == null ? "" : editValue.ToString();
                    if (base.Text != text)
                        base.Text = text;
                }
            }
            finally { updating--; }
            Invalidate();
        }

        /// <summary>Replaces the list entries; raises no event and keeps EditValue.</summary>
        internal void ReloadItems(IEnumerable entries)
        {
            updating++;
            try
            {
                BeginUpdate();
                base.Items.Clear();
                foreach (object entry in entries)
                    base.Items.Add(entry);
                EndUpdate();
            }
            finally { updating--; }
            ShowEditValue();
        }

        internal virtual void ApplyProperties()
        {
            item.Appearance.ApplyTo(this);
            Invalidate();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (updating > 0)
                return;
            base.OnSelectedIndexChanged(e);
            if (SelectedIndex >= 0)
                SetEditValue(ValueOf(Items[SelectedIndex]));
        }

        protected override void OnSelectedValueChanged(EventArgs e)
        {
            if (raisingSelectedValue)
                base.OnSelectedValueChanged(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (updating == 0 && DropDownStyle == ComboBoxStyle.DropDown && SelectedIndex < 0)
                SetEditValue(base.Text);
        }

        /// <summary>Opens the list if QueryPopUp does not cancel.</summary>
        public void ShowPopup()
        {
            CancelEventArgs e = new CancelEventArgs();
            item.RaiseQueryPopUp(e);
            if (e.Cancel)
                return;
            popupAllowed = true;
            try { DroppedDown = true; }
            finally { popupAllowed = false; }
        }

        protected override void OnDropDown(EventArgs e)
        {
            if (!popupAllowed)
            {
                CancelEventArgs query = new CancelEventArgs();
                item.RaiseQueryPopUp(query);
                if (query.Cancel)
                {
                    if (IsHandleCreated)
                        BeginInvoke((MethodInvoker)delegate { DroppedDown = false; });
                    return;
                }
            }
            popupOpen = true;
            base.OnDropDown(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            if (!popupOpen)
                return;
            popupOpen = false;
            item.RaiseQueryCloseUp(new CancelEventArgs());
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            string text;
            Image image = null;
            Color color = e.ForeColor;
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                text = GetItemText(Items[e.Index]);
                image = ImageOf(Items[e.Index]);
            }
            else
            {
                text = item.NullText;
                color = SystemColors.GrayText;
            }
            if (e.Index >= 0 && (e.State & DrawItemState.Selected) != 0)
                e.DrawBackground();
            else
            {
                using (SolidBrush back = new SolidBrush(BackColor))
                    e.Graphics.FillRectangle(back, e.Bounds);
                if (e.Index >= 0)
                    color = Enabled ? ForeColor : SystemColors.GrayText;
            }
            int x = e.Bounds.X + 2;
            if (image != null)
            {
                e.Graphics.DrawImage(image, x, e.Bounds.Y + (e.Bounds.Height - image.Height) / 2, image.Width, image.Height);
                x += image.Width + 3;
            }
            TextRenderer.DrawText(e.Graphics, text, Font, new Rectangle(x, e.Bounds.Y, Math.Max(0, e.Bounds.Right - x), e.Bounds.Height), color,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            base.OnDrawItem(e);
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            support.Validate(e);
        }
    }

    public class ComboBoxEdit : PopupBaseEdit
    {
        public ComboBoxEdit() : this(new RepositoryItemComboBox(), ComboBoxStyle.DropDown) { }

        internal ComboBoxEdit(RepositoryItemComboBox properties, ComboBoxStyle style) : base(properties, style)
        {
            properties.Items.Changed += delegate { ReloadItems(properties.Items); };
        }

        public RepositoryItemComboBox Properties { get { return (RepositoryItemComboBox)Item; } }

        protected override object ValueOf(object listItem) { return listItem; }
    }

    public class ImageComboBoxEdit : ComboBoxEdit
    {
        public ImageComboBoxEdit() : base(new RepositoryItemImageComboBox(), ComboBoxStyle.DropDownList) { }

        public new RepositoryItemImageComboBox Properties { get { return (RepositoryItemImageComboBox)Item; } }

        protected override object ValueOf(object listItem)
        {
            ImageComboBoxItem entry = listItem as ImageComboBoxItem;
            return entry != null ? entry.Value : listItem;
        }

        protected override Image ImageOf(object listItem)
        {
            ImageComboBoxItem entry = listItem as ImageComboBoxItem;
            ImageList images = Properties.SmallImages as ImageList;
            if (entry == null || images == null || entry.ImageIndex < 0 || entry.ImageIndex >= images.Images.Count)
                return null;
            return images.Images[entry.ImageIndex];
        }
    }

    /// <summary>A drop-down list over DataSource rows showing DisplayMember; EditValue is the ValueMember value (or the row).</summary>
    public class LookUpEdit : PopupBaseEdit
    {
        private sealed class Row
        {
            public object Data;
            public string Text;
            public override string ToString() { return Text; }
        }

        private IBindingList boundList;
        private int bestFitWidth;

        public LookUpEdit() : base(new RepositoryItemLookUpEdit(), ComboBoxStyle.DropDownList)
        {
            Properties.DataChanged += delegate { Reload(); };
            Properties.BestFitRequested += delegate { BestFit(); };
        }

        public RepositoryItemLookUpEdit Properties { get { return (RepositoryItemLookUpEdit)Item; } }

        /// <summary>Setting the text selects the row showing that text.</summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                if (!Updating)
                    foreach (Row row in Items)
                        if (row.Text == value)
                        {
                            EditValue = Properties.GetValue(row.Data);
                            return;
                        }
                base.Text = value;
            }
        }

        protected override object ValueOf(object listItem) { return Properties.GetValue(((Row)listItem).Data); }

        private void Reload()
        {
            if (boundList != null)
                boundList.ListChanged -= OnListChanged;
            boundList = Properties.GetRows() as IBindingList;
            if (boundList != null)
                boundList.ListChanged += OnListChanged;
            List<Row> rows = new List<Row>();
            foreach (object data in Properties.GetRows())
                rows.Add(new Row { Data = data, Text = Properties.GetDisplayText(data) });
            ReloadItems(rows);
        }

        private void OnListChanged(object sender, ListChangedEventArgs e) { Reload(); }

        private void BestFit()
        {
            bestFitWidth = 0;
            foreach (Row row in Items)
                bestFitWidth = Math.Max(bestFitWidth, TextRenderer.MeasureText(row.Text, Font).Width + SystemInformation.VerticalScrollBarWidth + 8);
            ApplyProperties();
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            DropDownWidth = Math.Max(1, Math.Max(Width, Math.Max(Properties.PopupFormMinSize.Width, bestFitWidth)));
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (Properties != null)
                ApplyProperties();
        }
    }

    public class SpinEdit : NumericUpDown, BaseEdit
    {
        private readonly RepositoryItemSpinEdit properties;

        public SpinEdit()
        {
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
            properties = new RepositoryItemSpinEdit();
            new EditorSupport(this, properties, ApplyProperties);
        }

        public RepositoryItemSpinEdit Properties { get { return properties; } }

        public object EditValue
        {
            get { return Value; }
            set { Value = Math.Min(Maximum, Math.Max(Minimum, value == null ? 0m : Convert.ToDecimal(value))); }
        }

        /// <summary>MinValue = MaxValue = 0 means no limits, as in DevExpress; an "N" mask gives the shown decimals.</summary>
        private void ApplyProperties()
        {
            decimal value = Value;
            bool limited = properties.MinValue != 0 || properties.MaxValue != 0;
            Minimum = decimal.MinValue;
            Maximum = limited ? properties.MaxValue : decimal.MaxValue;
            Minimum = limited ? properties.MinValue : decimal.MinValue;
            Value = Math.Min(Maximum, Math.Max(Minimum, value));
            string mask = properties.Mask.EditMask;
            int places;
            bool numeric = mask.StartsWith("N", StringComparison.OrdinalIgnoreCase);
            if (!properties.IsFloatValue)
                places = 0;
            else if (!(numeric && int.TryParse(mask.Substring(1), out places)))
                places = 2;
            DecimalPlaces = places;
            ThousandsSeparator = numeric;
            ReadOnly = properties.ReadOnly;
            properties.Appearance.ApplyTo(this);
        }
    }

    public class CheckEdit : CheckBox
    {
        private readonly RepositoryItemCheckEdit properties;

        public CheckEdit()
        {
            properties = new RepositoryItemCheckEdit();
            new EditorSupport(this, properties, ApplyProperties);
            BackColor = Color.Transparent;
            Text = properties.Caption;
        }

        public RepositoryItemCheckEdit Properties { get { return properties; } }

        public event EventHandler EditValueChanged
        {
            add { properties.EditValueChanged += value; }
            remove { properties.EditValueChanged -= value; }
        }

        private void ApplyProperties()
        {
            Text = properties.Caption;
            AutoCheck = !properties.ReadOnly;
            properties.Appearance.ApplyTo(this);
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            if (properties != null)
                properties.RaiseEditValueChanged();
        }
    }

    /// <summary>Radio buttons laid out in Properties.Columns columns; EditValue is the chosen item's Value (null when none).</summary>
    public class RadioGroup : Panel, BaseEdit
    {
        private readonly RepositoryItemRadioGroup properties;
        private readonly List<RadioButton> buttons = new List<RadioButton>();
        private int selectedIndex = -1;
        private bool updating;

        public RadioGroup()
        {
            properties = new RepositoryItemRadioGroup();
            new EditorSupport(this, properties, ApplyProperties);
            ApplyProperties();
        }

        public RepositoryItemRadioGroup Properties { get { return properties; } }

        public object EditValue
        {
            get { return selectedIndex >= 0 && selectedIndex < properties.Items.Count ? properties.Items[selectedIndex].Value : null; }
            set
            {
                int index = -1;
                for (int i = 0; i < properties.Items.Count && index < 0; i++)
                    if (Equals(properties.Items[i].Value, value))
                        index = i;
                SelectedIndex = index;
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex)
                    return;
                selectedIndex = value;
                updating = true;
                for (int i = 0; i < buttons.Count; i++)
                    buttons[i].Checked = i == value;
                updating = false;
                properties.RaiseEditValueChanged();
            }
        }

        public event EventHandler EditValueChanged
        {
            add { properties.EditValueChanged += value; }
            remove { properties.EditValueChanged -= value; }
        }

        private void ApplyProperties()
        {
            if (buttons.Count != properties.Items.Count)
            {
                foreach (RadioButton b in buttons)
                {
                    Controls.Remove(b);
                    b.Dispose();
                }
                buttons.Clear();
                for (int i = 0; i < properties.Items.Count; i++)
                {
                    RadioButton button = new RadioButton();
                    button.BackColor = Color.Transparent;
                    button.Checked = i == selectedIndex;
                    int index = i;
                    button.CheckedChanged += delegate
                    {
                        if (!updating && button.Checked)
                            SelectedIndex = index;
                    };
                    buttons.Add(button);
                    Controls.Add(button);
                }
            }
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Text = properties.Items[i].Description;
            BorderStyle = properties.BorderStyle == BorderStyles.NoBorder ? BorderStyle.None : BorderStyle.FixedSingle;
            properties.Appearance.ApplyTo(this);
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (buttons.Count == 0)
                return;
            int columns = properties.Columns > 0 ? properties.Columns : buttons.Count;
            int rows = (buttons.Count + columns - 1) / columns;
            Size area = ClientSize;
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Bounds = new Rectangle(i % columns * area.Width / columns + 2, i / columns * area.Height / rows,
                    area.Width / columns - 2, area.Height / rows);
        }
    }

    public class PictureEdit : PictureBox, BaseEdit
    {
        private readonly RepositoryItemPictureEdit properties;
        private object editValue;
        private SuperToolTip superTip;
        private ToolTipController toolTipController;

        public PictureEdit()
        {
            properties = new RepositoryItemPictureEdit();
            new EditorSupport(this, properties, ApplyProperties);
            SizeMode = PictureBoxSizeMode.CenterImage;
            ApplyProperties();
        }

        public RepositoryItemPictureEdit Properties { get { return properties; } }

        /// <summary>An Image, or the bytes of one.</summary>
        public object EditValue
        {
            get { return editValue; }
            set
            {
                editValue = value;
                byte[] bytes = value as byte[];
                base.Image = bytes != null ? Image.FromStream(new MemoryStream(bytes)) : value as Image;
            }
        }

        public new Image Image
        {
            get { return base.Image; }
            set { EditValue = value; }
        }

        public SuperToolTip SuperTip
        {
            get { return superTip; }
            set
            {
                superTip = value;
                (toolTipController ?? ToolTipController.DefaultController).SetSuperTip(this, value);
            }
        }

        public ToolTipController ToolTipController
        {
            get { return toolTipController; }
            set
            {
                (toolTipController ?? ToolTipController.DefaultController).SetSuperTip(this, null);
                toolTipController = value;
                (toolTipController ?? ToolTipController.DefaultController).SetSuperTip(this, superTip);
            }
        }

        private void ApplyProperties()
        {
            BorderStyle = properties.BorderStyle == BorderStyles.NoBorder ? BorderStyle.None : BorderStyle.FixedSingle;
            properties.Appearance.ApplyTo(this);
        }
    }

    public class HyperLinkEdit : LinkLabel, BaseEdit
    {
        private readonly RepositoryItemHyperLinkEdit properties;
        private object editValue;

        public HyperLinkEdit()
        {
            properties = new RepositoryItemHyperLinkEdit();
            new EditorSupport(this, properties, delegate { properties.Appearance.ApplyTo(this); });
            BackColor = Color.Transparent;
        }

        public RepositoryItemHyperLinkEdit Properties { get { return properties; } }

        public object EditValue
        {
            get { return editValue; }
            set
            {
                editValue = value;
                Text = value == null ? "" : value.ToString();
            }
        }

        public event OpenLinkEventHandler OpenLink;

        /// <summary>Raises OpenLink with the current value, then opens the (possibly replaced) value.</summary>
        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            OpenLinkEventArgs args = new OpenLinkEventArgs(editValue);
            OpenLink?.Invoke(this, args);
            if (args.EditValue == null || args.EditValue.ToString().Length == 0)
                return;
            try { Process.Start(args.EditValue.ToString()); }
            catch (Win32Exception) { }
            catch (FileNotFoundException) { }
            catch (InvalidOperationException) { }
        }
    }

    public class MarqueeProgressBarControl : ProgressBar
    {
        public MarqueeProgressBarControl()
        {
            Properties = new RepositoryItemMarqueeProgressBar();
            Style = ProgressBarStyle.Marquee;
            MarqueeAnimationSpeed = 30;
        }

        public RepositoryItemMarqueeProgressBar Properties { get; private set; }
        public object EditValue { get; set; }
    }

    /// <summary>A checked list whose CheckedItems gives the ValueMember values of the checked rows.</summary>
    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        public sealed class CheckedValueCollection
        {
            private readonly CheckedListBoxControl owner;
            internal CheckedValueCollection(CheckedListBoxControl owner) { this.owner = owner; }
            public int Count { get { return owner.CheckedIndices.Count; } }
            public object this[int index] { get { return owner.ValueAt(owner.CheckedIndices[index]); } }
        }

        public CheckedListBoxControl()
        {
            CheckOnClick = true;
            IntegralHeight = false;
            CheckedItems = new CheckedValueCollection(this);
        }

        public new CheckedValueCollection CheckedItems { get; private set; }

        private object ValueAt(int index) { return FilterItemOnProperty(Items[index], ValueMember); }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
