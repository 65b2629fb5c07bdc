/*
 * Edits module licence counts in a caller-supplied DataTable through a grid bound to a view of the
 * visible rows only, so every edit lands directly in the caller's rows. Setting DataSource records
 * each row's count; OK commits the grid edit and compares every row with its recorded value to set
 * CustomLicense, while any other way of closing writes the recorded values back. DataSource must
 * be set before the dialog is shown, since both handlers read the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Lets the user set the licence count of each visible module directly in the module table it
    /// is given. On OK, CustomLicense tells whether any count was changed; on Cancel the table is
    /// put back as it was.
    /// </summary>
    public class ComponentActiveDialog : XtraForm
    {
        private DataTable dataSource;
        // conteggi originali, per riconoscere le modifiche e per ripristinarli con Annulla
        private Dictionary<DataRow, object> originalValues = new Dictionary<DataRow, object>();
        private bool customLicense;
        private LabelControl labelModules;
        private DataGridView gridModules;
        private DataGridViewTextBoxColumn columnDescrizione;
        private DataGridViewTextBoxColumn columnNumeroLicenze;
        private SimpleButton buttonOk;
        private SimpleButton buttonCancel;
        private System.ComponentModel.IContainer components = null;

        public ComponentActiveDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The module table (NomeCompSW, Descrizione, NumeroLicenze, Visibile); only visible
        /// modules are listed, and their NumeroLicenze is edited in place.
        /// </summary>
        public DataTable DataSource
        {
            set
            {
                dataSource = value;
                // Cleared so values from an earlier table are dropped; every row is recorded,
                // hidden ones included.
                originalValues.Clear();
                foreach (DataRow row in dataSource.Rows)
                    originalValues.Add(row, row["NumeroLicenze"]);
                DataView view = new DataView(dataSource);
                view.RowFilter = "Visibile = true";
                view.AllowNew = false;
                view.AllowDelete = false;
                gridModules.DataSource = view;
            }
        }

        public bool CustomLicense
        {
            get { return customLicense; }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Commits the cell still being edited, so a count typed but not yet confirmed is
            // counted in the comparison below.
            gridModules.EndEdit();
            customLicense = false;
            foreach (DataRow row in dataSource.Rows)
            {
                // Equals compares the boxed values: an original 3 edited to 5 sets the flag, while
                // 3 edited and then put back to 3 leaves it false.
                if (!row["NumeroLicenze"].Equals(originalValues[row]))
                    customLicense = true;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ComponentActiveDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Any way of closing other than OK leaves the counts as they were.
            if (DialogResult != DialogResult.OK)
            {
                // Discards an uncommitted cell edit before the recorded counts are written back to
                // every row, hidden ones included.
                gridModules.CancelEdit();
                foreach (DataRow row in dataSource.Rows)
                    row["NumeroLicenze"] = originalValues[row];
            }
        }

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
            this.labelModules = new DevExpress.XtraEditors.LabelControl();
            this.gridModules = new System.Windows.Forms.DataGridView();
            this.columnDescrizione = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnNumeroLicenze = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.gridModules)).BeginInit();
            this.SuspendLayout();
            // 
            // labelModules
            // 
            this.labelModules.Location = new System.Drawing.Point(12, 11);
            this.labelModules.Name = "labelModules";
            this.labelModules.Size = new System.Drawing.Size(200, 13);
            this.labelModules.TabIndex = 0;
            this.labelModules.Text = "Numero di licenze per ogni modulo";
            // 
            // columnDescrizione
            // 
            this.columnDescrizione.DataPropertyName = "Descrizione";
            this.columnDescrizione.HeaderText = "Modulo";
            this.columnDescrizione.Name = "columnDescrizione";
            this.columnDescrizione.ReadOnly = true;
            this.columnDescrizione.Width = 260;
            // 
            // columnNumeroLicenze
            // 
            this.columnNumeroLicenze.DataPropertyName = "NumeroLicenze";
            this.columnNumeroLicenze.HeaderText = "Licenze";
            this.columnNumeroLicenze.Name = "columnNumeroLicenze";
            this.columnNumeroLicenze.Width = 70;
            // 
            // gridModules
            // 
            this.gridModules.AllowUserToAddRows = false;
            this.gridModules.AllowUserToDeleteRows = false;
            this.gridModules.AutoGenerateColumns = false;
            this.gridModules.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnDescrizione,
            this.columnNumeroLicenze});
            this.gridModules.Location = new System.Drawing.Point(12, 30);
            this.gridModules.Name = "gridModules";
            this.gridModules.RowHeadersVisible = false;
            this.gridModules.Size = new System.Drawing.Size(372, 250);
            this.gridModules.TabIndex = 1;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(228, 290);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(309, 290);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Annulla";
            // 
            // ComponentActiveDialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(396, 325);
            this.Controls.Add(this.labelModules);
            this.Controls.Add(this.gridModules);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ComponentActiveDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Licenza personalizzata";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ComponentActiveDialog_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.gridModules)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
