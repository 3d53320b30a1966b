/*
 * Declares four mode values, ANRU, OIN, TRAMEVB and PLANRESEAU, numbered 0 to 3 by default.
 */
namespace Veldedor.Core.Model
{
    public enum EMode
    {
        ANRU,
        OIN,
        TRAMEVB,
        PLANRESEAU
    }
}
