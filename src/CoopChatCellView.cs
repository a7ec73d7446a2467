/*
 * Fills one chat row of a scrolling list from a CoopChatEntry and shows either the own-message
 * layout or the other-player layout. ApplyDataEntry (or SetViewData) sets texts, level, time and
 * profile sprite. It then schedules UpdateHeight 0.1 s later, which copies the visible bubble's
 * height into the layout element, fires the ready callback and fades the row in. UpdateTimeText
 * and UpdatePlayerData refresh parts of an already shown row from the stored MessageData.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using PELSALIA.AoK;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class CoopChatCellView : AEnhancedScrollerCellView<CoopChatEntry>
    {
        [SerializeField] private RectTransform mainRectTransform;
        /// <summary>
        /// Paired by index with otherPlayerChatObjects. The loop in ApplyDataEntry runs over this
        /// list's count, so the other list needs at least as many entries.
        /// </summary>
        [SerializeField] private List<GameObject> ownChatObjects;
        [SerializeField] private List<GameObject> otherPlayerChatObjects;
        
        [SerializeField] private RectTransform playerBubbleBox;
        [SerializeField] private TextMeshProUGUI playerName;
        [SerializeField] private Image playerImage;
        [SerializeField] private TextMeshProUGUI chatText;
        [SerializeField] private TextMeshProUGUI timeText;
        [SerializeField] private TextMeshProUGUI playerLevelText;

        [SerializeField] private RectTransform ownPlayerBubbleBox;
        [SerializeField] private TextMeshProUGUI ownPlayerName;
        [SerializeField] private Image ownPlayerImage;
        [SerializeField] private TextMeshProUGUI ownChatText;
        [SerializeField] private TextMeshProUGUI ownTimeText;
        [SerializeField] private TextMeshProUGUI ownLevelText;
        
        [SerializeField] private LayoutElement layoutElement;
        [SerializeField] private CanvasGroup canvasGroup;

        /// <summary>
        /// The entry last applied. UpdateTimeText and UpdatePlayerData read it, so ApplyDataEntry
        /// has to run before them.
        /// </summary>
        public CoopChatEntry MessageData;
        
        /// <summary>
        /// Called from UpdateHeight after the height is set, which lets the owner react once the
        /// row has its final size.
        /// </summary>
        private Action onReadyCallback;

        public RectTransform GetRectTransform()
        {
            return mainRectTransform;
        }
        
        /// <summary>
        /// Reads the height of whichever bubble is active, so the layout element matches the
        /// content. It then fades the canvas group to full opacity over 0.3 s.
        /// </summary>
        private void UpdateHeight()
        {
            layoutElement.minHeight = MessageData.IsOwnChat
                ? ownPlayerBubbleBox.rect.height
                : playerBubbleBox.rect.height;

            onReadyCallback?.Invoke();
            
            canvasGroup.DOFade(1, .3f);
        }

        /// <summary>
        /// Sets opacity directly. For example, setting 0 before applying data makes the fade in
        /// UpdateHeight visible.
        /// </summary>
        public void SetAlpha(float newAlpha)
        {
            canvasGroup.alpha = newAlpha;
        }
        
        public void SetViewData(CoopChatEntry dataEntry)
        {
            ApplyDataEntry(dataEntry);
        }

        public void SetOnReadyCallback(Action callback)
        {
            onReadyCallback = callback;
        }
        
        /// <summary>
        /// Only one set of text fields is written per entry, so the hidden layout keeps whatever
        /// values it had before. A null profile picture asset name leaves the previous sprite in
        /// place.
        /// </summary>
        protected override void ApplyDataEntry(CoopChatEntry dataEntry, int index = 0)
        {
            MessageData = dataEntry;
            
            for (int i = 0; i < ownChatObjects.Count; i++)
            { 
                ownChatObjects[i].SetActive(dataEntry.IsOwnChat);
                otherPlayerChatObjects[i].SetActive(!dataEntry.IsOwnChat);
            }
            
            if (dataEntry.IsOwnChat)
            {
                ownPlayerName.text = dataEntry.PlayerName;
                ownLevelText.text = Core.Localization.Localize.Number(dataEntry.Level);
                ownChatText.text = dataEntry.Text;
                ownTimeText.text = GetUpdatedTime(dataEntry.TimeStamp);

                if (dataEntry.ProfilePictureAssetName != null)
                {
                    SpriteService.ApplySprite(dataEntry.ProfilePictureAssetName, ref ownPlayerImage);
                }
            }
            else
            {
                playerName.text = dataEntry.PlayerName;
                playerLevelText.text = Core.Localization.Localize.Number(dataEntry.Level);
                chatText.text = dataEntry.Text;
                timeText.text = GetUpdatedTime(dataEntry.TimeStamp);

                if (dataEntry.ProfilePictureAssetName != null)
                {
                    SpriteService.ApplySprite(dataEntry.ProfilePictureAssetName, ref playerImage);
                }
            }

            // Delayed with Unity's Invoke so the bubble's rect height is read after the new text
            // has been assigned rather than in the same call.
            Invoke(nameof(UpdateHeight), 0.1f);
        }

        /// <summary>
        /// Only the time label is rewritten, so relative times such as minutes can advance without
        /// reapplying the whole entry.
        /// </summary>
        public void UpdateTimeText()
        {
            if (MessageData.IsOwnChat)
            {
                ownTimeText.text = GetUpdatedTime(MessageData.TimeStamp);
            }
            else
            {
                timeText.text = GetUpdatedTime(MessageData.TimeStamp);
            }
        }

        /// <summary>
        /// Writes the new values into MessageData and updates name, level and picture on the
        /// visible layout. The chat text and time are left alone. A null asset name is still stored
        /// but keeps the current sprite.
        /// </summary>
        public void UpdatePlayerData(string newPlayerName, int playerLevel, int profilePictureId, string profilePictureAssetName)
        {
            MessageData.PlayerName = newPlayerName;
            MessageData.Level = playerLevel;
            MessageData.ProfilePictureId = profilePictureId;
            MessageData.ProfilePictureAssetName = profilePictureAssetName;
            
            if (MessageData.IsOwnChat)
            {
                ownPlayerName.text = MessageData.PlayerName;
                ownLevelText.text = Core.Localization.Localize.Number(MessageData.Level);
                
                if (profilePictureAssetName != null)
                {
                    SpriteService.ApplySprite(profilePictureAssetName, ref ownPlayerImage);
                }
            }
            else
            {
                playerName.text = MessageData.PlayerName;
                playerLevelText.text = Core.Localization.Localize.Number(MessageData.Level);
                
                if (profilePictureAssetName != null)
                {
                    SpriteService.ApplySprite(profilePictureAssetName, ref playerImage);
                }
            }
        }

        /// <summary>
        /// Subtracts from DateTime.UtcNow, so the timestamp is expected in UTC. The largest whole
        /// unit above zero wins. For example, 26 hours gives TotalDays 1.08, which becomes 1 day.
        /// 90 minutes gives 1 hour. 45 seconds gives 0 minutes. A timestamp in the future gives a
        /// negative span and falls through to a negative minute count.
        /// </summary>
        private static string GetUpdatedTime(DateTime time)
        {
            TimeSpan timeSince = DateTime.UtcNow.Subtract(time);

            if ((int)timeSince.TotalDays > 0)
            {
                return Core.Localization.Localize.Text("timeDisplay_xDays", Core.Localization.Localize.Number((int)timeSince.TotalDays));
            }

            if ((int)timeSince.TotalHours > 0)
            {
                return Core.Localization.Localize.Text("timeDisplay_xHours", Core.Localization.Localize.Number((int) timeSince.TotalHours));
            }

            return Core.Localization.Localize.Text("timeDisplay_xMinutes", Core.Localization.Localize.Number((int) timeSince.TotalMinutes));
        }
    }
}
