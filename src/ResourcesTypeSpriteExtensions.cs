/*
 * Builds a sprite name from the enum member name followed by "Icn".
 */
namespace PELSALIA.AoK
{
    public static class ResourcesTypeSpriteExtensions
    {
        public static string GetSpriteName(this PELSALIA.AoK.Generated.Balancing.ResourcesType resource)
        {
            return resource + "Icn";
        }
    }
}
