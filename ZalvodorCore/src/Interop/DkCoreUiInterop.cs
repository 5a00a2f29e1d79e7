/*
 * Declares three sets of option codes, each member given an explicit integer so its number stays
 * fixed when cast.
 */
namespace Zalvodor.Core.Interop
{
    public enum VSS_OPTION
    {
        Standard = 0,
        VSSMethod = 1,
        DisableDefrag = 2
    };

    public enum TVE_DEFRAG_OPTIONS
    {
        TVE_DEFRAG_NORMAL = 0,
        TVE_DEFRAG_PRDATA = 1,
    }

    public enum PROMO_TYPE
    {
        Individual = 0,
        VolumeLicense = 1,
        BothVLAndIndividual = 2
    };
}
