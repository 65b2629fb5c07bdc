using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DevExpress.XtraEditors;
using Lorbemex.LorvaRex.Provisioning.Properties;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Update-path page: shows the database being updated, asks whether a backup is taken before
    /// the update and lists the optional updates that can be applied with it. The wizard reads the
    /// choices through the public properties and handles navigation through PreviousClick and
    /// NextClick.
    /// </summary>
    public partial class DatabaseBackupControl : XtraUserControl
    {
        private string databaseRelease;
        private SqlConnectionStringBuilder sysAdminConnectionStringBuilder;

        public DatabaseBackupControl()
        {
            InitializeComponent();
            this.labelDatabaseBackupText1.Text = Resources.WizardDatabaseBackupText1;
            this.labelDatabaseBackupText2.Text = Resources.WizardDatabaseBackupText2;
        }

        #region events handlers

        protected virtual void OnNextClick(EventArgs args)
        {
            EventHandler nextClick = NextClick;
            if (nextClick != null)
                nextClick(this, args);
        }

        protected virtual void OnPreviousClick(EventArgs args)
        {
            EventHandler previousClick = PreviousClick;
            if (previousClick != null)
                previousClick(this, args);
        }

        #endregion

        #region public properties

        public string DatabaseName
        {
            set { this.labelDatabaseName.Text = value; }
        }

        public string DatabaseRelease
        {
            get { return databaseRelease; }
            set
            {
                databaseRelease = value;
                this.labelDatabaseRelease.Text = value;
            }
        }

        public SqlConnectionStringBuilder SysAdminConnectionStringBuilder
        {
            set { sysAdminConnectionStringBuilder = value; }
        }

        /// <summary>
        /// False means that Next starts the update directly, with no further page, so the button
        /// says so.
        /// </summary>
        public bool NextPageEnabled
        {
            set
            {
                if (value)
                    this.buttonDatabaseBackupNext.Text = "&Avanti";
                else
                    this.buttonDatabaseBackupNext.Text = "A&ggiorna";
            }
        }

        public bool DatabaseBackupRequired
        {
            get { return this.checkDatabaseBackupRequired.Checked; }
        }

        /// <summary>
        /// The IDVoce of every ticked optional update.
        /// </summary>
        public List<int> SelectedUpdateList
        {
            get
            {
                List<int> selectedUpdateList = new List<int>();
                for (int i = 0; i < availableUpdateListBox.CheckedItems.Count; i++)
                    selectedUpdateList.Add((int)availableUpdateListBox.CheckedItems[i]);
                return selectedUpdateList;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The table holds IDVoce and NomeVoce; it may be null or partial when reading failed, and
        /// the error text is then shown under the list.
        /// </summary>
        public void SetAvailableOptionUpdatesList(DataTable dataTable, string errorDescription)
        {
            this.availableUpdateListBox.DataSource = dataTable;
            this.labelDatabaseBackupError.Text = errorDescription;
            this.labelDatabaseBackupError.Visible = !string.IsNullOrEmpty(errorDescription);
        }

        #endregion

        #region event handle

        public event EventHandler PreviousClick;

        public event EventHandler NextClick;

        private void buttonDatabaseBackupPrevious_Click(object sender, EventArgs e)
        {
            OnPreviousClick(EventArgs.Empty);
        }

        private void buttonDatabaseBackupNext_Click(object sender, EventArgs e)
        {
            OnNextClick(EventArgs.Empty);
        }

        #endregion
    }
}
