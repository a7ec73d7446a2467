/*
 * Shows a level-up screen for either the player or the coop, switching between two sets of
 * objects. A property update fills the level text and, for a player level, a rewards scroller
 * listing resource amounts and newly unlocked buildings from that level's balancing entry. Showing
 * enables the local canvas and plays a sound. Hiding stops the particles and, for a player level,
 * drops one reward pellet per resource reward of the level in oldProperties.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Particles follow view visibility through SetViewVisibility, while the local canvas is
    /// toggled separately in DialogShow and DialogHide.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(GraphicRaycaster))]
    public sealed class LevelUpDialog : ADialogView<LevelUpDialogProperties>
    {
        [Header("Level up Dialog")] [SerializeField]
        private TMP_Text levelText = null;

        [SerializeField] private GameObject[] coopParts = null;
        [SerializeField] private GameObject[] playerParts = null;
        [SerializeField] private RewardsScroller rewards = null;
        [SerializeField] private ParticleSystem[] particles = null;
        [SerializeField] private Canvas localCanvas = null;
        [SerializeField] private Image[] characterImages = null;

        /// <summary>
        /// Localization key shown as the description of every unlocked building reward.
        /// </summary>
        [SerializeField, LocalizedString]
        private string buildingLocaKey = "new";

        /// <summary>
        /// Pairs images and sprites by index. With 3 images and 2 sprites, images 0 and 1 get
        /// sprites and image 2 is disabled; sprites beyond the image count go unused.
        /// </summary>
        protected override void DialogLoad()
        {
            rewards.Init();

            // The assigned definition must be a LevelUpDialogDefinition, otherwise this cast
            // throws.
            LevelUpDialogDefinition defintion = (LevelUpDialogDefinition) Definition;
            var charSprites = defintion.characterSprites;

            //setup images
            for (int i = 0; i < characterImages.Length; i++)
            {
                if (i < charSprites.Length)
                {
                    characterImages[i].sprite = charSprites[i];
                    characterImages[i].enabled = true;
                }
                else
                {
                    characterImages[i].enabled = false;
                }
            }
        }

        protected override void DialogShow()
        {
            localCanvas.enabled = true;
            AudioService.PlayInteractionSound(InteractionSoundType.LevelUpDialog);
        }

        protected override void PropertiesUpdated(LevelUpDialogProperties newProperties)
        {
            // Rebuilding is skipped when the same level and coop flag arrive again, so repeated
            // updates do not reset the rewards scroller.
            if (oldProperties == null || oldProperties.NewLevel != newProperties.NewLevel ||
                oldProperties.IsCoopLevel != newProperties.IsCoopLevel)
            {
                //new dialog or new who-levelup
                if (newProperties.IsCoopLevel)
                {
                    SetVisibility(gameObjects: playerParts, visible: false);
                    SetVisibility(gameObjects: coopParts, visible: true);
                    // A coop level only updates the text; the rewards scroller keeps whatever data
                    // it had before.
                    SetupCoopLevelUp(newProperties.NewLevel);
                }
                else //player levelup
                {
                    SetVisibility(gameObjects: coopParts, visible: false);
                    SetVisibility(gameObjects: playerParts, visible: true);
                    SetupPlayerLevelUp(newProperties.NewLevel);
                }
            }
        }

        /// <summary>
        /// Reads oldProperties, so properties must have been set before the dialog hides.
        /// </summary>
        protected override void DialogHide()
        {
            EnableParticles(enable: false);
            localCanvas.enabled = false;

            if (oldProperties.IsCoopLevel) //return and don't dropp stuff
            {
                return;
            }

            //player leveled up - drop that stuff
            playerlevelType levelData =
                BalancingDataService.GetBalancingData<playerlevelType>(oldProperties.NewLevel);

            // One pellet per reward entry, using the resource's sprite name and amount; for
            // example, two reward entries drop two pellets.
            for (int i = 0; i < levelData.reward.Length; i++)
            {
                resourceRewardType entry = levelData.reward[i];
                ResourcesType resourceType = (ResourcesType) entry.resourceId;
                RewardPelletsService.DropPellet(resourceType.GetSpriteName(), value: entry.amount);
            }
        }

        private void SetupPlayerLevelUp(int level)
        {
            // Resource rewards come first in the list, followed by one entry per unlocked
            // building. The capacity only sets the initial size.
            List<RewardVO> entries = new List<RewardVO>(capacity: 3);

            //set texts
            levelText.text = Core.Localization.Localize.Number(number: level);

            playerlevelType balancingEntry = BalancingDataService.GetBalancingData<playerlevelType>(level);

            //setup resources rewards
            foreach (resourceRewardType entry in balancingEntry.reward)
            {
                ResourcesType resourceType = (ResourcesType) entry.resourceId;
                entries.Add(item: new RewardVO()
                {
                    PicName = resourceType.GetSpriteName(),
                    Description = Core.Localization.Localize.Number(number: entry.amount)
                });
            }

            //setup unlocked buildings
            foreach (unlockedBuildingType entry in balancingEntry.unlockedItems)
            {
                // The preview sprite matches the building at the level it unlocks.
                buildingType buildingData =
                    BalancingDataModel.GetBalancingData<buildingType>(entry.buildingId);

                entries.Add(item: new RewardVO
                {
                    PicName = Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(building: buildingData,
                        level: entry.level),
                    Description = Core.Localization.Localize.Text(id: buildingLocaKey)
                });
            }

            //setup scroller
            rewards.SetData(data: entries, indexToFocus: 0);
        }

        private void SetupCoopLevelUp(int level)
        {
            //set texts
            levelText.text = Core.Localization.Localize.Number(number: level);
        }

        /// <summary>
        /// Takes IReadOnlyList so both serialized arrays can be passed directly.
        /// </summary>
        private static void SetVisibility(IReadOnlyList<GameObject> gameObjects, bool visible)
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                GameObject obj = gameObjects[index: i];
                obj.SetActive(value: visible);
            }
        }

        private void EnableParticles(bool enable)
        {
            foreach (ParticleSystem particle in particles)
            {
                if (enable) particle.Play();
                else particle.Stop();
            }
        }

        /// <summary>
        /// Keeps the particles in step with the view, playing them when it becomes visible and
        /// stopping them when it is hidden, in addition to the explicit stop in DialogHide.
        /// </summary>
        public override void SetViewVisibility(bool state)
        {
            base.SetViewVisibility(state: state);
            EnableParticles(enable: state);
        }
    }

    [CreateAssetMenu(menuName = "UI Definitions/Level Up Dialog")]
    public class LevelUpDialogDefinition : ScriptableObject
    {
        public Sprite[] characterSprites;
    }

    /// <summary>
    /// NewLevel also selects the playerlevelType entry whose rewards are shown and dropped.
    /// </summary>
    public class LevelUpDialogProperties : IUIProperties
    {
        public int NewLevel;
        public bool IsCoopLevel;
    }
}
