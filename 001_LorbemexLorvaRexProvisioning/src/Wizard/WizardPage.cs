/*
 * Abstract base for one wizard step: it keeps its IWizard host and is identified either by a
 * Windows Forms control or by a plain name. Subclasses must supply forward and back navigation and
 * may override DoWork.
 */
namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public abstract class WizardPage
    {
        System.Windows.Forms.Control control;
        string name;
        IWizard wizard;

        public WizardPage(IWizard wizard, System.Windows.Forms.Control control)
        {
            this.wizard = wizard;
            this.control = control;
        }

        public WizardPage(IWizard wizard, string name)
        {
            this.wizard = wizard;
            this.name = name;
        }

        public System.Windows.Forms.Control Control
        {
            get { return control; }
        }


        /// <summary>
        /// The control's Name takes priority when a control is set; otherwise the stored name is
        /// returned, so a page built with a null control has a null Name.
        /// </summary>
        public string Name
        {
            get
            {
                if (control != null) return control.Name;
                return name;
            }
        }

        protected IWizard Wizard
        {
            get { return wizard; }
        }

        public virtual void DoWork()
        {
        }

        public abstract void NextPage();

        public abstract void PreviousPage();
    }
}
