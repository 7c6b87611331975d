/*
 * Displays the strings in LoggingManager.ListLogs as a scrollable list. Each time the panel is
 * enabled, it copies the logs into a local list and rebuilds the ChatMessage rows in a coroutine
 * started through AsyncProvider. Rows are stacked top to bottom by their measured height, and the
 * view then scrolls to the bottom. Unlike the chat panel, the text is not HTML-decoded, and the
 * list only refreshes when the panel is enabled again. The close button returns the application
 * FSM to the gameplay state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NorsaVio.Base.AppFSM;
using NorsaVio.Network;
using NorsaVio.Network.Requests.Chat;
using NorsaVio.Network.Responses;
using NorsaVio.Services;
using NorsaVio.Base;
using NorsaVio.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;

namespace NorsaVio.UI.Chat
{
    public class LogsPanel : MonoBehaviour
    {
        [Inject] private readonly ApplicationFSM _applicationFsm;
        [Inject] private readonly GameplayState _gameplayState;
        
        public ScrollRect MessagesScrollRect;
        public RectTransform MessagesContent;
        public ChatMessage   MessagePrefab;
        public Button        CloseButton;
        private const float Spacing = 10f;

        private List<ChatMessage>  _messageItems            = new List<ChatMessage>();

        [Inject]
        private readonly AsyncProvider _asyncSvc;

        private void Start()
        {
            CloseButton.onClick.AddListener(() =>
            {
                _applicationFsm.ChangeState(_gameplayState);
            });
        }

        private string _prevSelectedUser;

        private readonly List<string>       _messages = new List<string>();

        /// <summary>
        /// Re-reads the whole log, so entries added since the last opening appear; the rows are
        /// rebuilt only while the object is active.
        /// </summary>
        private void UpdateMessages()
        {
            ClearMessages();
            foreach (var message in LoggingManager.ListLogs)
            {
                _messages.Add(message);
            }
            RearrangeItems();
        }

        public void Show(bool show)
        {
            gameObject.SetActive(show);
        }

        private void RearrangeItems()
        {
            if (gameObject.activeSelf)
            {
                _asyncSvc.StartAsync(UpdateItems(_messages));
            }
        }

        /// <summary>
        /// Opening the panel is the only point in this class where the log is read again.
        /// </summary>
        private void OnEnable()
        {
            UpdateMessages();
            
            RearrangeItems();
        }

        private void ClearMessages()
        {
            _messages.Clear();
        }

        private void ClearItems()
        {
            foreach (var item in _messageItems)
            {
                Destroy(item.gameObject);
            }
            _messageItems.Clear();
        }

        /// <summary>
        /// Waits until the end of the frame so that each row's ItemHeight is measured before
        /// stacking. With heights 30 and 50 and a spacing of 10, the offsets are 0 and -40 and the
        /// content height is 100. A second wait comes before scrolling to the bottom.
        /// </summary>
        private IEnumerator UpdateItems(List<string> messages)
        {
            ClearItems();
            foreach (var message in messages)
            {
                var item = Instantiate(MessagePrefab, MessagesContent);
                item.Init(message);
                _messageItems.Add(item);
            }

            yield return new WaitForEndOfFrame();
            float height = 0f;
            foreach (var item in _messageItems)
            {
                item.SetVerticalOffset(-height);
                item.Refresh();
                height += item.ItemHeight + Spacing;
            }
            MessagesContent.sizeDelta = new Vector2(MessagesContent.sizeDelta.x, height);
            
            yield return new WaitForEndOfFrame();
            MessagesScrollRect.normalizedPosition = new Vector2(0, 0);
        }

        private bool CheckClickInside(RectTransform rectTransform)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition);
        }
    }
}
