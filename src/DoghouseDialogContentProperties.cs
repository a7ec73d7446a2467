/*
 * Carries a dialog's tab selection and the package id that a content view loads.
 */
namespace PELSALIA.AoK
{
  public class DoghouseDialogProperties : IUIProperties
  {
    public DoghouseDialogTab Tab;
  }

  public class DoghouseDialogContentProperties : IUIProperties
  {
    public DoghouseDialogContentProperties(int dogPackageId)
    {
      DogPackageId = dogPackageId;
    }

    public int DogPackageId { get; }
  }
}
