namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Valori restituiti da ProvisioningAction.ShowWizardDialog.
    /// </summary>
    public enum FormExitCode
    {
        /// <summary>il provisioning non viene eseguito</summary>
        Skip = 1000,
        /// <summary>il provisioning viene eseguito</summary>
        Continue = 2000
    }
}
