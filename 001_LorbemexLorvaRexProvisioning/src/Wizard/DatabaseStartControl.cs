using System;
using DevExpress.XtraEditors;
using Lorbemex.LorvaRex.Provisioning.Properties;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Wizard page where the user chooses what to do with the database: 0 creates a new one,
    /// 1 updates an existing one, 2 connects to an existing one. The wizard reads the choice
    /// through SelectedIndex and handles navigation through PreviousClick and NextClick.
    /// </summary>
    public partial class DatabaseStartControl : XtraUserControl
    {
        public DatabaseStartControl()
        {
            InitializeComponent();
            this.labelDatabaseStartText1.Text = Resources.WizardDatabaseStartText1;
            this.labelDatabaseStartText2.Text = Resources.WizardDatabaseStartText2;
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

        /// <summary>
        /// The radio items carry the values 0, 1 and 2, in the same order as their indexes.
        /// </summary>
        public int SelectedIndex
        {
            get { return Convert.ToInt32(this.radioDatabaseStart.EditValue); }
            set
            {
                this.radioDatabaseStart.SelectedIndex = value;
                SetDescription();
            }
        }

        #endregion

        #region event handle

        public event EventHandler PreviousClick;

        public event EventHandler NextClick;

        private void buttonDatabaseStartPrevious_Click(object sender, EventArgs e)
        {
            OnPreviousClick(EventArgs.Empty);
        }

        private void buttonDatabaseStartNext_Click(object sender, EventArgs e)
        {
            OnNextClick(EventArgs.Empty);
        }

        private void radioDatabaseStart_EditValueChanged(object sender, EventArgs e)
        {
            SetDescription();
        }

        // descrizione dell'operazione scelta
        private void SetDescription()
        {
            switch (SelectedIndex)
            {
                case 0:
                    this.labelDatabaseStartDescription.Text = Resources.WizardDatabaseStartCreateText;
                    break;
                case 1:
                    this.labelDatabaseStartDescription.Text = Resources.WizardDatabaseStartUpdateText;
                    break;
                case 2:
                    this.labelDatabaseStartDescription.Text = Resources.WizardDatabaseStartConnectText;
                    break;
            }
        }

        #endregion
    }
}
