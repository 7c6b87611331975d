/*
 * Shows the multiplayer chat. Raw server messages arrive through the injected SessionController. A
 * "list" response rebuilds two stores: a list of formatted message lines and a uid-to-name map of
 * the other users. A notification of a new chat message does not append anything; it sends a
 * ListRequest, so the display is redrawn from the next full list. The UI objects are rebuilt from
 * the two stores in a coroutine started through AsyncProvider, but only while the panel is active.
 * OnEnable repeats that rebuild, so data received while the panel was hidden appears once it is
 * shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NorsaVio.Base.AppFSM;
using NorsaVio.Network;
using NorsaVio.Network.Requests;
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
    public class ChatPanel : MonoBehaviour
    {
        [Inject] private readonly AppController _appController;
        [Inject] private readonly ApplicationFSM _applicationFsm;
        [Inject] private readonly GameplayState _gameplayState;
        [Inject] private LocalPlayerController _localPlayer;
        
        public ScrollRect MessagesScrollRect;
        public RectTransform MessagesContent;
        public RectTransform UsersContent;
        public GameObject    UsersPanel;
        public GameObject    SmilesPanel;
        public ChatMessage   MessagePrefab;
        public UserListItem  UserListItem;
        public Button        CloseButton;
        public Button        UsersButton;
        public Button        SmilesButton;
        public Button        SendButton;
        public TMP_Dropdown  UsersDropdown;
        public RectTransform SmileContent;
        public Sprite[]      SmileSprites;
        public Button        SmilePrefab;
        private const float Spacing = 10f;

        /// <summary>
        /// Holds the instantiated message and user rows so that ClearItems can destroy them at the
        /// start of each rebuild.
        /// </summary>
        private List<ChatMessage>  _messageItems            = new List<ChatMessage>();
        private List<UserListItem> _userItems               = new List<UserListItem>();
        private SessionController  _sessionController;
        /// <summary>
        /// Longer input is cut to its first 250 characters before sending; a 300-character text
        /// sends characters 0 to 249.
        /// </summary>
        private const int          MessageLengthLimit       = 250;

        [Inject]
        private readonly AsyncProvider _asyncSvc;

        [Serializable]
        public class ChatMsg
        {
            public string msg;
        }

        public Sprite[] PlatformImages;

        private void Start()
        {
            CloseButton.onClick.AddListener(() => { _applicationFsm.ChangeState(_gameplayState); });
            UsersButton.onClick.AddListener(() => { UsersPanel.SetActive(true); });
            SmilesButton.onClick.AddListener(() => { SmilesPanel.SetActive(true); });
            SendButton.onClick.AddListener(() => { SendMsg(); });
            // Smile buttons form a grid of 8 columns spaced 150 units apart; for example, j = 9
            // gets x = 1 and y = 1, which places it at (150, -150).
            int x = 0;
            int y = 0;
            for (int j = 0; j < SmileSprites.Length; j++)
            {
                Button smileButton = Instantiate(SmilePrefab, SmileContent);
                smileButton.GetComponent<Image>().sprite = SmileSprites[j];
                (smileButton.transform as RectTransform).anchoredPosition =
                    new Vector2(150 * x, -150 * y);
                x++;
                if ((j + 1) % 8 == 0)
                {
                    y++;
                    x = 0;
                }
                // Copies j so that each listener captures its own index; a lambda that captured
                // the for-loop variable itself would see its final value, SmileSprites.Length, on
                // every button.
                int smile = j;
                smileButton.onClick.AddListener(() => { AddSmile(smile); });
            }
        }

        private void AddSmile(int smile)
        {
            // Appends a TextMeshPro inline sprite tag carrying the button's index; nothing is
            // trimmed here, so the length limit only applies at send time and can cut through a
            // tag.
            MessageInput.text += $"<sprite={smile}>";
        }

        /// <summary>
        /// Text of the dropdown option selected before a list refresh, used to reselect the same
        /// user after the options are replaced.
        /// </summary>
        private string _prevSelectedUser;

        private readonly List<string>       _messages = new List<string>();
        /// <summary>
        /// Maps uid to display name for every listed user except the local player; it is cleared
        /// and refilled on each list response.
        /// </summary>
        private          Dictionary<string, string> _users    = new Dictionary<string, string>();

        public TMP_InputField MessageInput;

        /// <summary>
        /// uid comes from a user row's SendPrivate event; null means the recipient is taken from
        /// the dropdown. Empty or whitespace-only input returns early and leaves the field
        /// unchanged.
        /// </summary>
        private void SendMsg(string uid = null)
        {
            if (string.IsNullOrWhiteSpace(MessageInput.text))
                return;

            string message = MessageInput.text;
            if (message.Length > MessageLengthLimit)
            {
                message = message.Substring(0, MessageLengthLimit);
            }

            string tuid = uid;
            // Option 0 is the general chat entry, so only a nonzero selection names a recipient.
            // The uid is found by matching the option text against the names in _users; the first
            // match in enumeration order wins, and no match leaves tuid null.
            if (tuid == null && UsersDropdown.value != 0)
            {
                foreach (var user in _users)
                {
                    if (user.Value == UsersDropdown.options[UsersDropdown.value].text)
                    {
                        tuid = user.Key;
                        break;
                    }
                }
            }
            
            Debug.Log(tuid);
            
            var data = new ChatMessageRequest()
            {
                msg = message,
                tid = tuid
            };
            
            // The field is cleared right after sending; the sent text only appears once a later
            // list response rebuilds the messages.
            _sessionController.SendMsg(data);
            MessageInput.text = string.Empty;
        }

        /// <summary>
        /// Zenject calls this during injection, which subscribes the panel to every message the
        /// session receives.
        /// </summary>
        [Inject]
        private void Construct(SessionController sessionController)
        {
            _sessionController                 =  sessionController;
            sessionController.MessageReceived += SessionControllerOnMessageReceived;
        }
        public event Action ChatMsgReceived;
        /// <summary>
        /// Each payload is parsed once generically to read cmd and a, then again as the concrete
        /// type. "list" rebuilds everything. A "msg" payload for which GetMessageResponseType
        /// returns false asks the server for a fresh list and raises ChatMsgReceived; when it
        /// returns true, nothing happens here.
        /// </summary>
        private void SessionControllerOnMessageReceived(string message)
        {
            var resp = APIResponse.GetResponseObject(message);
            if (resp.cmd == "list")
            {
                var listResp = APIResponse.GetResponseOfType<ListResponse>(message);
                UpdateMessages(listResp);
            }

            if (resp.cmd == "msg" || resp.a == "msg")
            {
                if (!APIResponse.GetMessageResponseType(message, out _))
                {
                    _sessionController.SendMsg(new ListRequest());
                    ChatMsgReceived?.Invoke();    
                }
            }
        }

        private void UpdateMessages(ListResponse list)
        {
            // Captured before the options are replaced below, so the selection can be restored by
            // name afterwards.
            _prevSelectedUser = UsersDropdown.options[UsersDropdown.value].text;
            ClearMessages();
            foreach (var message in list.Messages())
            {
                // The order of the checks matters. Anything addressed to the local uid is shown as
                // a private message received. A message sent by the local player to a target other
                // than "0" is shown as a private message sent. Everything else, including messages
                // to "0", is shown as public with the sender's name.
                if (message.to == _localPlayer.PlayerData.Uid)
                {
                    _messages.Add($"[{message.date}] <color=blue>[Private from {message.sender}]</color>: {message.message}");
                }
                else if ((message.to != "0") && message.from == _localPlayer.PlayerData.Uid)
                {
                    _messages.Add($"[{message.date}] <color=green>[Private to {message.reciever}]</color>: {message.message}");
                }
                else
                {
                    _messages.Add($"[{message.date}] <color=red>{message.sender}</color>: {message.message}");
                }
            }
            
            // Reverses the response order, so the response's last entry becomes the top row;
            // UpdateItems stacks rows downward and then scrolls to the bottom.
            _messages.Reverse();
            List<TMP_Dropdown.OptionData> newUsers = new List<TMP_Dropdown.OptionData>();
            // Index 0 is the general chat entry, which is why SendMsg treats value 0 as no
            // recipient.
            newUsers.Add(new TMP_Dropdown.OptionData("Чат"));

            foreach (var user in list.Users())
            {
                if (user.uid != _localPlayer.PlayerData.Uid)
                {
                    // Dictionary.Add throws if one response lists the same uid twice; repeats
                    // across responses are fine because ClearMessages emptied _users first.
                    _users.Add(user.uid, user.name);
                    // PlatformImages needs at least five entries: index 0 is the fallback for any
                    // other platform string, and 1 to 4 match windows, android, ios and web.
                    Sprite userSprite = PlatformImages[0];
                    if (user.platform == "windows")
                    {
                        userSprite = PlatformImages[1];
                    }
                    else if (user.platform == "android")
                    {
                        userSprite = PlatformImages[2];
                    }
                    else if (user.platform == "ios")
                    {
                        userSprite = PlatformImages[3];
                    }
                    else if (user.platform == "web")
                    {
                        userSprite = PlatformImages[4];
                    }
                    
                    newUsers.Add(new TMP_Dropdown.OptionData(user.name, userSprite));
                }
            }

            UsersDropdown.options = newUsers;
            // Resets the selection to general chat, then restores the previous user by name. If
            // "Bob" was at index 3 and is now at index 1, value becomes 1; if he has left, value
            // stays 0.
            UsersDropdown.value = 0;
            for (int i = 0; i < newUsers.Count; i++)
            {
                if (UsersDropdown.options[i].text == _prevSelectedUser)
                {
                    UsersDropdown.value = i;
                    break;
                }
            }
            
                
            RearrangeItems();
        }

        private void RearrangeItems()
        {
            // While the panel is hidden, only the data lists are updated; OnEnable runs the
            // rebuild later from them.
            if (gameObject.activeSelf)
            {
                _asyncSvc.StartAsync(UpdateItems(_messages));
            }
        }

        public void Show(bool show)
        {
            gameObject.SetActive(show);
        }

        private void OnEnable()
        {
            // Popups start closed each time the panel opens.
            UsersPanel.SetActive(false);
            SmilesPanel.SetActive(false);
            RearrangeItems();
        }

        /// <summary>
        /// Clears data only; the UI rows are destroyed by ClearItems when the next rebuild starts.
        /// </summary>
        private void ClearMessages()
        {
            _messages.Clear();
            _users.Clear();
        }

        private void ClearItems()
        {
            foreach (var item in _messageItems)
            {
                Destroy(item.gameObject);
            }
            _messageItems.Clear();
            foreach (var item in _userItems)
            {
                Destroy(item.gameObject);
            }
            _userItems.Clear();
        }

        /// <summary>
        /// Turns a few escaped sequences back into characters; the two-character backslash-n
        /// becomes a real newline and "#38;" is removed. For example, "a &amp;lt;b&amp;gt;" becomes
        /// "a &lt;b&gt;".
        /// </summary>
        private string DecodeHtml(string message)
        {
            return message
                .Replace("&lt;", "<")
                .Replace("&gt;", ">")
                .Replace("&quot;", "\"")
                .Replace("\\n", "\n")
                .Replace("#38;", "");
        }

        /// <summary>
        /// Destroys the old rows and creates new ones, then waits until the end of the frame before
        /// reading ItemHeight. The rows are then stacked downward with Spacing between them. With
        /// heights 40 and 60, the offsets are 0 and -50 and the content height is 120.
        /// </summary>
        private IEnumerator UpdateItems(List<string> messages)
        {
            ClearItems();
            foreach (var message in messages)
            {
                var item = Instantiate(MessagePrefab, MessagesContent);
                item.Init(DecodeHtml(message));
                _messageItems.Add(item);
            }

            foreach (var item in _users)
            {
                var user = Instantiate(UserListItem, UsersContent);
                user.Init(item.Key, item.Value);
                _userItems.Add(user);
                // Each new row's private-send button routes back into SendMsg with that row's uid.
                user.SendPrivate += ItemOnSendPrivate;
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
            
            height = 0f;
            foreach (var item in _userItems)
            {
                item.SetVerticalOffset(-height);
                item.Refresh();
                height += item.ItemHeight + Spacing;
            }
            UsersContent.sizeDelta = new Vector2(UsersContent.sizeDelta.x, height);
            // A second wait lets the ScrollRect pick up the new content size; normalizedPosition
            // (0, 0) then scrolls to the bottom of the list.
            yield return new WaitForEndOfFrame();
            MessagesScrollRect.normalizedPosition = new Vector2(0, 0);
        }

        private void ItemOnSendPrivate(string uid)
        {
            SendMsg(uid);
        }

        /// <summary>
        /// With no camera passed, the point test treats the rect as lying on a screen-space overlay
        /// canvas.
        /// </summary>
        private bool CheckClickInside(RectTransform rectTransform)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition);
        }

        /// <summary>
        /// On a left mouse press, each open popup stays open only if the press lands inside its own
        /// rect.
        /// </summary>
        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (UsersPanel.activeSelf)
                {
                    UsersPanel.SetActive(CheckClickInside(UsersPanel.transform as RectTransform));
                }

                if (SmilesPanel.activeSelf)
                {
                    SmilesPanel.SetActive(CheckClickInside(SmilesPanel.transform as RectTransform));
                }
            }
        }
    }
}
