using System.Collections.ObjectModel;

namespace Lorbemex.Provisioning
{
    /// <summary>
    /// Aree del manager, indicizzate per nome.
    /// </summary>
    public class ProvisioningAreaCollection : KeyedCollection<string, ProvisioningArea>
    {
        protected override string GetKeyForItem(ProvisioningArea item)
        {
            return item.Name;
        }
    }
}
