namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Esito della esecuzione del provisioning restituito all'host.
    /// WithoutErrors vale come DMTExecutionResult.ExecutedSuccessfully (2000).
    /// </summary>
    public static class ProvisioningExecutionResult
    {
        public const int WithoutErrors = 2000;
        public const int WithErrors = 3000;
    }
}
