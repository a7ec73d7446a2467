/*
 * Mutable setup for one tab: index, unique id, icon and title, hidden or inactive state with its
 * text, and an indicator sprite.
 */
namespace PELSALIA.AoK
{
  public class TabSetupVO : ITabSetupVO
  {
    public int Index { get; set; }
    
    public string IconName { get; set; }
    
    public int UniqueId { get; set; }
    
    public string TitleText { get; set; }
    
    public bool IsHidden { get; set; }
    
    public bool IsInactive { get; set; }

    public string IsInactiveText { get; set; }
    
    public bool ShowIndicator { get; set; }
    
    public string IndicatorSpriteName { get; set; }
  }
}
