/*
 * Hosts a WizardControl in a fixed-size dialog and exposes its settings and results to the caller
 * as pass-through properties. The constructor hands the provisioning manager and the force flag to
 * the control. When the form closes, the control's ProvisioningExecutionResult is rewritten into
 * its final value, which callers read afterwards through ProvisioningExecutionResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DMTProvisioningManager = Lorbemex.LorvaRex.Provisioning.OBRAZOProvisioningManager;
using Lorbemex.LorvaRex.Provisioning.Properties;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class WizardDialog : XtraForm
    {
		ToolTipController toolTipController;
        WizardControl wizardControl;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Same as the two-argument constructor with force set to false.
        /// </summary>
        public WizardDialog(DMTProvisioningManager provisioningManager)
            : this(provisioningManager, false)
        {
        }

        public WizardDialog(DMTProvisioningManager provisioningManager, bool force)
        {
            // Must run first because it creates wizardControl. It also sets ForceProvisioning to
            // false and ProvisioningManager to null, so the assignments below must come after it
            // to take effect.
            InitializeComponent();

            wizardControl.ForceProvisioning = force;
            wizardControl.ProvisioningManager = provisioningManager;

            InternalGridLocalizer.Init();
            InternalEditorLocalizer.Init();
        }

        public ToolTipController ToolTipController
        {
            get { return toolTipController; }
        }

        public StartProvisioningFrom StartFrom
        {
            get { return wizardControl.StartFrom; }
            set { wizardControl.StartFrom = value; }
        }

        public string DatabaseVersion
        {
            get { return wizardControl.DatabaseVersion; }
            set { wizardControl.DatabaseVersion = value; }
        }

        public string ClientVersion
        {
            get { return wizardControl.ClientVersion; }
            set { wizardControl.ClientVersion = value; }
        }

        public string UserName
        {
            get { return wizardControl.UserName; }
        }

        public string Password
        {
            get { return wizardControl.Password; }
        }

        /// <summary>
        /// Not stored: each call asks the control for a fresh connection string builder and reads
        /// its IntegratedSecurity.
        /// </summary>
        public bool IsTrustedConnection
        {
            get { return wizardControl.GetSysAdminConnectionStringBuilder().IntegratedSecurity; }
        }

        public int DatabaseOperationIndex
        {
            get { return wizardControl.DatabaseOperationIndex; }
            set { wizardControl.DatabaseOperationIndex = value; }
        }

        public int ProvisioningExecutionResult
        {
            get { return wizardControl.ProvisioningExecutionResult; }
            set { wizardControl.ProvisioningExecutionResult = value; }
        }

        private void WizardDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While the control is busy, the user is told to wait for processing to finish, and
            // setting e.Cancel keeps the form open.
            if (wizardControl.IsBusy)
            {
                MessageBox.Show(this, "Attendere la fine della elaborazione per terminare.", Lorbemex.LorvaRex.Provisioning.Properties.Resources.MessageBoxTitle, MessageBoxButtons.OK);
                e.Cancel = true;
            }

            // A wizard closed without running provisioning is recorded as ExecuteCanceled. A
            // successful run with DelayActivation set on the control is recorded as
            // DelayActivation instead. Any other result is left unchanged.
            if (wizardControl.ProvisioningExecutionResult == (int)DMTProvisioningManager.DMTExecutionResult.NotExecuted)
                wizardControl.ProvisioningExecutionResult = (int)DMTProvisioningManager.DMTExecutionResult.ExecuteCanceled;
            else
                if (wizardControl.ProvisioningExecutionResult == (int)DMTProvisioningManager.DMTExecutionResult.ExecutedSuccessfully && wizardControl.DelayActivation)
                {
                    wizardControl.ProvisioningExecutionResult = (int)DMTProvisioningManager.DMTExecutionResult.DelayActivation;
                }
        }

        private void WizardDialog_Load(object sender, EventArgs e)
        {
            this.Icon = Lorbemex.LorvaRex.Provisioning.Properties.Resources.APP;
        }

        /// <summary>
        /// Builds the control tree in code: a 640x481 fixed dialog, centred on screen, with the
        /// wizard docked to fill it. It also hooks the FormClosing and Load handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTipController = new DevExpress.Utils.ToolTipController( components );
            this.wizardControl = new WizardControl();

            this.SuspendLayout();

            this.toolTipController.AutoPopDelay = 10000;
            this.wizardControl.ActiveSchedulingBackup = false;
            this.wizardControl.ButtonExitVisible = false;
            this.wizardControl.ClientVersion = null;
            this.wizardControl.DatabaseOperationIndex = 0;
            this.wizardControl.DatabaseVersion = null;
            this.wizardControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardControl.ForceProvisioning = false;
            this.wizardControl.Location = new System.Drawing.Point( 0, 0 );
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.ProvisioningExecutionResult = 0;
            this.wizardControl.ProvisioningManager = null;
            this.wizardControl.Size = new System.Drawing.Size( 640, 481 );
            this.wizardControl.StartFrom = StartProvisioningFrom.FirstWelcome;
            this.toolTipController.SetSuperTip( this.wizardControl, null );
            this.wizardControl.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 640, 481 );
            this.Controls.Add( this.wizardControl );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.LookAndFeel.SkinName = "Blue";
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.toolTipController.SetSuperTip( this, null );
            this.Text = "Primo avvio dell'applicazione";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.WizardDialog_FormClosing );
            this.Load += new System.EventHandler( this.WizardDialog_Load );

            this.ResumeLayout( false );
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns the tooltip controller because it was created with
            // that container. The wizard control is disposed by base.Dispose through the form's
            // Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
