using System.Collections.Generic;
using DG.Tweening;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Drives the quest menu button badge: picks a sprite from quest state and loops a configurable
    /// DOTween effect on it while the widget is enabled.
    /// </summary>
    [System.Serializable]
    public class QuestIndicatorWidget
    {
        [SerializeField]
        private GameObject widgetRoot = null;
        [SerializeField]
        private RectTransform _questMenuContainer;
        [SerializeField]
        private Button questMenuButton = null;
        [SerializeField]
        private Image questMenuButtonIndicator = null;
        [SerializeField]
        private Sprite completeQuestSprite = null;
        [SerializeField]
        private Sprite newQuestSprite = null;
        [SerializeField]
        private Sprite updateQuestSprite = null;
        [SerializeField]
        private QuestIndicatorTween indicatorTween = default;

        [SerializeField]
        private Animation questHintAnimation = null;
        [SerializeField]
        private Transform buttonTransform = null;

        /// <summary>
        /// Mirrors the last value given to IsEnabled; ShowQuestIndicator only starts the tween when
        /// this is true, so a hidden widget never animates.
        /// </summary>
        private bool isEnabled = false;

        public Button Button
        {
            get
            {
                return this.questMenuButton;
            }
        }

        public RectTransform QuestContainer
        {
            get
            {
                return this._questMenuContainer;
            }
        }


        /// <summary>
        /// Update Widget for a given quest-id
        /// </summary>
        /// <param name="questID"></param>
        public void UpdateLocalQuestIcon(int questID)
        {
            this.UpdateLocalQuestIcon(QuestService.GetQuest(questID));
        }

        /// <summary>
        /// Update Widget for a given quest.
        /// </summary>
        /// <param name="questData"></param>
        private void UpdateLocalQuestIcon(QuestData questData)
        {
            // A missing quest (null from the service) hides the badge rather than keeping a stale
            // sprite.
            if (questData != null)
            {
                switch (questData.State)
                {
                    case QuestStateType.Complete:

                        this.ShowQuestIndicator(this.completeQuestSprite);
                        break;
                    case QuestStateType.Open:
                        this.ShowQuestIndicator(this.newQuestSprite);
                        break;
                    case QuestStateType.Progress:

                        // One task with an active update indicator is enough to show the update
                        // sprite; with no such task the badge is hidden.
                        for (int i = 0; i < questData.Tasks.Count; i++)
                        {
                            if (questData.Tasks[i].UpdateIndicatorState == QuestUpdateIndicatorState.Active)
                            {
                                this.ShowQuestIndicator(this.updateQuestSprite);
                                return;
                            }
                        }
                        this.HideQuestIndicator();
                        break;
                    default:
                        this.HideQuestIndicator();
                        break;
                }
            }
            else
            {
                this.HideQuestIndicator();
            }
        }

        public void UpdateGlobalQuestIcon()
        {
            Sprite sprite = this.GetSpriteFromQuests();
            if (sprite != null)
            {
                this.ShowQuestIndicator(sprite);
            }
            else
            {
                this.HideQuestIndicator();
            }
        }

        /// <summary>
        /// Priority across all quests: any Complete quest returns at once, otherwise the last Open
        /// or updated-Progress quest seen in list order sets the sprite. Example: [Open, Progress
        /// with active task] gives the update sprite, [Progress with active task, Open] gives the
        /// new sprite. Returns null for an empty list.
        /// </summary>
        private Sprite GetSpriteFromQuests()
        {
            List<QuestData> allQuests = QuestService.GetAllQuests();
            Sprite result = null;
            for (int i = 0; i < allQuests.Count; i++)
            {
                QuestData questData = allQuests[i];
                switch (questData.State)
                {
                    case QuestStateType.Complete:
                        return this.completeQuestSprite;
                    case QuestStateType.Open:
                        result = this.newQuestSprite;
                        break;
                    case QuestStateType.Progress:
                        for (int j = 0; j < questData.Tasks.Count; j++)
                        {
                            if (questData.Tasks[j].UpdateIndicatorState == QuestUpdateIndicatorState.Active)
                            {
                                result = this.updateQuestSprite;
                                // Leaves only the task loop; the outer quest loop goes on, so a
                                // later quest can still overwrite the result.
                                break;
                            }
                        }
                        break;
                }
            }
            return result;
        }

        private void ShowQuestIndicator(Sprite sprite)
        {
            if (this.questMenuButtonIndicator != null)
            {
                // A null sprite behaves like HideQuestIndicator.
                if (sprite != null)
                {
                    this.questMenuButtonIndicator.sprite = sprite;
                    this.questMenuButtonIndicator.enabled = true;
                    if (isEnabled)
                        this.StartIndicatorTween();
                }
                else
                {
                    this.questMenuButtonIndicator.enabled = false;
                    this.StopIndicatorTween();
                }
            }
        }

        private void HideQuestIndicator()
        {
            if (this.questMenuButtonIndicator != null)
            {
                this.questMenuButtonIndicator.enabled = false;
                this.StopIndicatorTween();
            }
        }


        /// <summary>
        /// Runs only when the tween config is active and not already playing, so repeated calls do
        /// not stack tweens. Unknown animation types leave no tween running.
        /// </summary>
        private void StartIndicatorTween()
        {
            if (this.indicatorTween.IsActive && !this.indicatorTween.IsPlaying)
            {
                // Kills any old tween and restores the start transform so each shake or punch
                // begins from the same pose.
                this.StopIndicatorTween();

                switch (indicatorTween.AnimationType)
                {
                    case QuestIndicatorAnimationType.ShakePosition:
                        // Every case chains OnComplete to EndIndicatorTween, which restarts the
                        // tween, giving an endless loop with Delay between runs.
                        this.indicatorTween.Tween =
                            this.questMenuButtonIndicator.rectTransform.DOShakeAnchorPos(
                                this.indicatorTween.Duration, this.indicatorTween.PositionStrength)
                                .SetDelay(this.indicatorTween.Delay).OnComplete(this.EndIndicatorTween);
                        break;
                    case QuestIndicatorAnimationType.ShakeRotation:
                        this.indicatorTween.Tween = this.questMenuButtonIndicator.rectTransform
                            .DOShakeRotation(this.indicatorTween.Duration,
                                this.indicatorTween.RotationStrength)
                            .SetDelay(this.indicatorTween.Delay).OnComplete(this.EndIndicatorTween);
                        break;
                    case QuestIndicatorAnimationType.ShakeScale:
                        this.indicatorTween.Tween = this.questMenuButtonIndicator.rectTransform
                            .DOShakeScale(this.indicatorTween.Duration, this.indicatorTween.ScaleStrength)
                            .SetDelay(this.indicatorTween.Delay).OnComplete(this.EndIndicatorTween);
                        break;
                    case QuestIndicatorAnimationType.PunchScale:
                        this.indicatorTween.Tween = this.questMenuButtonIndicator.rectTransform
                            .DOPunchScale(this.indicatorTween.ScaleStrength, this.indicatorTween.Duration)
                            .SetDelay(this.indicatorTween.Delay).OnComplete(this.EndIndicatorTween);
                        break;
                    case QuestIndicatorAnimationType.PunchRotation:
                        this.indicatorTween.Tween = this.questMenuButtonIndicator.rectTransform
                            .DOPunchRotation(this.indicatorTween.RotationStrength, this.indicatorTween.Duration)
                            .SetDelay(this.indicatorTween.Delay).OnComplete(this.EndIndicatorTween);
                        break;
                    case QuestIndicatorAnimationType.PunchPosition:
                        this.indicatorTween.Tween = this.questMenuButtonIndicator.rectTransform
                            .DOPunchAnchorPos(this.indicatorTween.PositionStrength, this.indicatorTween.Duration)
                            .SetDelay(this.indicatorTween.Delay).OnComplete(this.EndIndicatorTween);
                        break;
                }
            }
        }

        /// <summary>
        /// Loop step: resets the transform, then restarts if the config still allows it.
        /// </summary>
        private void EndIndicatorTween()
        {
            this.StopIndicatorTween();
            if (!this.indicatorTween.IsPlaying
                && this.indicatorTween.IsActive)
            {
                this.StartIndicatorTween();
            }
        }

        private void ResetIndicatorTransform()
        {
            // Without an active config the transform is left as it is.
            if (!indicatorTween.IsActive)
                return;

            RectTransform resetTransform = this.questMenuButtonIndicator.rectTransform;
            resetTransform.anchoredPosition = this.indicatorTween.StartAnchorPosition;
            // Sets world rotation, not local rotation, so the start value must be given in world
            // space.
            resetTransform.rotation = this.indicatorTween.StartRotation;
            resetTransform.localScale = this.indicatorTween.StartScale;
        }

        private void StopIndicatorTween()
        {
            this.indicatorTween.Tween.Kill();
            this.ResetIndicatorTransform();
        }

        /// <summary>
        /// Write-only. Starts the loop only if a badge sprite is currently shown. When widgetRoot
        /// is null only the flag is stored and no tween or hint is touched.
        /// </summary>
        public bool IsEnabled
        {
            set
            {
                if (widgetRoot != null)
                {
                    this.widgetRoot.SetActive(value);
                    if (value && questMenuButtonIndicator.enabled)
                    {
                        StartIndicatorTween();
                    }
                    else
                    {
                        // When disabling, this kills the tween and resets the transform;
                        // StopQuestHint then also resets the hint animation and
                        // button rotation.
                        StopIndicatorTween();
                        StopQuestHint();
                    }
                }

                isEnabled = value;
            }
        }

        public void StartQuestHint()
        {
            this.questHintAnimation.Play();
        }

        public void StopQuestHint()
        {
            // Rewind plus the identity rotation put the button back to rest, so a stopped hint
            // does not leave it tilted.
            this.questHintAnimation.Stop();
            this.questHintAnimation.Rewind();
            this.buttonTransform.rotation = Quaternion.identity;
        }
    }
}
