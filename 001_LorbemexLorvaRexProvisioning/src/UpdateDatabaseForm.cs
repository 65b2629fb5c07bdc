/*
 * Shows a modal dialog listing optional database updates read from the VoceDaAggiornare table, and
 * installs the checked ones in the background. The constructor runs the query and binds its rows.
 * Load sets the display and value columns and creates the worker. Clicking OK starts the worker
 * and then blocks on a progress dialog. The worker passes the checked IDs to UpdateDatabaseAction,
 * and the completion handler reports the result and closes both forms.
 */
using Lorbemex.LorvaRex.Provisioning.Properties;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class UpdateDatabaseForm : XtraForm
    {
        private string _connectionString;
        private string _databaseName;
        private BackgroundWorker _worker;
        private ProgressBarForm _progressBarForm;
        /// <summary>
        /// Set during construction, so a caller can read AvailableUpdate before showing the form
        /// and skip it when the query found no rows.
        /// </summary>
        private bool availableUpdate;
        public bool AvailableUpdate
        {
            get { return availableUpdate; }
        }
        private SimpleButton okButton;
        private SimpleButton cancelButton;
        private CheckedListBoxControl availableUpdateListBox;
        private LabelControl updateLabel;

        private System.ComponentModel.IContainer components = null;
        
        public UpdateDatabaseForm(string connectionString, string databaseName)
        {
            _connectionString = connectionString;
            _databaseName = databaseName;
            
            InitializeComponent();

            // The query runs here, outside the Load handler's try, so a database error surfaces as
            // an exception from the constructor.
            availableUpdateListBox.DataSource = CreateAvailableUpdatesList();
        }

        private void InitializeWorker()
        {
            _worker = new BackgroundWorker();
            _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }

        /// <summary>
        /// Runs on the UI thread after worker_DoWork ends; closing the progress form ends the
        /// ShowDialog call in okButton_Click, and then this form closes.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _progressBarForm.Visible = false;
            // Any other result, including null, takes the error branch.
            if (e.Result is DatabaseUpdatedState)
                MessageBox.Show("Gli aggiornamenti opzionali selezionati sono stati installati correttamente!",
                    Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            else
                MessageBox.Show("Si è verificato un errore durante l'installazione degli aggiornamenti opzionali!", 
                    Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            _progressBarForm.Close();
            Close();                  
        }
        
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            UpdateDatabaseAction actions = new UpdateDatabaseAction();
            actions.ConnectionString = _connectionString;
            actions.DatabaseName = _databaseName;
            actions.OptionalUpdates = true;
            // The list is cleared first so only this run's checked entries, each cast to int, are
            // sent.
            actions.IDVoceList.Clear();
            for (int i = 0; i < availableUpdateListBox.CheckedItems.Count; i++)
                actions.IDVoceList.Add((int)availableUpdateListBox.CheckedItems[i]);
                         
            e.Result = actions.Execute(true);
        }
      
        private void okButton_Click(object sender, EventArgs e)
        {
            // With nothing checked, the worker is not started and the dialog stays open.
            if (availableUpdateListBox.CheckedIndices.Count == 0)
            {
                MessageBox.Show("Selezionare almeno una delle voci disponibili!", Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                // The worker starts before ShowDialog, which blocks here and pumps messages until
                // the completion handler closes the progress form; _progressBarForm is therefore
                // assigned before that handler can run.
                _worker.RunWorkerAsync();
                _progressBarForm = new ProgressBarForm();
                _progressBarForm.ShowDialog();
            }
        }
       
        private void UpdateDatabaseForm_Load(object sender, EventArgs e)
        {
            try
            {
                // These column names match the SELECT in CreateAvailableUpdatesList; the worker is
                // created here so it exists before OK can be clicked.
                availableUpdateListBox.DisplayMember = "NomeVoce";
                availableUpdateListBox.ValueMember = "IDVoce";

                InitializeWorker();
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format("Si è verificato un errore durante la lettura degli aggiornamenti disponibili! \n\nMessaggio: {0}", ex.Message), 
                    Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                this.Close();
            }
        }

        private DataTable CreateAvailableUpdatesList()
        {
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyProductAttribute));
            // Extends the shared connection string that the worker later reuses; a registry
            // timeout of 30, for example, appends ";Connection Timeout=30;".
            _connectionString = String.Format(_connectionString + ";Connection Timeout={0};",
                    Lorbemex.Provisioning.ProvisioningRegistrySettings.Instance.ConnectionTimeout.ToString());

            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                DataSet data = new DataSet();
                SqlDataAdapter adapter = new SqlDataAdapter(@"SELECT IDVoce, NomeVoce, Descrizione 
                    FROM VoceDaAggiornare
                    WHERE IDVoce > 0 AND VisibileUtente <> 0 AND Richiesto = 0 AND Stato = 0
                    ORDER BY IDVoce", connection);
                adapter.Fill(data);
                // An empty result leaves the list empty and AvailableUpdate false.
                availableUpdate = data.Tables[0].Rows.Count > 0;
                return data.Tables[0];
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enter triggers okButton_Click through AcceptButton, while Escape or Cancel closes the
        /// form through DialogResult.Cancel without starting any update.
        /// </summary>
        private void InitializeComponent()
        {
            this.okButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
            availableUpdateListBox = new CheckedListBoxControl();
            updateLabel = new LabelControl();
            ((System.ComponentModel.ISupportInitialize)(availableUpdateListBox)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(92, 162);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(191, 162);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Annulla";
            // 
            // availableUpdateListBox
            // 
            availableUpdateListBox.Location = new System.Drawing.Point(12, 32);
            availableUpdateListBox.Name = "availableUpdateListBox";
            availableUpdateListBox.Size = new System.Drawing.Size(342, 124);
            availableUpdateListBox.TabIndex = 2;
            // 
            // updateLabel
            // 
            updateLabel.Location = new System.Drawing.Point(12, 11);
            updateLabel.Name = "updateLabel";
            updateLabel.Size = new System.Drawing.Size(74, 13);
            updateLabel.TabIndex = 3;
            updateLabel.Text = "Moduli opzionali";
            // 
            // UpdateDatabaseForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(366, 196);
            this.Controls.Add(updateLabel);
            this.Controls.Add(availableUpdateListBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateDatabaseForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Aggiornamento Database";
            this.Load += new EventHandler(UpdateDatabaseForm_Load);
            ((System.ComponentModel.ISupportInitialize)(availableUpdateListBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
