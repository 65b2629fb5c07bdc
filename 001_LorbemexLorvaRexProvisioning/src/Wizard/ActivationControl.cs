/*
 * Drives the activation page of a setup wizard: it collects a license type, a license count, a
 * serial number and an unlock code, and checks them together with this machine's hardware id
 * before raising NextClick. All of its methods share one working DataTable, moduleTable, with one
 * row per component (NomeCompSW, Descrizione, NumeroLicenze, Visibile); four rows hold activation
 * data instead of counts. The picked license, the custom-license dialog or an imported license
 * file fills that table. InitLicenceRow then writes the typed codes into the special rows,
 * GetModules turns the table into a tab-separated string, and the native CheckSWConf call decides
 * whether the wizard may continue. The same table also fills the placeholders of an RTF request
 * document that the user can open from this page.
 */
namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using ADODB;
    using Lorbemex.BackupScheduler;
    using Lorbemex.Provisioning;
    using Lorbemex.LorvaRex.Provisioning;
    using DataRow = System.Data.DataRow;
    
    using FieldType = ADODB.FieldTypeEnum;
    using Recordset = ADODB.Recordset;
    using RecordsetClass = ADODB.RecordsetClass;

    /// <summary>
    /// Wizard page whose host sets IsUpdate, ConnectionStringBuilder and ActivationLicensedTo,
    /// calls SetActivationDataOnUpdate, and listens to PreviousClick and NextClick to move between
    /// pages.
    /// </summary>
    public class ActivationControl : DevExpress.XtraEditors.XtraUserControl
    {
        #region Constant

        /// <summary>
        /// This text is the display name of the custom-license entry and the caption of the custom
        /// button. Code detects the custom choice by comparing EditValue.ToString() with it, so the
        /// License type's ToString must return this description.
        /// </summary>
        private const string LICENZAPERSONALIZZATA = "Licenza personalizzata...";
        /// <summary>
        /// Codes of the four special moduleTable rows that carry the unlock code, serial, hardware
        /// id and version, not license counts; every loop that sets counts skips them by name.
        /// </summary>
        private const string CODKEYMODULE = "**CODKEY";
        private const string SERIALMODULE = "*IDSW___";
        private const string IDHWMODULE = "*IDHW___";
        private const string VERSIONMODULE = "**VERS__";

        #endregion
        #region Variabili

        /// <summary>
        /// Rows from the host with NomeCompSW and NumeroLicenze; InitIsUpdate reads them to restore
        /// the counts already enabled.
        /// </summary>
        private DataTable componenteSWAbilitataTable;
        /// <summary>
        /// Shared working table: InitLicenceRow, SetLicenseNumberToModules, the import and the
        /// custom dialog write it, and GetModules and the guide document read it.
        /// </summary>
        private DataTable moduleTable;
        /// <summary>
        /// License list from DatabaseConfigurationData; InitControls appends the custom entry, and
        /// two methods select it by taking the last element.
        /// </summary>
        private List<License> datasourceLicenza;

        /// <summary>
        /// When true, Next skips validation and the license inputs are disabled.
        /// </summary>
        private bool delayActivation;
        private bool isUpdate;

        private SqlConnectionStringBuilder connectionStringBuilder;

        private int idAzienda;
        private int idUtenteAmministratore;

        /// <summary>
        /// Only used to fill the EMAIL placeholder of the request document; set by
        /// SetActivationDataOnUpdate.
        /// </summary>
        private string email;
        private string activationLicensedTo;

        #endregion
        #region Controls

        private DevExpress.XtraEditors.LabelControl labelActivationGuide;
        private DevExpress.XtraEditors.GroupControl groupActivation;
        private DevExpress.XtraEditors.LabelControl labelControl7;
        private DevExpress.XtraEditors.TextEdit textActivationCode;
        private DevExpress.XtraEditors.LabelControl labelControl23;
        private DevExpress.XtraEditors.TextEdit textActivationSerialNumber;
        private DevExpress.XtraEditors.LabelControl labelControl24;
        private DevExpress.XtraEditors.TextEdit textActivationIdPc;
        private DevExpress.XtraEditors.SimpleButton buttonActivationCustom;
        private DevExpress.XtraEditors.LabelControl labelControl25;
        private DevExpress.XtraEditors.CheckEdit checkActivationNo;
        private DevExpress.XtraEditors.LabelControl labelActivationText1;
        private DevExpress.XtraEditors.SimpleButton buttonActivationPrevious;
        private DevExpress.XtraEditors.SimpleButton buttonActivationNext;
        private DevExpress.XtraEditors.SpinEdit spinEditTotalLicense;
        private DevExpress.XtraEditors.LookUpEdit lookupActivationLicenseType;
        private DevExpress.XtraEditors.SimpleButton buttonActivationImport;

        #endregion
        #region Events
        public event EventHandler PreviousClick;
        public event EventHandler NextClick;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the componente SW abilitata table.
        /// </summary>
        /// <value>The componente SW abilitata table.</value>
        public DataTable ComponenteSWAbilitataTable
        {
            get { return this.componenteSWAbilitataTable; }

            set { this.componenteSWAbilitataTable = value; }
        }

        /// <summary>
        /// Gets or sets the connection string builder.
        /// </summary>
        /// <value>The connection string builder.</value>
        public SqlConnectionStringBuilder ConnectionStringBuilder
        {
            get { return this.connectionStringBuilder; }

            set { this.connectionStringBuilder = value; }
        }

        /// <summary>
        /// Gets or sets the licensed to.
        /// </summary>
        /// <value>The licensed model.</value>
        public string ActivationLicensedTo
        {
            get { return this.activationLicensedTo; }

            set { this.activationLicensedTo = value; }
        }

        /// <summary>
        /// Gets or sets the module table.
        /// </summary>
        /// <value>The module table.</value>
        public DataTable ModuleTable
        {
            get { return this.moduleTable; }

            set { this.moduleTable = value; }
        }

        /// <summary>
        /// Gets or sets the delay activation.
        /// </summary>
        /// <value>The delay activation.</value>
        public bool DelayActivation
        {
            get { return this.delayActivation; }

            set { this.delayActivation = value; }
        }

        /// <summary>
        /// Gets or sets the is update.
        /// </summary>
        /// <value>The is update.</value>
        public bool IsUpdate
        {
            get { return this.isUpdate; }

            set { this.isUpdate = value; }
        }

        /// <summary>
        /// Gets or sets the id azienda.
        /// </summary>
        /// <value>The id azienda.</value>
        public int IDAzienda
        {
            get { return this.idAzienda; }

            set { this.idAzienda = value; }
        }

        /// <summary>
        /// Gets or sets the Id Utente Amministratore
        /// </summary>
        public int IDUtenteAmministratore
        {
            get { return this.idUtenteAmministratore; }

            set { this.idUtenteAmministratore = value; }
        }

        public string Utente
        {
            get { return this.utente; }

            set { this.utente = value; }
        }

        private string utente = string.Empty;

        private System.ComponentModel.IContainer components = null;
        #endregion
        #region DllImport

        /// <summary>
        /// Native check of the tab-separated module string built by GetModules; Validate treats any
        /// nonzero result as a pass.
        /// </summary>
        [DllImport("dmtNETprchk.dll")]
        private static extern uint CheckSWConf(string psSWConf);

        /// <summary>
        /// Native call that writes this machine's hardware id into the supplied buffer.
        /// </summary>
        [DllImport("dmtNETprchk.dll")]
        private static extern uint GetPCHWID(StringBuilder idHW);


        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationControl" /> class.
        /// </summary>
        public ActivationControl()
        {
            // InitDatasource must run before InitControls, which appends the custom entry to the
            // list that InitDatasource loads and binds it to the lookup.
            this.InitializeComponent();

            this.InitDatasource();
            this.InitControls();

            this.delayActivation = false;
        }
        protected virtual void OnNextClick(EventArgs args)
        {
            // Copying the delegate first keeps a handler removed between the null check and the
            // call from causing a NullReferenceException.
            EventHandler nextClick = this.NextClick;

            if (nextClick != null)
            {
                nextClick(this, args);
            }
        }

        protected virtual void OnPreviousClick(EventArgs args)
        {
            EventHandler previousClick = this.PreviousClick;

            if (previousClick != null)
            {
                previousClick(this, args);
            }
        }

        #region Private Method
        /// <summary>
        /// Initializes the controls.
        /// </summary>
        private void InitControls()
        {
            // The custom entry is appended last; OpenCustomActivationForm and
            // OpenImportActivationForm pick it with Count - 1, so nothing may be added after it.
            this.datasourceLicenza.Add(new License(LICENZAPERSONALIZZATA));
            this.lookupActivationLicenseType.Properties.DataSource = this.datasourceLicenza;
            this.lookupActivationLicenseType.Properties.BestFit();

            this.labelActivationText1.Text = Lorbemex.LorvaRex.Provisioning.Properties.Resources.WizardActivationText1;

            this.buttonActivationNext.Enabled = false;

            string hwid = this.GetHWID();
            // Groups the hardware id in fours for display, so it needs at least 16 characters or
            // Substring throws; 0123456789ABCDEF becomes 0123-4567-89AB-CDEF. InitLicenceRow and
            // the import strip the dashes again.
            this.textActivationIdPc.Text = hwid.Substring(0, 4) + "-" + hwid.Substring(4, 4) + "-" + hwid.Substring(8, 4) + "-" + hwid.Substring(12, 4);

            // The count spinner stays off until a predefined license is chosen (see
            // lookupActivationLicenseType_EditValueChanged).
            this.spinEditTotalLicense.Enabled = false;
        }

        /// <summary>
        /// Initializes the datasource.
        /// </summary>
        private void InitDatasource()
        {
            DatabaseConfigurationData licenseAndModule = new DatabaseConfigurationData();
            this.moduleTable = licenseAndModule.ModuleTable;

            this.datasourceLicenza = licenseAndModule.LicenseList;
        }

        /// <summary>
        /// Initializes the is update.
        /// </summary>
        private void InitIsUpdate()
        {
            List<string> moduleList = new List<string>();
            License licenseToSelect = null;

            foreach (DataRow dataRow in this.componenteSWAbilitataTable.Rows)
            {
                if (dataRow["NumeroLicenze"] != DBNull.Value && Convert.ToInt32(dataRow["NumeroLicenze"]) != 0)
                {
                    string nomeComponenteSW = (string)dataRow["NomeCompSW"];

                    // Single quotes are doubled so a name containing an apostrophe stays a valid
                    // DataTable filter literal; names with no row in moduleTable are ignored.
                    DataRow[] row = this.moduleTable.Select("NomeCompSW ='" + nomeComponenteSW.Replace("'", "''") + "'", "NomeCompSW");

                    if (row.Length != 0)
                    {
                        row[0]["NumeroLicenze"] = dataRow["NumeroLicenze"];

                        moduleList.Add(nomeComponenteSW);
                    }
                }
            }

            if (moduleList.Count > 0)
            {
                foreach (License license in this.datasourceLicenza)
                {
                    // A license is a candidate until one restored module is missing from it; a
                    // license whose Modules is null is never rejected, so it is chosen if the loop
                    // reaches it.
                    licenseToSelect = license;
                    foreach (string module in moduleList)
                    {
                        if (license.Modules != null && !license.Modules.Contains(module))
                        {
                            licenseToSelect = null;
                            break;
                        }
                    }
                    if (licenseToSelect != null) break;
                }
            }

            if (licenseToSelect != null)
            {
                this.lookupActivationLicenseType.EditValue = licenseToSelect;
            }
            else
            {
                if (moduleList.Count > 0)
                {
                    // Only the displayed text is set, not EditValue, so with no match the lookup
                    // shows the custom label.
                    this.lookupActivationLicenseType.Text = LICENZAPERSONALIZZATA;
                }
            }
        }

        /// <summary>
        /// Enables the button activation next.
        /// </summary>
        private void EnableButtonActivationNext()
        {
            if (this.lookupActivationLicenseType.EditValue != null && this.lookupActivationLicenseType.EditValue.ToString() == LICENZAPERSONALIZZATA)
            {
                this.buttonActivationNext.Enabled = true;
            }
            else if (this.lookupActivationLicenseType.EditValue != null && this.lookupActivationLicenseType.EditValue.ToString() != string.Empty)
            { 
                this.buttonActivationNext.Enabled = true;
            }
            else
                this.buttonActivationNext.Enabled = false;
               
        }

        /// <summary>
        /// Opens the custom activation form.
        /// </summary>
        private void OpenCustomActivationForm()
        {
            // Null counts become 0 first so the dialog and later Convert.ToInt32 calls never see
            // DBNull.
            this.ChangeNullValue();
            ComponentActiveDialog componentActiveDialog = new ComponentActiveDialog();

            // For a predefined license its counts are written into moduleTable before the dialog
            // opens, so the dialog starts from that license's modules.
            if (this.lookupActivationLicenseType.EditValue != null && !this.lookupActivationLicenseType.EditValue.Equals(LICENZAPERSONALIZZATA))
                this.SetLicenseNumberToModules();

            componentActiveDialog.DataSource = this.ModuleTable;
            if (componentActiveDialog.ShowDialog() == DialogResult.OK)
            {
                if (componentActiveDialog.CustomLicense)
                {
                    // Once the user has built a custom set, the last list entry (the custom one)
                    // is selected so that Next does not overwrite the table with predefined
                    // counts.
                    this.lookupActivationLicenseType.EditValue = this.datasourceLicenza[this.datasourceLicenza.Count - 1];
                    this.spinEditTotalLicense.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Opens the import activation form.
        /// </summary>
	    private void OpenImportActivationForm()
        {
            ActivationImport activationImport = new ActivationImport();
            if (activationImport.ShowDialog() == DialogResult.OK)
            {
                Recordset recordset = new RecordsetClass();
                try
                {
                    // With no connection given, ADO opens the path as a persisted recordset file;
                    // a file in any other format throws and reaches the catch below.
                    recordset.Open(activationImport.FilePath, Type.Missing, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockBatchOptimistic, -1);

                    DataSet dataSet = new DataSet();
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter();
                    // AddWithKey brings the key information into the DataSet along with the
                    // columns.
                    dataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;

                    int i = dataAdapter.Fill(dataSet, recordset, "ADODB.RecordSet");

                    string idPcCorrente = textActivationIdPc.Text.Replace("-", "");
                    // Select(...)[0] throws IndexOutOfRangeException when the file lacks that row;
                    // the catch below reports this as an invalid license file.
                    string idpcFile = Convert.ToString(dataSet.Tables[0].Select("Modulo = 'IDHW____'")[0]["Descrizione"]).Trim();
				    string telease = Convert.ToString(dataSet.Tables[0].Select("Modulo = 'VERSION_'")[0]["Descrizione"]).Trim();

				    string ltelease;
				    using (System.Data.DataView dataView = new DataView(this.moduleTable))
				    {
					    dataView.Sort = "NomeCompSW";
					    // Find needs the Sort set above; if there is no version row it returns -1
					    // and the indexer throws into the catch.
					    int index = dataView.Find(VERSIONMODULE);
					    DataRow row = dataView[index].Row;
					    ltelease = Convert.ToString(row["Descrizione"]);						
				    }

                    // The version is checked before the hardware id, so a file failing both only
                    // shows the version message.
                    if (telease != ltelease)
                        MessageBox.Show("Attenzione! La versione Software installato non corrisponde a quella del file importato.", Lorbemex.LorvaRex.Provisioning.Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    else if (idpcFile != idPcCorrente)
                        MessageBox.Show("Attenzione! L'identificativo pc non corrisponde a quello del file importato.", Lorbemex.LorvaRex.Provisioning.Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    else
                    {
                        // All counts are cleared first so only modules listed in the file end up
                        // enabled.
                        foreach (DataRow row in this.moduleTable.Rows)
                        {
                            row["NumeroLicenze"] = 0;
                        }

                        string idSwFile = Convert.ToString(dataSet.Tables[0].Select("Modulo = 'IDSW____'")[0]["Descrizione"]).Trim();

                        // The serial is regrouped 4-5-2, matching the serial text box mask:
                        // A123BCDEF45 becomes A123-BCDEF-45. The code below is regrouped 4-4-4.
                        this.textActivationSerialNumber.Text = idSwFile.Substring(0, 4) + "-" + idSwFile.Substring(4, 5) + "-" + idSwFile.Substring(9, 2);
                        string codkeyFile = Convert.ToString(dataSet.Tables[0].Select("Modulo = 'CODKEY__'")[0]["Descrizione"]).Trim();
                        this.textActivationCode.Text = codkeyFile.Substring(0, 4) + "-" + codkeyFile.Substring(4, 4) + "-" + codkeyFile.Substring(8, 4);

                        // Finalmente posso caricare i valori delle licenze
                        foreach (DataRow row in dataSet.Tables[0].Rows)
                        {
                            var nomeCompSW = row["Modulo"].ToString();
                            // Skips the four activation-data rows of the file; every other Modulo
                            // must exist in moduleTable, or [0] throws and the whole import is
                            // reported invalid.
                            if ((nomeCompSW.CompareTo("CODKEY__") != 0) && (nomeCompSW.CompareTo("VERSION_") != 0) && (nomeCompSW.CompareTo("IDHW____")!= 0) && (nomeCompSW.CompareTo("IDSW____") != 0))
                                this.moduleTable.Select("NomeCompSW = '" + nomeCompSW.Replace("'", "''") + "'")[0]["NumeroLicenze"] = row["Valore"];
                        }

                        // Selecting the custom entry stops Next from replacing the imported counts
                        // with a predefined license's counts.
                        this.lookupActivationLicenseType.EditValue = this.datasourceLicenza[this.datasourceLicenza.Count - 1];
                        this.spinEditTotalLicense.Enabled = false;
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Attenzione! Impossibile importare in quanto il file selezionato non risulta essere un file di licenza valido!", Lorbemex.LorvaRex.Provisioning.Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
        
        /// <summary>
        /// Enables the control.
        /// </summary>
        private void EnableControl()
        {
            this.lookupActivationLicenseType.Enabled = !this.delayActivation;
            this.spinEditTotalLicense.Enabled = !this.delayActivation;
            this.textActivationCode.Enabled = !this.delayActivation;
            this.textActivationSerialNumber.Enabled = !this.delayActivation;
            this.buttonActivationCustom.Enabled = !this.delayActivation;
        }
        
        /// <summary>
        /// Sets the actived modules.
        /// </summary>
        private void SetActivedModules()
        {
            this.InitLicenceRow();
            this.SetLicenseNumberToModules();
        }

        /// <summary>
        /// Sets the license number to modules.
        /// </summary>
        private void SetLicenseNumberToModules()
        {
            License license = (License)this.lookupActivationLicenseType.EditValue;
			if (license.DescrizioneLicenza.CompareTo(LICENZAPERSONALIZZATA) == 0)
				return;

            foreach (DataRow row in this.moduleTable.Rows)
            {
				if ((Convert.ToString(row["NomeCompSW"]).CompareTo(CODKEYMODULE) != 0) &&
					(Convert.ToString(row["NomeCompSW"]).CompareTo(VERSIONMODULE) != 0) &&
					(Convert.ToString(row["NomeCompSW"]).CompareTo(IDHWMODULE) != 0) &&
					(Convert.ToString(row["NomeCompSW"]).CompareTo(SERIALMODULE) != 0))				
                {
					// A module gets the spinner value only if the license lists it and its row is
					// visible; every other ordinary module gets 0. With the spinner at 3, a
					// listed, visible module gets 3.
					if (license.Modules.Contains(Convert.ToString(row["NomeCompSW"])) && Convert.ToBoolean(row["Visibile"]))
                        row["NumeroLicenze"] = this.spinEditTotalLicense.Value;
                    else
                        row["NumeroLicenze"] = 0;
                }
            }
        }
        
        /// <summary>
        /// Gets the modules.
        /// </summary>
        /// <returns></returns>
        private string GetModules()
        {
            this.ChangeNullValue();

            // An empty filter returns every row, sorted by component code; an empty table makes
            // rows[0] throw.
            DataRow[] rows = this.moduleTable.Select(string.Empty, "NomeCompSW");
            StringBuilder moduleNumberList = new StringBuilder();

            DataRow myDataRow = rows[0];
            // The first row skips the DBNull check and relies on ChangeNullValue above having
            // turned nulls into 0.
            if (Convert.ToInt32(myDataRow["NumeroLicenze"]) > 0)
                moduleNumberList.AppendFormat("{0}\t{1}\t{2}", myDataRow["NomeCompSW"], myDataRow["Descrizione"], myDataRow["NumeroLicenze"]);

            for (int i = 1; i < rows.Length; i++)
            {
                DataRow row = rows[i];

                if (row["NomeCompSW"].ToString() == IDHWMODULE)
                    moduleNumberList.AppendFormat("\t{0}\t{1}{2}\t{3}", row["NomeCompSW"], row["Descrizione"], "XYZ", row["NumeroLicenze"]);
                else if (row["NumeroLicenze"] != DBNull.Value && Convert.ToInt32(row["NumeroLicenze"]) > 0)
                    moduleNumberList.AppendFormat("\t{0}\t{1}\t{2}", row["NomeCompSW"], row["Descrizione"], row["NumeroLicenze"]);
            }

            return moduleNumberList.ToString();
        }

        #region ChangeNullValue
        /// <summary>
        /// Changes the null value.
        /// </summary>
        private void ChangeNullValue()
        {
            DataRow[] rows = this.moduleTable.Select("NumeroLicenze is Null", "NumeroLicenze");

            if (rows.Length != 0)
            {
                foreach (DataRow dataRow in rows)
                {
                    if (dataRow["NumeroLicenze"] == DBNull.Value)
                        dataRow["NumeroLicenze"] = 0;
                }
            }
        }
        
        #endregion ChangeNullValue
    
        #region Validate
        /// <summary>
        /// Validates.
        /// </summary>
        /// <param name="idHW">The id HW.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="key">The key.</param>
        /// <returns>
        /// 	<c>true</c> if valid.
		/// <c>false</c> if not.
        /// </returns>
        private bool Validate(string idHW, string serialNumber, string key)
        {
	        uint result = CheckSWConf(this.GetModules());
	        if (result != 0)
				return true;
	        else
				return false;
        }
        #endregion Validate

        #region GetHWID
        private string GetHWID()
        {
            // The buffer starts at a capacity of 16 characters, the length that InitControls
            // splits into four groups.
            StringBuilder hwid = new StringBuilder(16);
            GetPCHWID(hwid);

            return hwid.ToString();
        }
        #endregion GetHWID
        /// <summary>
        /// Inits the license row.
        /// </summary>
	    private void InitLicenceRow()
        {
					string idHW = this.textActivationIdPc.Text.Replace("-", "");
					string serialNumber = this.textActivationSerialNumber.Text.Replace("-", "");
					string key = this.textActivationCode.Text.Replace("-", "");

                using (DataView dataView = new DataView(this.moduleTable))
                {
                    dataView.Sort = "NomeCompSW";
                    // Find returns -1 when a special row is missing, and dataView[-1] then throws;
                    // the table must contain all four codes.
                    int index = dataView.Find(CODKEYMODULE);
                    DataRow row = dataView[index].Row;
                    row["NumeroLicenze"] = 1;
                    row["Descrizione"] = key;
                    index = dataView.Find(SERIALMODULE);
                    row = dataView[index].Row;
                    row["NumeroLicenze"] = 1;
                    row["Descrizione"] = serialNumber;
                    index = dataView.Find(IDHWMODULE);
                    row = dataView[index].Row;
                    row["NumeroLicenze"] = 1;
                    row["Descrizione"] = idHW;
                    index = dataView.Find(VERSIONMODULE);
                    row = dataView[index].Row;
                    // Only the count of the version row is set; its description is kept as loaded
                    // and compared by the import.
                    row["NumeroLicenze"] = 1;
                }
        }

        #endregion Private Method

        #region Event

        /// <summary>
        /// Texts the edit value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void text_EditValueChanged(object sender, EventArgs e)
        {
            this.EnableButtonActivationNext();
        }

        /// <summary>
        /// Handles the EditValueChanged event of the lookupActivationLicenseType control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void lookupActivationLicenseType_EditValueChanged(object sender, EventArgs e)
        {
            this.EnableButtonActivationNext();

            if (this.lookupActivationLicenseType.EditValue != null)
            {
                if (this.lookupActivationLicenseType.EditValue.ToString() == LICENZAPERSONALIZZATA)
                    this.spinEditTotalLicense.Enabled = false;
                else
                    this.spinEditTotalLicense.Enabled = true;
            }
            else
                this.spinEditTotalLicense.Enabled = false;
        }

        /// <summary>
        /// Handles the Click event of the buttonActivationPrevious control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonActivationPrevious_Click(object sender, EventArgs e)
        {
            this.OnPreviousClick(EventArgs.Empty);
        }

        /// <summary>
        /// Handles the Click event of the buttonActivationNext control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
	    private void buttonActivationNext_Click(object sender, EventArgs e)
        {
            // A delayed activation moves on without writing or checking anything.
            if (this.delayActivation)
            {
                this.OnNextClick(EventArgs.Empty);
            }
            else
            {
                // EditValue is not null-checked here; this relies on Next being enabled only with
                // a non-empty selection whenever activation is not delayed.
                if (this.lookupActivationLicenseType.EditValue.ToString() != LICENZAPERSONALIZZATA)
                    this.SetActivedModules();
                else
                    this.InitLicenceRow();

                // The typed values still contain dashes, but Validate does not use its arguments.
                if (this.Validate(this.textActivationIdPc.Text, this.textActivationSerialNumber.Text, this.textActivationCode.Text))
                    this.OnNextClick(EventArgs.Empty);
                else
                {
                    MessageBox.Show("Attenzione! I dati inseriti sono errati o incompleti. Impossibile proseguire.", Lorbemex.LorvaRex.Provisioning.Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Handles the Load event of the ActivationControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
	    private void ActivationControl_Load(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Handles the CheckedChanged event of the checkActivationNo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void checkActivationNo_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkActivationNo.Checked)
            {
                AssemblyProductAttribute productAttibute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(this.GetType().Assembly, typeof(AssemblyProductAttribute));
                MessageBox.Show(Lorbemex.LorvaRex.Provisioning.Properties.Resources.WizardActivationDelayMessage, productAttibute.Product, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            this.delayActivation = this.checkActivationNo.Checked;

            if (this.delayActivation)
                this.buttonActivationNext.Enabled = true;
            else
                this.EnableButtonActivationNext();

            this.EnableControl();
        }

        /// <summary>
        /// Handles the Click event of the buttonActivationCustom control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonActivationCustom_Click(object sender, EventArgs e)
        {
            this.OpenCustomActivationForm();
        }

        /// <summary>
        /// Handles the Click event of the buttonActivationImport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonActivationImport_Click(object sender, EventArgs e)
        {
            this.OpenImportActivationForm();
        }

        /// <summary>
        /// Labels the activation guide_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void labelActivationGuide_Click(object sender, EventArgs e)
        {
            this.ChangeNullValue();

            // For a predefined license the table is refreshed first so the document shows the
            // counts of the current selection.
            if (this.lookupActivationLicenseType.EditValue != null && this.lookupActivationLicenseType.EditValue.ToString() != LICENZAPERSONALIZZATA)
                this.SetActivedModules();

            RichTextBox richTextDoc = new RichTextBox();
            richTextDoc.Rtf = Lorbemex.LorvaRex.Provisioning.Properties.Resources.TemplateRichiestaAttivazione;
            richTextDoc.Rtf = richTextDoc.Rtf.Replace("**INTESTATARIO**", this.activationLicensedTo);

            // A non-empty Utente is shown as an administrator; otherwise both user placeholders
            // get "-".
            if (this.Utente != string.Empty)
			{
				richTextDoc.Rtf = richTextDoc.Rtf.Replace("**TIPOUTENTE**", "Amministratore");
				richTextDoc.Rtf = richTextDoc.Rtf.Replace("**UTENTE**", this.Utente);
			}
			else
			{
				richTextDoc.Rtf = richTextDoc.Rtf.Replace("**TIPOUTENTE**", "-");
				richTextDoc.Rtf = richTextDoc.Rtf.Replace("**UTENTE**", "-");
			}

            richTextDoc.Rtf = richTextDoc.Rtf.Replace("**EMAIL**", this.email);
            
			DataRow[] dr = this.moduleTable.Select("NomeCompSW = '**VERS__'");
			if (dr.Length > 0)
				richTextDoc.Rtf = richTextDoc.Rtf.Replace("****VERS__**", Convert.ToString(dr[0]["Descrizione"]));
			else
				richTextDoc.Rtf = richTextDoc.Rtf.Replace("****VERS__**", "-");
			
			DatabaseConfigurationData dcd = new DatabaseConfigurationData();
            richTextDoc.Rtf = richTextDoc.Rtf.Replace("**RELEASE**", dcd.ReleaseVersion);
            richTextDoc.Rtf = richTextDoc.Rtf.Replace("**DATAINS**", DateTime.Today.ToShortDateString());


            string tempfilename = Path.GetTempFileName();
            // The name comes from a fresh temporary file name with its extension replaced by .rtf,
            // so the shell recognizes the document type.
            tempfilename = Path.ChangeExtension(tempfilename, ".rtf");

            StreamWriter streamWriterTemplate = File.CreateText(tempfilename);

            // The three code placeholders get the text box values, dashes included.
            richTextDoc.Rtf = richTextDoc.Rtf.Replace("***IDSW___**", this.textActivationSerialNumber.Text);
            richTextDoc.Rtf = richTextDoc.Rtf.Replace("***IDHW___**", this.textActivationIdPc.Text);
            richTextDoc.Rtf = richTextDoc.Rtf.Replace("****CODKEY**", this.textActivationCode.Text);

            // Starts at index 4 in stored row order; the special placeholders were already
            // replaced above. A count of 0 prints as "-", e.g. a module row with 0 fills its
            // placeholder with "-", one with 2 with "2".
            for (int i = 4; i < this.moduleTable.Rows.Count; i++)
			{
				var row = this.moduleTable.Rows[i];
				string codiceModulo = "**" + Convert.ToString(row["NomeCompSW"]) + "**";
				string numeroLicenze = Convert.ToString(row["NumeroLicenze"]);
				if (numeroLicenze == "0")
					numeroLicenze = "-";
				richTextDoc.Rtf = richTextDoc.Rtf.Replace(codiceModulo, numeroLicenze);
			}

			streamWriterTemplate.Write(richTextDoc.Rtf);
			streamWriterTemplate.Close();

			// Starting a process on a document path relies on shell execution to open it with the
			// program associated with .rtf.
			Process process = new Process();
			process.EnableRaisingEvents = false;
			process.StartInfo.FileName = tempfilename;     
			process.Start(); 

        }

        #region LookupActivationLicensedToQueryPopup
        /// <summary>
        /// Handles the QueryPopUp event of the lookUpEditActivationLicensedTo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        private void lookUpEditActivationLicensedTo_QueryPopUp(object sender, CancelEventArgs e)
        {
            // Company names are only loaded when the wizard is updating an existing installation.
            if (!this.IsUpdate)
                return;

            this.PopolateCompanyNameLookup();
        }

        /// <summary>
        /// Populates the company name lookup.
        /// </summary>
        private void PopolateCompanyNameLookup()
        {
            if (this.ConnectionStringBuilder != null)
            {
                // The connection timeout comes from the provisioning registry settings before the
                // connection string is read.
                this.ConnectionStringBuilder.ConnectTimeout = ProvisioningRegistrySettings.Instance.ConnectionTimeout;

                SqlConnection sqlConnection = new SqlConnection(this.ConnectionStringBuilder.ConnectionString);
                SqlDataAdapter companyDataAdapter = new SqlDataAdapter("Select Azienda.IDAzienda, Anagrafica.Anagrafica, Anagrafica.Nome , Valuta.Valuta From Anagrafica INNER JOIN Azienda ON Anagrafica.IDAnagrafica = Azienda.IDAnagrafica LEFT JOIN Valuta on Anagrafica.IDValuta = Valuta.IDValuta", sqlConnection);
                DataTable companyTable = new DataTable();

                // Fill opens and closes the connection itself.
                companyDataAdapter.Fill(companyTable);
                

                // Rows with a non-empty Anagrafica get display text "name first (currency)": X, Y
                // and EUR become "X Y (EUR)".
                foreach (DataRow companyRow in companyTable.Rows)
                    if (companyRow["Anagrafica"] != DBNull.Value && companyRow["Anagrafica"].ToString() != string.Empty)
                        companyRow["Anagrafica"] = string.Format("{0} {1} ({2})", companyRow["Anagrafica"], companyRow["Nome"], companyRow["Valuta"]);
            }
        }
        #endregion LookupActivationLicensedToQueryPopup
        #region SetActivationDataOnUpdate
        /// <summary>
        /// Sets the activation data on update.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="idActivationLicenseTo">The id activation license to.</param>
        /// <param name="activationLicenseToName">Name of the activation license to.</param>
        /// <param name="email">The email.</param>
        /// <param name="seriale">The seriale.</param>
        public void SetActivationDataOnUpdate(DataTable dataTable, int idActivationLicenseTo, string activationLicenseToName, string email, string seriale)
        {
            componenteSWAbilitataTable = dataTable;
            this.email = email;
            // The serial is assigned as given and goes through the text box mask, and its
            // EditValueChanged handler re-evaluates Next.
            textActivationSerialNumber.Text = seriale;

            if (IsUpdate)
                this.InitIsUpdate();

            this.SetLookupActivationToValue(idActivationLicenseTo, activationLicenseToName);
        }

        /// <summary>
        /// Sets the lookup activation to value.
        /// </summary>
        /// <param name="idActivationLicenseTo">The id activation license to.</param>
        /// <param name="activationLicenseToName">Name of the activation license to.</param>
        private void SetLookupActivationToValue(int idActivationLicenseTo, string activationLicenseToName)
        {
            DataTable rowTable = new DataTable();
            rowTable.Columns.Add(new DataColumn("Anagrafica", typeof(string)));
            rowTable.Columns.Add(new DataColumn("IDAzienda", typeof(int)));
            DataRow row = rowTable.NewRow();

            this.idAzienda = idActivationLicenseTo;
            this.activationLicensedTo = activationLicenseToName;

            row["Anagrafica"] = activationLicenseToName;
            row["IDAzienda"] = idActivationLicenseTo;
            rowTable.Rows.Add(row);
            rowTable.AcceptChanges();
        }
        #endregion
        #endregion Event

        #region NON USATI
        private void labelActivationFromInternet_Click(object sender, EventArgs e)
        {
            MessageBox.Show("TODO: quale indirizzo aprire??");
        }
        #endregion NON USATI

        #region Component Designer generated code

        /// <summary>
        /// Releases the resources used by the control.
        /// </summary>
        /// <param name="disposing">true to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit dispose, not from a finalizer.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and wires the controls. The masks allow the unlock code only as three groups of
        /// four hex digits and the serial as a letter with three digits, then five and two
        /// alphanumerics. The spinner accepts whole numbers from 1 to 99, and the hardware id box
        /// is read-only.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelActivationGuide = new DevExpress.XtraEditors.LabelControl();
            this.groupActivation = new DevExpress.XtraEditors.GroupControl();
            this.buttonActivationImport = new DevExpress.XtraEditors.SimpleButton();
            this.lookupActivationLicenseType = new DevExpress.XtraEditors.LookUpEdit();
            this.spinEditTotalLicense = new DevExpress.XtraEditors.SpinEdit();
            this.labelControl7 = new DevExpress.XtraEditors.LabelControl();
            this.textActivationCode = new DevExpress.XtraEditors.TextEdit();
            this.labelControl23 = new DevExpress.XtraEditors.LabelControl();
            this.textActivationSerialNumber = new DevExpress.XtraEditors.TextEdit();
            this.labelControl24 = new DevExpress.XtraEditors.LabelControl();
            this.textActivationIdPc = new DevExpress.XtraEditors.TextEdit();
            this.buttonActivationCustom = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl25 = new DevExpress.XtraEditors.LabelControl();
            this.checkActivationNo = new DevExpress.XtraEditors.CheckEdit();
            this.labelActivationText1 = new DevExpress.XtraEditors.LabelControl();
            this.buttonActivationPrevious = new DevExpress.XtraEditors.SimpleButton();
            this.buttonActivationNext = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.groupActivation)).BeginInit();
            this.groupActivation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookupActivationLicenseType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditTotalLicense.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textActivationCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textActivationSerialNumber.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textActivationIdPc.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkActivationNo.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelActivationGuide
            // 
            this.labelActivationGuide.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelActivationGuide.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelActivationGuide.Appearance.ForeColor = System.Drawing.Color.Green;
            this.labelActivationGuide.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelActivationGuide.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelActivationGuide.Location = new System.Drawing.Point(292, 392);
            this.labelActivationGuide.Name = "labelActivationGuide";
            this.labelActivationGuide.Size = new System.Drawing.Size(311, 26);
            this.labelActivationGuide.TabIndex = 8;
            this.labelActivationGuide.Text = "Clicca qui per generare un documento con le istruzioni dettagliate per la richiesta del codice di attivazione";
            this.labelActivationGuide.Click += new System.EventHandler(this.labelActivationGuide_Click);
            // 
            // groupActivation
            // 
            this.groupActivation.Appearance.BackColor = System.Drawing.Color.White;
            this.groupActivation.Appearance.Options.UseBackColor = true;
            this.groupActivation.Controls.Add(this.buttonActivationImport);
            this.groupActivation.Controls.Add(this.lookupActivationLicenseType);
            this.groupActivation.Controls.Add(this.spinEditTotalLicense);
            this.groupActivation.Controls.Add(this.labelControl7);
            this.groupActivation.Controls.Add(this.textActivationCode);
            this.groupActivation.Controls.Add(this.labelControl23);
            this.groupActivation.Controls.Add(this.textActivationSerialNumber);
            this.groupActivation.Controls.Add(this.labelControl24);
            this.groupActivation.Controls.Add(this.textActivationIdPc);
            this.groupActivation.Controls.Add(this.buttonActivationCustom);
            this.groupActivation.Controls.Add(this.labelControl25);
            this.groupActivation.Location = new System.Drawing.Point(271, 175);
            this.groupActivation.Name = "groupActivation";
            this.groupActivation.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.groupActivation.Size = new System.Drawing.Size(350, 211);
            this.groupActivation.TabIndex = 0;
            this.groupActivation.Text = "Licenza d'uso";
            // 
            // buttonActivationImport
            // 
            this.buttonActivationImport.Location = new System.Drawing.Point(127, 182);
            this.buttonActivationImport.Name = "buttonActivationImport";
            this.buttonActivationImport.Size = new System.Drawing.Size(213, 23);
            this.buttonActivationImport.TabIndex = 13;
            this.buttonActivationImport.Text = "Importa file di licenza...";
            this.buttonActivationImport.Click += new System.EventHandler(this.buttonActivationImport_Click);
            // 
            // lookupActivationLicenseType
            // 
            this.lookupActivationLicenseType.Location = new System.Drawing.Point(127, 31);
            this.lookupActivationLicenseType.Name = "lookupActivationLicenseType";
            this.lookupActivationLicenseType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookupActivationLicenseType.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("DescrizioneLicenza", "Descrizione")});
            this.lookupActivationLicenseType.Properties.DisplayMember = "DescrizioneLicenza";
            this.lookupActivationLicenseType.Properties.NullText = "";
            this.lookupActivationLicenseType.Properties.PopupFormMinSize = new System.Drawing.Size(140, 0);
            this.lookupActivationLicenseType.Properties.ShowFooter = false;
            this.lookupActivationLicenseType.Properties.ShowHeader = false;
            this.lookupActivationLicenseType.Properties.ShowLines = false;
            this.lookupActivationLicenseType.Size = new System.Drawing.Size(158, 20);
            this.lookupActivationLicenseType.TabIndex = 2;
            this.lookupActivationLicenseType.EditValueChanged += new System.EventHandler(this.lookupActivationLicenseType_EditValueChanged);
            // 
            // spinEditTotalLicense
            // 
            this.spinEditTotalLicense.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spinEditTotalLicense.Location = new System.Drawing.Point(291, 31);
            this.spinEditTotalLicense.Name = "spinEditTotalLicense";
            this.spinEditTotalLicense.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEditTotalLicense.Properties.IsFloatValue = false;
            this.spinEditTotalLicense.Properties.Mask.EditMask = "N00";
            this.spinEditTotalLicense.Properties.MaxLength = 2;
            this.spinEditTotalLicense.Properties.MaxValue = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.spinEditTotalLicense.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spinEditTotalLicense.Size = new System.Drawing.Size(49, 20);
            this.spinEditTotalLicense.TabIndex = 3;
            // 
            // labelControl7
            // 
            this.labelControl7.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl7.Location = new System.Drawing.Point(7, 154);
            this.labelControl7.Name = "labelControl7";
            this.labelControl7.Size = new System.Drawing.Size(81, 13);
            this.labelControl7.TabIndex = 12;
            this.labelControl7.Text = "Codice di sblocco";
            // 
            // textActivationCode
            // 
            this.textActivationCode.Location = new System.Drawing.Point(127, 149);
            this.textActivationCode.Name = "textActivationCode";
            this.textActivationCode.Properties.Mask.EditMask = "[0-9A-F][0-9A-F][0-9A-F][0-9A-F]-[0-9A-F][0-9A-F][0-9A-F][0-9A-F]-[0-9A-F][0-9A-F][0-9A-F][0-9A-F]";
            this.textActivationCode.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.textActivationCode.Size = new System.Drawing.Size(213, 20);
            this.textActivationCode.TabIndex = 7;
            this.textActivationCode.EditValueChanged += new System.EventHandler(this.text_EditValueChanged);
            // 
            // labelControl23
            // 
            this.labelControl23.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl23.Location = new System.Drawing.Point(8, 127);
            this.labelControl23.Name = "labelControl23";
            this.labelControl23.Size = new System.Drawing.Size(71, 13);
            this.labelControl23.TabIndex = 10;
            this.labelControl23.Text = "Numero seriale";
            // 
            // textActivationSerialNumber
            // 
            this.textActivationSerialNumber.Location = new System.Drawing.Point(127, 123);
            this.textActivationSerialNumber.Name = "textActivationSerialNumber";
            this.textActivationSerialNumber.Properties.Mask.EditMask = "[A-Z]\\d\\d\\d-[0-9A-Z][0-9A-Z][0-9A-Z][0-9A-Z][0-9A-Z]-[0-9A-Z][0-9A-Z]";
            this.textActivationSerialNumber.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.textActivationSerialNumber.Size = new System.Drawing.Size(213, 20);
            this.textActivationSerialNumber.TabIndex = 6;
            this.textActivationSerialNumber.EditValueChanged += new System.EventHandler(this.text_EditValueChanged);
            // 
            // labelControl24
            // 
            this.labelControl24.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl24.Location = new System.Drawing.Point(7, 100);
            this.labelControl24.Name = "labelControl24";
            this.labelControl24.Size = new System.Drawing.Size(77, 13);
            this.labelControl24.TabIndex = 8;
            this.labelControl24.Text = "Identificativo pc";
            // 
            // textActivationIdPc
            // 
            this.textActivationIdPc.Location = new System.Drawing.Point(127, 97);
            this.textActivationIdPc.Name = "textActivationIdPc";
            this.textActivationIdPc.Properties.Appearance.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.textActivationIdPc.Properties.Appearance.Options.UseForeColor = true;
            this.textActivationIdPc.Properties.ReadOnly = true;
            this.textActivationIdPc.Size = new System.Drawing.Size(213, 20);
            this.textActivationIdPc.TabIndex = 5;
            this.textActivationIdPc.EditValueChanged += new System.EventHandler(this.text_EditValueChanged);
            // 
            // buttonActivationCustom
            // 
            this.buttonActivationCustom.Location = new System.Drawing.Point(127, 61);
            this.buttonActivationCustom.Name = "buttonActivationCustom";
            this.buttonActivationCustom.Size = new System.Drawing.Size(213, 23);
            this.buttonActivationCustom.TabIndex = 4;
            this.buttonActivationCustom.Text = LICENZAPERSONALIZZATA;
            this.buttonActivationCustom.Click += new System.EventHandler(this.buttonActivationCustom_Click);
            // 
            // labelControl25
            // 
            this.labelControl25.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl25.Location = new System.Drawing.Point(7, 32);
            this.labelControl25.Name = "labelControl25";
            this.labelControl25.Size = new System.Drawing.Size(114, 13);
            this.labelControl25.TabIndex = 3;
            this.labelControl25.Text = "Tipo e numero di licenze";
            // 
            // checkActivationNo
            // 
            this.checkActivationNo.Location = new System.Drawing.Point(269, 150);
            this.checkActivationNo.Name = "checkActivationNo";
            this.checkActivationNo.Properties.Caption = "Non abilitare da questa postazione";
            this.checkActivationNo.Size = new System.Drawing.Size(194, 19);
            this.checkActivationNo.TabIndex = 0;
            this.checkActivationNo.CheckedChanged += new System.EventHandler(this.checkActivationNo_CheckedChanged);
            // 
            // labelActivationText1
            // 
            this.labelActivationText1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelActivationText1.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelActivationText1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelActivationText1.Location = new System.Drawing.Point(7, 219);
            this.labelActivationText1.Name = "labelActivationText1";
            this.labelActivationText1.Size = new System.Drawing.Size(230, 13);
            this.labelActivationText1.TabIndex = 21;
            this.labelActivationText1.Text = "Blank";
            // 
            // buttonActivationPrevious
            // 
            this.buttonActivationPrevious.Location = new System.Drawing.Point(410, 431);
            this.buttonActivationPrevious.Name = "buttonActivationPrevious";
            this.buttonActivationPrevious.Size = new System.Drawing.Size(75, 23);
            this.buttonActivationPrevious.TabIndex = 11;
            this.buttonActivationPrevious.Text = "&Indietro";
            this.buttonActivationPrevious.Click += new System.EventHandler(this.buttonActivationPrevious_Click);
            // 
            // buttonActivationNext
            // 
            this.buttonActivationNext.Location = new System.Drawing.Point(491, 431);
            this.buttonActivationNext.Name = "buttonActivationNext";
            this.buttonActivationNext.Size = new System.Drawing.Size(130, 23);
            this.buttonActivationNext.TabIndex = 10;
            this.buttonActivationNext.Text = "&Avvia  DMT Professional";
            this.buttonActivationNext.Click += new System.EventHandler(this.buttonActivationNext_Click);
            // 
            // ActivationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = Lorbemex.LorvaRex.Provisioning.Properties.Resources.ActivationPage;
            this.Controls.Add(this.labelActivationGuide);
            this.Controls.Add(this.groupActivation);
            this.Controls.Add(this.checkActivationNo);
            this.Controls.Add(this.labelActivationText1);
            this.Controls.Add(this.buttonActivationPrevious);
            this.Controls.Add(this.buttonActivationNext);
            this.Name = "ActivationControl";
            this.Size = new System.Drawing.Size(640, 480);
            this.Load += new System.EventHandler(this.ActivationControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.groupActivation)).EndInit();
            this.groupActivation.ResumeLayout(false);
            this.groupActivation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookupActivationLicenseType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditTotalLicense.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textActivationCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textActivationSerialNumber.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textActivationIdPc.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkActivationNo.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
