/*
 * Names three products with fixed numeric values, with Unknown as zero.
 */
namespace Wix.Jallavex.Setup.UI.Enums
{
    public enum ProductIDEnum
    {
        Unknown = 0,
        IWB = 1,
        PRO = 2,
        WALL = 3,
    }
}
