/*
 * Editor-created asset holding the give-treat button's two background sprites, which are swapped
 * during the send animation.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
  [CreateAssetMenu(fileName = "DoghouseDialogDefinition", menuName = "UI Definitions/DoghouseDialogDefinition")]
  public class DoghouseDialogDefinition : ScriptableObject
  {
    public Sprite GreenBtnBackground;
    public Sprite GreyBtnBackground;
  }
}
