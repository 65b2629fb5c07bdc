/*
 * Overrides Initialize so the provisioning base class receives this product's name and version.
 */
using Lorbemex.Provisioning;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class DMTProvisioningInfo : ProvisioningInfo
    {
        public override void Initialize()
        {
            Name = "DMT Professional";
            Version = "3.9.0";
        }
    }
}
