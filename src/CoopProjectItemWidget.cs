/*
 * Drives one project tile: its picture, difficulty pips, running and lock indicators, selection
 * background and boost label. Setup loads the picture only when the asset name changes, and it
 * takes effect only if the result still matches the latest request. Setup and Clear toggle
 * isActive so that the click listener is added and removed in pairs. Clicking a locked tile shows
 * a tooltip with the locked text, while clicking an unlocked tile raises ItemClicked with the
 * tile's index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Core.Localization;
using TMPro;

namespace PELSALIA.AoK
{
    [Serializable]
    public class CoopProjectItemWidget
    {
        [Header("Settings")]
        [SerializeField]
        private float difficultyDistance = 0;

        [SerializeField]
        private Sprite activeDifficultySprite = null;

        [SerializeField]
        private Sprite possibleDifficultySprite = null;

        [SerializeField]
        private Sprite normalBackgroundSprite = null;

        [SerializeField]
        private Sprite activeBackgroundSprite = null;

        [SerializeField]
        private Color pictureLockDimColor = default;

        [SerializeField]
        private Color pictureNormalColor = default;

        [Header("References")]
        [SerializeField]
        private GameObject cellGameObject = null;

        [SerializeField]
        private Button cellClickArea = null;

        [SerializeField]
        private Image cellBackgroundImage = null;

        [SerializeField]
        private Image picture = null;

        [SerializeField]
        private Transform[] difficultyPositions = null;

        [SerializeField]
        private Image[] difficultyImages = null;

        [SerializeField]
        private GameObject isRunningIndicator = null;

        [SerializeField]
        private GameObject lockGameObject = null;

        [SerializeField]
        private GameObject isBuffedIndicator = null;

        [SerializeField]
        private TMP_Text buffedAmoutText;

        public event Action<int> ItemClicked;

        private int Index;
        private bool isActive;

        private string desiredPictureAssetName;

        /// <summary>
        /// The starting value of -1 makes the first SetDifficultyImages call lay out the pips
        /// whatever values it receives.
        /// </summary>
        private int currentActiveDifficulties = -1;
        private int currentPossibleDifficulties = -1;

        private bool IsLocked;
        private string LockedText;

        public void Setup(int index, string pictureAssetName, int activeDifficulty, int possibleDifficulty, bool isRunning, bool isLocked, string lockedText)
        {
            LockedText = lockedText;
            Index = index;

            // The picture is hidden until the new sprite arrives, so a reused tile does not show
            // the previous project's image.
            if (desiredPictureAssetName != pictureAssetName)
            {
                desiredPictureAssetName = pictureAssetName;
                picture.enabled = false;
                AssetBundleService.Get<Sprite>(pictureAssetName).Then(OnPictureLoaded, OnPictureFailed);
            }

            // A project that is not running shows no active pips; all of its possible pips use the
            // possible sprite.
            SetDifficultyImages(isRunning ? activeDifficulty : 0, possibleDifficulty);

            isRunningIndicator.SetActive(isRunning);

            IsLocked = isLocked;
            lockGameObject.SetActive(isLocked);
            picture.color = isLocked ? pictureLockDimColor : pictureNormalColor;

            // isActive guards the listener, so repeated Setup calls add it only once until Clear
            // removes it.
            if (!isActive)
            {
                isActive = true;
                cellGameObject.SetActive(true);
                cellClickArea.onClick.AddListener(OnClickAreaHit);
            }
        }

        public void SetBoost(float boostValue)
        {
            buffedAmoutText.text = Localize.Text("xTimes", boostValue);
            // A boost of zero or less hides the indicator, although the text is still set.
            isBuffedIndicator.Enable(boostValue > 0);
        }

        public void SetSelection(bool isSelected)
        {
            cellBackgroundImage.sprite = isSelected ? activeBackgroundSprite : normalBackgroundSprite;
        }

        public void Clear()
        {
            // The listener is removed only if Setup added it, which matches the guarded add.
            if (isActive)
            {
                isActive = false;
                cellClickArea.onClick.RemoveListener(OnClickAreaHit);
                isRunningIndicator.SetActive(false);
            }

            cellGameObject.SetActive(false);
        }

        private void OnClickAreaHit()
        {
            if (IsLocked)
                TooltipService.DropTooltip(LockedText, lockGameObject.transform.position, FarmSpaceType.Screenspace, 0);
            else
                ItemClicked.Dispatch(Index);
        }

        private void OnPictureFailed(Exception exception)
        {
            GGLog.LogError("Could not load project picture: " + desiredPictureAssetName, LogMessageType.Assets);
            // Resetting the name means a later Setup with the same asset name fails the comparison
            // and tries the load again.
            desiredPictureAssetName = null;
        }

        private void OnPictureLoaded(Sprite sprite)
        {
            // If Setup has asked for a different picture before this load finished, the names
            // differ and the older sprite is dropped.
            if (desiredPictureAssetName == sprite.name)
            {
                picture.sprite = sprite;
                picture.enabled = true;
            }
        }

        private void SetDifficultyImages(int activeDifficulty, int possibleDifficulty)
        {
            // Layout is redone only when either count changes.
            if (currentPossibleDifficulties != possibleDifficulty || currentActiveDifficulties != activeDifficulty)
            {
                float offsetAmount = difficultyDistance * -0.5f;
                // This centres the pips around x = 0. For example, with a distance of 20 and 3
                // possible pips, offsetAmount is -10 and offset is -20, so the pips sit at -20, 0
                // and 20.
                float offset = possibleDifficulty * offsetAmount - offsetAmount;

                for (int i = 0; i < difficultyPositions.Length; i++)
                {
                    if (i < possibleDifficulty)
                    {
                        Vector3 pos = difficultyPositions[i].localPosition;
                        pos.x = offset + i * difficultyDistance;
                        difficultyPositions[i].localPosition = pos;
                        // The first activeDifficulty pips get the active sprite, and the rest up
                        // to possibleDifficulty get the possible sprite.
                        difficultyImages[i].sprite = i < activeDifficulty ? activeDifficultySprite : possibleDifficultySprite;
                        difficultyPositions[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        // Slots past possibleDifficulty are hidden. Nonzero counts larger than
                        // difficultyPositions.Length are cut to the number of slots.
                        difficultyPositions[i].gameObject.SetActive(false);
                    }
                }

                currentActiveDifficulties = activeDifficulty;
                currentPossibleDifficulties = possibleDifficulty;
            }
        }
    }
}
