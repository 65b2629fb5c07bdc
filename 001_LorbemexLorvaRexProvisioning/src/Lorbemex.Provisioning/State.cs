namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Stato di esecuzione di una azione di provisioning. Le azioni ne derivano i propri stati,
    /// che vengono riconosciuti per tipo.
    /// </summary>
    public abstract class State
    {
        protected State()
        {
        }
    }
}
