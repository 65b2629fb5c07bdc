using System.Collections.ObjectModel;

namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Azioni di un'area, indicizzate per nome.
    /// </summary>
    public class ProvisioningActionCollection : KeyedCollection<string, ProvisioningAction>
    {
        protected override string GetKeyForItem(ProvisioningAction item)
        {
            return item.Name;
        }
    }
}
