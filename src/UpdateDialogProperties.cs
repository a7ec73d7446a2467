/*
 * Empty IUIProperties type; UpdateDialog opens without carrying any data.
 */
namespace PELSALIA.AoK
{
  public class UpdateDialogProperties : IUIProperties
  {
  }
}
