using System;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using Lorbemex.LorvaRex.Provisioning.Properties;
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// Last wizard page: one status line per provisioning area, updated while the manager runs.
    /// When the run ends with errors the wizard shows the Exit button.
    /// </summary>
    public partial class ProvisioningRunningControl : XtraUserControl
    {
        // icona di stato per ogni area, con la chiave del nome dell'area
        private Dictionary<string, PictureEdit> areaPictures;
        private Dictionary<string, LabelControl> areaLabels;
        // aree eseguite per l'operazione scelta
        private List<string> executableAreas = new List<string>();
        private bool buttonExitVisible;

        public ProvisioningRunningControl()
        {
            InitializeComponent();
            this.labelEndText1.Text = Resources.WizardEndText1;
            this.labelEndText2.Text = Resources.WizardEndText2;

            // The keys are the names the areas are registered under in the manager; each area has
            // its picture and label named after it.
            areaPictures = new Dictionary<string, PictureEdit>();
            areaLabels = new Dictionary<string, LabelControl>();
            foreach (string areaName in new[] { "DbArea", "SecurityUsersArea", "RegistryArea", "ReportArea", "CompanyDataArea", "ActivationArea", "FileCopyArea" })
            {
                areaPictures.Add(areaName, (PictureEdit)groupProvisioning.Controls["picture" + areaName]);
                areaLabels.Add(areaName, (LabelControl)groupProvisioning.Controls["label" + areaName]);
            }
        }

        #region public properties

        public bool ButtonExitVisible
        {
            get { return buttonExitVisible; }
            set
            {
                buttonExitVisible = value;
                this.buttonExit.Visible = value;
            }
        }

        /// <summary>
        /// Marks the areas that do not run for this operation as disabled: security users and
        /// company data run only when creating (0), the report copy only when not creating.
        /// </summary>
        public int DatabaseOperationIndex
        {
            set
            {
                executableAreas.Clear();
                foreach (string areaName in areaPictures.Keys)
                {
                    bool executable = true;
                    if (areaName == "SecurityUsersArea" || areaName == "CompanyDataArea")
                        executable = value == 0;
                    else if (areaName == "ReportArea")
                        executable = value != 0;

                    if (executable)
                        executableAreas.Add(areaName);
                    areaLabels[areaName].Enabled = executable;
                    areaPictures[areaName].Image = executable ? Resources.provisioning16 : Resources.provisioning16_disabled;
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Called on the UI thread just before the manager starts: every area that runs goes back
        /// to the waiting icon and the Exit button is hidden.
        /// </summary>
        public void StartProgress(OBRAZOProvisioningManager provisioningManager)
        {
            ButtonExitVisible = false;
            foreach (string areaName in executableAreas)
                areaPictures[areaName].Image = Resources.provisioning16;
        }

        /// <summary>
        /// Before an area runs its line shows the running icon; after it, the done icon, or the
        /// error icon when one of its actions ended in an ErrorState.
        /// </summary>
        public void ReportProgress(ReportProgressWhen when, ProvisioningArea currentArea)
        {
            PictureEdit picture = areaPictures[currentArea.Name];
            switch (when)
            {
                case ReportProgressWhen.Before:
                    picture.Image = Resources.provisioning16_wait;
                    break;
                case ReportProgressWhen.After:
                    picture.Image = Resources.provisioning16_ok;
                    break;
                case ReportProgressWhen.Failed:
                    picture.Image = Resources.provisioning16_error;
                    break;
            }
        }

        #endregion

        #region event handle

        private void buttonExit_Click(object sender, EventArgs e)
        {
            ParentForm.Close();
        }

        #endregion
    }
}
