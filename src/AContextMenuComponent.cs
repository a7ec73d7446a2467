/*
 * Base for context menu views; subclasses supply setup, teardown and a name, while showing and
 * hiding only toggle view visibility.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
  public abstract class AContextMenuComponent : AUIHideable
  {
    public abstract void Init();

    public abstract void Dispose();

    public virtual void Show()
    {
      SetViewVisibility(true);
    }

    public virtual void Hide()
    {
      SetViewVisibility(false);
    }

    public abstract override string ToString();
  }
}
