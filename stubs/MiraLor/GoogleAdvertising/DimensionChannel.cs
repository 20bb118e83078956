// Stand-in for analytics: the channel dimension it would send, the registry's partner name or "direct".
using MiraLor.Partners;

namespace MiraLor.GoogleAdvertising
{
    public class DimensionChannel
    {
        private const string DirectChannel = "direct";

        public DimensionChannel(PartnerRegistryProvider provider)
        {
            PartnerName partner;
            Value = provider.TryProvide(out partner) ? partner.ToString() : DirectChannel;
        }

        public string Value { get; }
    }
}
