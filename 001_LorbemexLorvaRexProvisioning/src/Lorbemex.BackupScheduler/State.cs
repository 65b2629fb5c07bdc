namespace Lorbemex.BackupScheduler
{
    /// <summary>
    /// Esito di una operazione sul job di backup; ErrorState indica il fallimento.
    /// </summary>
    public class State
    {
    }
}
