/*
 * Shows the name of the farm that FarmService holds as current in a UI text. The name is read only
 * when the panel is shown, so a farm change while it is visible appears on the next Show.
 */
using PELSALIA.AoK.Generated;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK 
{
    public class HudFarmNamePanel : APanelView
    {
        [SerializeField] Text nameText;
        
        public override void Load()
        {
        }
      
        public override void Show()
        {
            OnFarmInfoChanged();
        }

        public override void Hide()
        {
        }

        public override void Unload()
        {
        }
        
        void OnFarmInfoChanged()
        {
            UpdateText(FarmService.CurrentFarm.Name);
        }

        void UpdateText(string newName)
        {
            nameText.text = newName;
        }
    }
}
