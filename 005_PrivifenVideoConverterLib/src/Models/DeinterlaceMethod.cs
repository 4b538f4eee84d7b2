/*
 * Two option enums, the deinterlacer choice and the alpha-split stacking direction, each with None
 * as its zero default.
 */
namespace Privifen.VideoConverterLib.Models
{
    public enum DeinterlaceMethod
    {
        None,
        Yadif,
        Bwdif,
        W3fdif,
        Kerndeint,
        Mcdeint,
        Nnedi
    }
}

namespace Privifen.VideoConverterLib
{
    public enum AlphaSplitStacking
    {
        None,
        Vertical,
        Horizontal
    }
}
