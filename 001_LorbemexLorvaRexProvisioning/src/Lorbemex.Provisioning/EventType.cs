namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Identificativi degli eventi di trace dell'aggiornamento del database.
    /// </summary>
    public enum EventType
    {
        Information = 6003,
        Failure = 6004
    }
}
