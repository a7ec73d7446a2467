/*
 * Coop settings kinds; StandardCoop is the only member besides None.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    public enum CoopSettingsType
    {
        None = 0,
        StandardCoop = 1,
    }
}
