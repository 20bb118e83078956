/*
 * Partner names the update feed URL builder sends as its partner parameter.
 */
namespace MiraLor.Partners
{
    public enum PartnerName
    {
        BRIVERIA
    }
}
