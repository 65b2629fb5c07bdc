using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System.Data;
using Lorbemex.LorvaRex.Provisioning.Properties;
using Lorbemex.Provisioning.FileDat;
using System;
using System.Collections.Generic;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Second company-data page: activity, fiscal year, VAT settlement and the chart-of-accounts
    /// model copied into the new company. The wizard reads the choices through the public
    /// properties and handles navigation through PreviousClick and NextClick.
    /// </summary>
    public partial class CompanyData2Control : DevExpress.XtraEditors.XtraUserControl
    {
        public CompanyData2Control()
        {
            InitializeComponent();
            // InitializeComponent must run first, because the lists are added to the editors
            // created there.
            InitPopupControl();
            InitTaxLiquidation();
            InitModelloPDC();
        }

        private DataTable datasourceCodiciAttivita = null;
        private int idCodActivity;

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

        private void EnableControl()
        {
            // Next is enabled only once an activity code has been picked from the list.
            this.buttonCompanyData2Next.Enabled = idCodActivity != 0;
        }

        #endregion

        #region initializer

        private void CompanyData2Control_Load(object sender, EventArgs e)
        {
            this.labelCompanyData2Text1.Text = Resources.WizardCompanyData2Text1;
            EnableControl();
        }

        private void InitPopupControl()
        {
            FileDatReader reader = new FileDatReader(System.Reflection.Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DataResources", "CodiceAttivita.dat", out datasourceCodiciAttivita);

            Dictionary<string, string> toolTips = new Dictionary<string, string>();
            toolTips.Add("CodiceAttivita", "Codice");
            toolTips.Add("Descrizione", "Descrizione");

            GridLookupFactory lookupFactory = new GridLookupFactory(toolTips, datasourceCodiciAttivita);

            // resize popup
            lookupFactory.ContainerControl.MinimumSize = new System.Drawing.Size(0, 260);

            this.popupContainerEditCompanyData2CodActivity.Properties.PopupControl = lookupFactory.ContainerControl;
            this.popupContainerEditCompanyData2CodActivity.EditValue = string.Empty;
        }

        private void InitTaxLiquidation()
        {
            // The item value is what CompanyDataAction writes into TipoLiquidazioneIva.
            this.comboCompanyData2TaxLiquidation.Properties.Items.AddRange(new[]
            {
                new ImageComboBoxItem(Resources.ORDINARIO, 0, -1),
                new ImageComboBoxItem(Resources.SEMPLIFICATO, 1, -1)
            });
            this.comboCompanyData2TaxLiquidation.EditValue = 0;
        }

        private void InitModelloPDC()
        {
            // The models are those the new database is created with (ModelloPDC in the creation
            // data); 0 means no chart of accounts is copied.
            DataTable modelli;
            FileDatReader reader = new FileDatReader(System.Reflection.Assembly.GetExecutingAssembly(), null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DbArea.CreationDatFiles", "ModelloPDC.dat", out modelli);

            this.comboCompanyData2ModelloPDC.Properties.Items.Add(new ImageComboBoxItem("Nessun piano dei conti", 0, -1));
            foreach (DataRow row in modelli.Rows)
                this.comboCompanyData2ModelloPDC.Properties.Items.Add(new ImageComboBoxItem(Convert.ToString(row["ModelloPDC"]), Convert.ToInt32(row["IDModelloPDC"]), -1));
            this.comboCompanyData2ModelloPDC.EditValue = 0;
        }

        #endregion

        #region public properties

        // identificativo del codice attività scelto (0 se nessuno)
        public int IDCodActivity
        {
            get { return idCodActivity; }
        }

        // descrizione dell'attività dell'azienda
        public string CompanyActivity
        {
            get { return this.textCompanyData2Activity.Text; }
        }

        // data di inizio dell'esercizio
        public DateTime StartExercise
        {
            get { return this.dateCompanyData2StartExercise.Value.Date; }
        }

        // data di fine dell'esercizio
        public DateTime EndExercise
        {
            get { return this.dateCompanyData2EndExercise.Value.Date; }
        }

        // tipo di liquidazione IVA: 0 ordinario, 1 semplificato
        public int TaxLiquidation
        {
            get { return (int)this.comboCompanyData2TaxLiquidation.EditValue; }
        }

        // modello del piano dei conti da copiare (0 nessuno)
        public int IDModelloPDC
        {
            get { return (int)this.comboCompanyData2ModelloPDC.EditValue; }
        }

        #endregion

        #region event handle

        public event EventHandler PreviousClick;

        public event EventHandler NextClick;

        private void buttonCompanyData2Previous_Click(object sender, EventArgs e)
        {
            OnPreviousClick(EventArgs.Empty);
        }

        private void buttonCompanyData2Next_Click(object sender, EventArgs e)
        {
            OnNextClick(EventArgs.Empty);
        }

        private void dateCompanyData2StartExercise_ValueChanged(object sender, EventArgs e)
        {
            // The fiscal year lasts one year: a start on 1 July gives an end on 30 June.
            this.dateCompanyData2EndExercise.Value = this.dateCompanyData2StartExercise.Value.Date.AddYears(1).AddDays(-1);
        }

        // funzione di sviluppo degli attributi del codice attività richiamata in fase di chiusura della finestra di lookup
        private void popupContainerEditCompanyData2CodActivity_QueryCloseUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DataRowView current = (DataRowView)(this.popupContainerEditCompanyData2CodActivity.Properties.PopupControl.BindingContext[datasourceCodiciAttivita]).Current;

            // A null current row means nothing was picked, so the previous choice stays.
            if (current != null)
            {
                idCodActivity = Convert.ToInt32(current["IDCodiceAttivita"]);
                this.popupContainerEditCompanyData2CodActivity.EditValue = current["CodiceAttivita"];
                this.textCompanyData2Activity.Text = Convert.ToString(current["Descrizione"]);
            }
            EnableControl();
        }

        // eliminazione degli spazi iniziali e finali delle caselle mediante la funzione trim
        private void text_Leave(object sender, EventArgs e)
        {
            (sender as TextEdit).Text = (sender as TextEdit).Text.Trim();
        }

        #endregion
    }
}
