namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Identificativi degli eventi di trace delle aree Attivazione e Dati Azienda.
    /// </summary>
    public static class EventLog
    {
        public enum ProvisioningEvent
        {
            ActivationAction = 7001,
            ActivationActionErrore = 7002,
            CompanyDataAction = 8001,
            CompanyDataActionErrore = 8002
        }
    }
}
