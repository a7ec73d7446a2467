using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Chat tab of the coop menu: lists the coop chat and posts the typed message. While the tab
    /// shows, chat polling is off (no unread badge on the HUD); messages that came in meanwhile are
    /// taken from the chat queue when it opens.
    /// </summary>
    public class CoopChatContent : ADialogContent
    {
        [SerializeField] private CoopChatScrollerController messageList;
        [SerializeField] private TMP_InputField messageInput;
        [SerializeField] private Button sendButton;

        private readonly List<CoopChatEntry> messages = new List<CoopChatEntry>();

        public override void Load()
        {
            messageList.Init();
            ChatService.ClearAllMessages += OnClearAllMessages;
        }

        public override void Show()
        {
            messages.AddRange(ChatService.PollPendingMessages());
            // Turning polling off clears the queue just taken and the unread count.
            ChatService.PollingModeEnabled = false;
            ChatService.MessageReceived += OnMessageReceived;
            sendButton.onClick.AddListener(OnSendClicked);
            messageList.SetData(messages, messages.Count - 1);
        }

        public override void Hide()
        {
            ChatService.MessageReceived -= OnMessageReceived;
            sendButton.onClick.RemoveListener(OnSendClicked);
            ChatService.PollingModeEnabled = true;
        }

        public override void Unload()
        {
            ChatService.ClearAllMessages -= OnClearAllMessages;
        }

        private void OnMessageReceived(CoopChatEntry message)
        {
            messages.Add(message);
            messageList.SetData(messages, messages.Count - 1);
        }

        private void OnClearAllMessages()
        {
            messages.Clear();
            messageList.SetData(messages);
        }

        /// <summary>
        /// A blank message is not sent; the posted one comes back from the chat server like any
        /// other.
        /// </summary>
        private void OnSendClicked()
        {
            string text = messageInput.text.Trim();
            if (text.Length == 0)
            {
                return;
            }

            ChatService.SendMessage(text);
            messageInput.text = string.Empty;
        }
    }
}
