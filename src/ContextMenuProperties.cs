
/*
 * Empty UI properties type used to open the context menu.
 */
namespace PELSALIA.AoK
{
    public class ContextMenuProperties : IUIProperties
    {
    }
}
