using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using System.Data;
using Lorbemex.LorvaRex.Provisioning.Properties;
using Lorbemex.Provisioning.FileDat;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public partial class CompanyData1Control : DevExpress.XtraEditors.XtraUserControl
    {
        public CompanyData1Control()
        {
            InitializeComponent();
            // InitializeComponent must run first, because InitPopupControl sets properties on the
            // town editor created there.
            InitPopupControl();
        }

        private DataTable datasourceComuni = null;
        private bool naturalPersonState;

 

        #region events handlers

        protected virtual void OnNextClick(EventArgs args)
        {
            // Copying the delegate to a local keeps a handler removed between the null check and
            // the call from causing a null reference.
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

        private void SetPersonState()
        {
            if (naturalPersonState)

                this.labelControl16.Text = "Cognome";
            else
                this.labelControl16.Text = "Ragione sociale";

            EnableControl();
        }

        private void EnableControl()
        {
            // First name and sex are editable only for a natural person. Their values stay in the
            // editors when the checkbox is cleared.
            this.textCompanyData1FirstName.Enabled = naturalPersonState;
            this.radioCompanyData1Sex.Enabled = naturalPersonState;
            // Next is enabled only when the surname or company name is non-blank and at least one
            // of VAT number or tax code is non-blank, all after trimming. For example, "  " plus
            // an empty tax code keeps Next disabled. First name and sex are never required, even
            // for a natural person.
            if (this.textCompanyData1LastName.Text.Trim() != string.Empty && (this.textCompanyData1VatCode.Text.Trim() != string.Empty || this.textCompanyData1TaxCode.Text.Trim() != string.Empty))
            {
                this.buttonCompanyData1Next.Enabled = true;
            }
            else
                this.buttonCompanyData1Next.Enabled = false;
        }

        #endregion

        #region initializer

        private void CompanyData1Control_Load(object sender, EventArgs e)
        {
            this.labelCompanyData1Text1.Text = Resources.WizardCompanyData1Text1;
            buttonCompanyData1Next.Enabled = false;
            // This forces company mode on load without reading the checkbox, so the checkbox is
            // expected to start unchecked.
            naturalPersonState = false;
            // This sets the label and the enabled editors to match company mode before the user
            // types anything.
            SetPersonState();
        }

        private void InitPopupControl()
        {
            // The town table must be loaded before the lookup factory is built, because the
            // factory receives it.
            InitDataSourceComuni();

            Dictionary<string, string> toolTips = new Dictionary<string, string>();
            toolTips.Add("Comune", "Comune");
            toolTips.Add("CAP", "CAP");
            toolTips.Add("SiglaProvincia", "Provincia");

            GridLookupFactory lookupFactory = new GridLookupFactory(toolTips, datasourceComuni);

            // resize popup
            lookupFactory.ContainerControl.MinimumSize = new System.Drawing.Size(0, 260);

            this.popupContainerEditCompanyData1City.Properties.PopupControl = lookupFactory.ContainerControl;
            this.popupContainerEditCompanyData1City.EditValue = string.Empty;
        }

        private void InitDataSourceComuni()
        {
            FileDatReader reader = new FileDatReader(System.Reflection.Assembly.GetExecutingAssembly(),null);
            reader.ReadFromManifestStream("Lorbemex.LorvaRex.Provisioning.DataResources", "Comune.dat", out datasourceComuni);
        }

        #endregion

        #region public properties

        public string ActivationLicensedTo
        {
            get
            {
                // For a natural person this is the surname, one space, then the first name. For
                // example, "Smith" and "Anna" give "Smith Anna". For a company it is only the
                // company name.
                return naturalPersonState ? this.textCompanyData1LastName.Text + " " + textCompanyData1FirstName.Text : this.textCompanyData1LastName.Text;
            }
        }

        public string Cap
        {
            get
            {
                return this.textCompanyData1PostalCode.Text;
            }
        }

        // attributo che punta alla riga selezionata del comune 
        public int IDComune
        {
            get
            {
                // This returns 0 when the popup has no binding context or no current row, so 0
                // means no town was picked.
                if (this.popupContainerEditCompanyData1City.Properties.PopupControl.BindingContext != null)
                {
                    // estrazione di un riferimento alla riga corrente associata al controllo di lookup dei comuni
                    System.Data.DataRowView current = (System.Data.DataRowView)this.popupContainerEditCompanyData1City.Properties.PopupControl.BindingContext[datasourceComuni].Current;

                    if (current != null)
                        return System.Convert.ToInt32(current["IDComune"]);
                }
                return 0;
            }
        }

        // attributo che punta alla colonna che contiene il nome della via
        public string Street
        {
            get
            {
                return this.textCompanyData1Address.Text;
            }
        }

        // attributo che punta alla colonna che contiene il numero di partita iva
        public string VatCode
        {
            get
            {
                return this.textCompanyData1VatCode.Text;
            }
        }

        // attributo che punta alla colonna che contiene il numero di codice fiscale
        public string TaxCode
        {
            get
            {
                return this.textCompanyData1TaxCode.Text;
            }
        }

        // attributo che punta alla colonna che contiene il  il sesso della persona
        public string Sex
        {
            get
            {
                return this.radioCompanyData1Sex.EditValue as string;
            }

        }

        // attributo che punta alla colonna che contiene il flag che indica se si tratta di persona fisica
        public bool NaturalPerson
        {
            get
            {
                // This reads the checkbox directly. It matches naturalPersonState only after
                // CheckedChanged has run.
                return checkCompanyData1NaturalPerson.Checked;
            }
        }

        // attributo che punta alla colonna che contiene il nome della persona
        public string FirstName
        {
            get
            {
                return this.textCompanyData1FirstName.Text;
            }

        }

        // attributo che punta alla colonna che contiene il cognome della persona
        public string LastName
        {
            get
             {
                return this.textCompanyData1LastName.Text;
            }
        }

        // attributo che punta alla colonna che contiene indirizzo email
        public string Email
        {
            get
            {
                return this.textCompanyData1Email.Text;
            }
        }

        // attributo che punta alla colonna che contiene il telefono
        public string Telefono
        {
            get
            {
                return this.textCompanyData1Tel.Text;
            }
        }

        #endregion

        #region event handle

        public event EventHandler PreviousClick;
       
        public event EventHandler NextClick;
        private void buttonCompanyData1Previous_Click(object sender, System.EventArgs e)
        {
            OnPreviousClick(EventArgs.Empty);
        }

        private void buttonCompanyData1Next_Click(object sender, System.EventArgs e)
        {
            OnNextClick(EventArgs.Empty);
        }

        private void checkCompanyData1NaturalPerson_CheckedChanged(object sender, EventArgs e)
        {
            this.naturalPersonState = checkCompanyData1NaturalPerson.Checked;

            // Index 0 selects the first item, "M", as the default sex. Index -1 clears the choice
            // so that Sex returns null for a company.
            if (naturalPersonState)
                radioCompanyData1Sex.SelectedIndex = 0;
            else
                radioCompanyData1Sex.SelectedIndex = -1;

            // This runs after the sex choice is set, so the enabled state is computed from the
            // final values.
            SetPersonState();
        }

        private void text_TextChanged(object sender, EventArgs e)
        {
            // Any change to the name or code fields re-evaluates whether Next can be used.
            EnableControl();
        }

        private void radioCompanyData1Sex_EditValueChanged(object sender, EventArgs e)
        {
            EnableControl();
        }

        // funzione di sviluppo degli attributi del comune della scheda richiamata in fase di chiusura della finestra di lookup
        private void popupContainerEditCompanyData1City_QueryCloseUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // estrazione di un riferimento alla riga corrente associata al controllo di lookup dei comuni
            DataRowView current = (System.Data.DataRowView)(this.popupContainerEditCompanyData1City.Properties.PopupControl.BindingContext[datasourceComuni]).Current;
            
            // A null current row means nothing was picked, so the town and postcode are left as
            // they were. The postcode editor accepts at most 5 digits.
            if (current != null)
            {
                // sviluppo degli attributi dopo aver verificato che l'utente abbia selezionato una riga
                this.popupContainerEditCompanyData1City.EditValue = current["Comune"];
                this.textCompanyData1PostalCode.Text = current["CAP"].ToString();
            }
        }

        // eliminazione degli spazi iniziali e finali delle caselle mediante la funzione trim
        private void text_Leave(object sender, EventArgs e)
        {
            (sender as TextEdit).Text = (sender as TextEdit).Text.Trim();
        }
        #endregion

    }
}
