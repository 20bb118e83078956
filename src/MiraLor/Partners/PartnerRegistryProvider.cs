using QuareFen.Core;
using System;
using System.Linq;

namespace MiraLor.Partners
{
    /// <summary>
    /// The distribution partner named by the "Partner" value under Software\QuareFen.
    /// </summary>
    public class PartnerRegistryProvider
    {
        public bool TryProvide(out PartnerName partner)
        {
            partner = default(PartnerName);
            string value = QuarefenRegistries.ReadValue("Partner") as string;
            // Only defined names count, so a number or a list of names is refused.
            return value != null
                && Enum.GetNames(typeof(PartnerName)).Contains(value.Trim(), StringComparer.OrdinalIgnoreCase)
                && Enum.TryParse(value, true, out partner);
        }
    }
}
