/*
 * Lists who holds locks recorded in the Semaforo table and keeps the caller waiting until they are
 * gone or the user gives up. The constructor reads the locks once, so the list is filled when the
 * dialog opens. Retry reads them again and closes with DialogResult.Retry only when none remain,
 * while Cancel closes with DialogResult.Cancel through the form's CancelButton.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Lorbemex.LorvaRex.Provisioning.Properties;
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Shown before a database update when Semaforo holds locks on the database: it lists who holds
    /// them and lets the user retry once they are released, or cancel the update.
    /// </summary>
    public class DatabaseLockDialog : XtraForm
    {
        private readonly string connectionString;
        private LabelControl labelDatabaseLockText1;
        private ListBox listBoxLocks;
        private SimpleButton buttonRetry;
        private SimpleButton buttonCancel;
        private System.ComponentModel.IContainer components = null;

        public DatabaseLockDialog(string connectionString, string databaseName)
        {
            // Stored before ReadLocks runs, because every read opens a new connection from this
            // string.
            this.connectionString = connectionString;
            InitializeComponent();
            this.labelDatabaseLockText1.Text = string.Format(Resources.DatabaseLockDialogText1, databaseName);
            // Runs after InitializeComponent because it fills listBoxLocks, which does not exist
            // before that call.
            ReadLocks();
        }

        /// <summary>
        /// Fills the list with the holders of the locks that block the update (the same object
        /// types the wizard checks) and returns how many there are. A failed read is shown in the
        /// list and counts as still locked.
        /// </summary>
        private int ReadLocks()
        {
            // Cleared on each call, so a retry replaces the previous list instead of adding to it.
            listBoxLocks.Items.Clear();
            int locks = 0;
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
            // The string is copied into a builder so the configured connect timeout can be
            // applied; the command timeout is set from the same settings.
            connectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;
            try
            {
                // The LEFT JOIN keeps lock rows whose user has no match in Utente, and
                // Convert.ToString turns the null name into an empty string, so such a holder is
                // still shown and counted.
                using (SqlConnection connection = new SqlConnection(connectionStringBuilder.ConnectionString))
                using (SqlCommand command = new SqlCommand(
                    "SELECT Utente.Utente, Semaforo.MachineID, Semaforo.DataAttivazione FROM Semaforo LEFT JOIN Utente ON Utente.IDUtente = Semaforo.IDUtente " +
                    "WHERE Semaforo.IDTipoOggetto IN (@idTipoOggetto1, @idTipoOggetto2) AND Semaforo.IDUtente IS NOT NULL", connection))
                {
                    command.CommandTimeout = ProvisioningRegistrySettings.Instance.CommandTimeout;
                    command.Parameters.Add("@idTipoOggetto1", SqlDbType.Int).Value = 120;
                    command.Parameters.Add("@idTipoOggetto2", SqlDbType.Int).Value = 167;
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // One line per holder, shown as user - machine (activation time); each
                            // row read adds one to the count.
                            listBoxLocks.Items.Add(string.Format("{0} - {1} ({2})", Convert.ToString(reader["Utente"]), Convert.ToString(reader["MachineID"]), Convert.ToString(reader["DataAttivazione"])));
                            locks++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, 5002, "Wizard, DatabaseLockDialog, ReadLocks, {0}", ex);
                listBoxLocks.Items.Add(ex.Message);
                // Set to 1 so that a failed read keeps the dialog open on Retry instead of
                // reporting the database as free.
                locks = 1;
            }
            return locks;
        }

        private void buttonRetry_Click(object sender, EventArgs e)
        {
            // The dialog closes only once no lock is left; otherwise the list is refreshed.
            if (ReadLocks() == 0)
            {
                DialogResult = DialogResult.Retry;
                Close();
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
            this.labelDatabaseLockText1 = new DevExpress.XtraEditors.LabelControl();
            this.listBoxLocks = new System.Windows.Forms.ListBox();
            this.buttonRetry = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // labelDatabaseLockText1
            // 
            this.labelDatabaseLockText1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelDatabaseLockText1.Location = new System.Drawing.Point(12, 12);
            this.labelDatabaseLockText1.Name = "labelDatabaseLockText1";
            this.labelDatabaseLockText1.Size = new System.Drawing.Size(376, 13);
            this.labelDatabaseLockText1.TabIndex = 0;
            // 
            // listBoxLocks
            // 
            this.listBoxLocks.Location = new System.Drawing.Point(12, 60);
            this.listBoxLocks.Name = "listBoxLocks";
            this.listBoxLocks.Size = new System.Drawing.Size(376, 95);
            this.listBoxLocks.TabIndex = 1;
            // 
            // buttonRetry
            // 
            this.buttonRetry.Location = new System.Drawing.Point(232, 165);
            this.buttonRetry.Name = "buttonRetry";
            this.buttonRetry.Size = new System.Drawing.Size(75, 23);
            this.buttonRetry.TabIndex = 2;
            this.buttonRetry.Text = "&Riprova";
            this.buttonRetry.Click += new System.EventHandler(this.buttonRetry_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(313, 165);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Annulla";
            // 
            // DatabaseLockDialog
            // 
            this.AcceptButton = this.buttonRetry;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(400, 200);
            this.Controls.Add(this.labelDatabaseLockText1);
            this.Controls.Add(this.listBoxLocks);
            this.Controls.Add(this.buttonRetry);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabaseLockDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Database in uso";
            this.ResumeLayout(false);
        }
    }
}
