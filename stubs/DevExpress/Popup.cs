// Stands in for DevExpress.XtraEditors.PopupContainerEdit and PopupContainerControl: a text box
// with a drop button whose popup shows any control (here a grid lookup) in a ToolStripDropDown.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>The popup content. A ContainerControl, so it has its own BindingContext for the lists shown inside.</summary>
    public class PopupContainerControl : UserControl
    {
        public PopupContainerControl()
        {
            BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>The settings of the editor that shows this container (set when assigned as its PopupControl).</summary>
        public RepositoryItemPopupContainerEdit PopupContainerProperties { get; internal set; }

        public PopupContainerEdit OwnerEdit { get; internal set; }
    }

    /// <summary>
    /// The popup opens from the button, F4 or Alt+Down, or ShowPopup, after QueryPopUp; every
    /// closing (ClosePopup, Escape, a click outside) raises QueryCloseUp first, which can cancel it.
    /// </summary>
    public class PopupContainerEdit : Control, BaseEdit
    {
        private readonly RepositoryItemPopupContainerEdit properties;
        private readonly TextBox box;
        private readonly Control button;
        private ToolStripDropDown dropDown;
        private ToolStripControlHost host;
        private object editValue;
        private int syncing;

        public PopupContainerEdit()
        {
            properties = new RepositoryItemPopupContainerEdit();
            properties.OwnerEdit = this;
            // When the settings change, only their Appearance reaches the text box. ReadOnly,
            // MaxLength, CharacterCasing and PasswordChar are not applied to it, whereas a
            // DevExpress editor with ReadOnly set does not accept typing.
            properties.Changed += delegate { properties.Appearance.ApplyTo(box); };
            box = new TextBox();
            box.Dock = DockStyle.Fill;
            box.TextChanged += delegate
            {
                if (syncing == 0)
                    SetEditValue(box.Text, false);
            };
            box.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.F4 || (e.Alt && e.KeyCode == Keys.Down))
                {
                    e.Handled = true;
                    ShowPopup();
                }
            };
            button = new Control();
            button.Dock = DockStyle.Right;
            button.Width = SystemInformation.VerticalScrollBarWidth + 1;
            button.Paint += delegate(object sender, PaintEventArgs e)
            {
                ControlPaint.DrawComboButton(e.Graphics, button.ClientRectangle, Enabled ? ButtonState.Normal : ButtonState.Inactive);
            };
            button.MouseDown += delegate
            {
                if (dropDown != null && dropDown.Visible)
                    ClosePopup();
                else
                    ShowPopup();
            };
            Controls.Add(box);
            Controls.Add(button);
            Size = new Size(100, box.PreferredHeight);
        }

        public RepositoryItemPopupContainerEdit Properties { get { return properties; } }

        public object EditValue
        {
            get { return editValue; }
            set { SetEditValue(value, true); }
        }

        /// <summary>
        /// Only QueryCloseUp is forwarded to the editor here, and QueryPopUp is reached only
        /// through Properties. DevExpress popup editors also declare QueryPopUp on the editor
        /// itself.
        /// </summary>
        public event CancelEventHandler QueryCloseUp
        {
            add { properties.QueryCloseUp += value; }
            remove { properties.QueryCloseUp -= value; }
        }

        private void SetEditValue(object value, bool showText)
        {
            bool changed = !Equals(editValue, value);
            editValue = value;
            if (showText)
            {
                syncing++;
                try { box.Text = value == null ? "" : value.ToString(); }
                finally { syncing--; }
            }
            if (changed)
                properties.RaiseEditValueChanged();
        }

        public void ShowPopup()
        {
            PopupContainerControl content = properties.PopupControl;
            if (content == null || (dropDown != null && dropDown.Visible))
                return;
            CancelEventArgs e = new CancelEventArgs();
            properties.RaiseQueryPopUp(e);
            if (e.Cancel)
                return;
            if (host == null || host.Control != content)
            {
                if (dropDown != null)
                    dropDown.Dispose();
                dropDown = new ToolStripDropDown();
                dropDown.AutoSize = false;
                dropDown.Padding = Padding.Empty;
                host = new ToolStripControlHost(content);
                host.AutoSize = false;
                host.Margin = Padding.Empty;
                host.Padding = Padding.Empty;
                dropDown.Items.Add(host);
                dropDown.Closing += OnDropDownClosing;
            }
            Size size = new Size(Math.Max(Width, Math.Max(content.Width, content.MinimumSize.Width)),
                Math.Max(content.Height, content.MinimumSize.Height));
            host.Size = size;
            content.Size = size;
            dropDown.Size = size;
            dropDown.Show(this, new Point(0, Height));
            content.Focus();
            content.SelectNextControl(null, true, true, true, false);
        }

        public void ClosePopup()
        {
            if (dropDown != null && dropDown.Visible)
                dropDown.Close(ToolStripDropDownCloseReason.CloseCalled);
        }

        private void OnDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            CancelEventArgs query = new CancelEventArgs();
            properties.RaiseQueryCloseUp(query);
            e.Cancel = query.Cancel;
            if (!e.Cancel)
                box.Focus();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            box.Focus();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            button.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && dropDown != null)
                dropDown.Dispose();
            base.Dispose(disposing);
        }
    }
}
