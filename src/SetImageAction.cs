/*
 * Action task that swaps the agent Image's sprite for the blackboard sprite and ends successfully
 * at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [Category("UI")]
    public class SetImageAction : ActionTask<Image>
    {
        public BBParameter<UnityEngine.Sprite> SpriteToSet;

        protected override void OnExecute()
        {
            agent.sprite = SpriteToSet.value;
            EndAction(true);
        }
    }
}
