/*
 * Modal dialog that collects the path of a licence file, either typed or picked through a file
 * browser, and exposes it through FilePath. OK stays disabled until the text box holds non-blank
 * text, and OK and Cancel close the dialog with their own DialogResult.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Asks for the licence file to import; the caller reads FilePath after OK.
    /// </summary>
    public class ActivationImport : XtraForm
    {
        private LabelControl labelFilePath;
        private TextEdit textFilePath;
        private SimpleButton buttonBrowse;
        private SimpleButton buttonOk;
        private SimpleButton buttonCancel;
        private OpenFileDialog openFileDialog;
        private System.ComponentModel.IContainer components = null;

        public ActivationImport()
        {
            InitializeComponent();
            // The box starts empty and TextChanged has not fired yet, so OK must start disabled
            // here.
            this.buttonOk.Enabled = false;
        }

        public string FilePath
        {
            // Returns the text untrimmed, so any spaces around the path reach the caller.
            get { return this.textFilePath.Text; }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // Cancelling the browser keeps the current text; a chosen file replaces it and raises
            // TextChanged, which enables OK.
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                this.textFilePath.Text = openFileDialog.FileName;
        }

        private void textFilePath_TextChanged(object sender, EventArgs e)
        {
            // OK needs a path; whether it is a valid licence file is checked by the caller.
            this.buttonOk.Enabled = this.textFilePath.Text.Trim() != string.Empty;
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
            this.labelFilePath = new DevExpress.XtraEditors.LabelControl();
            this.textFilePath = new DevExpress.XtraEditors.TextEdit();
            this.buttonBrowse = new DevExpress.XtraEditors.SimpleButton();
            this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.textFilePath.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelFilePath
            // 
            this.labelFilePath.Location = new System.Drawing.Point(12, 15);
            this.labelFilePath.Name = "labelFilePath";
            this.labelFilePath.Size = new System.Drawing.Size(80, 13);
            this.labelFilePath.TabIndex = 0;
            this.labelFilePath.Text = "File di licenza";
            // 
            // textFilePath
            // 
            this.textFilePath.Location = new System.Drawing.Point(12, 32);
            this.textFilePath.Name = "textFilePath";
            this.textFilePath.Size = new System.Drawing.Size(330, 20);
            this.textFilePath.TabIndex = 1;
            this.textFilePath.TextChanged += new System.EventHandler(this.textFilePath_TextChanged);
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(348, 30);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(30, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(222, 68);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 3;
            this.buttonOk.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(303, 68);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Annulla";
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Tutti i file (*.*)|*.*";
            this.openFileDialog.Title = "Importa licenza";
            // 
            // ActivationImport
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(390, 103);
            this.Controls.Add(this.labelFilePath);
            this.Controls.Add(this.textFilePath);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActivationImport";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Importa licenza";
            ((System.ComponentModel.ISupportInitialize)(this.textFilePath.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
