/*
 * Builds the game's UI in code: first the prefabs that views clone, then a canvas with one child
 * object per view, with each view's controls created beneath it and assigned to that view's public
 * fields. Every control gets its own child object with a RectTransform through Node and Add, and
 * each button gets a child label. The returned UIScene keeps references to every view and prefab
 * for the game installer. Before returning, it deactivates the views and the controls that game
 * code switches on later.
 */
using System.Collections.Generic;
using System.Linq;
using NorsaVio.Services;
using NorsaVio.UI;
using NorsaVio.UI.Chat;
using NorsaVio.UI.MessageDialog;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NorsaVio.Start
{
    /// <summary>
    /// What the scene's canvas holds: every view with the controls its class uses, and the UI
    /// prefabs. Views start inactive except the loading view; the states show them.
    /// </summary>
    public class UIScene
    {
        public GameObject Canvas;
        public AsyncProvider AsyncProvider;
        public LoadingPanel Loading;
        public LoginPanel Login;
        public UIOverlay Overlay;
        public MapPanel MapPanel;
        public ChatPanel Chat;
        public LogsPanel Logs;
        public CraftProgressPanel CraftProgress;
        public ProgressVisualizerPanel ProgressVisualizer;
        public ActionSelector ActionSelector;
        public MessagePanel MessagePanelPrefab;
        public MessageDialogButton MessageButtonPrefab;
        public ChatMessage ChatMessagePrefab;
        public UserListItem UserListItemPrefab;
        public Button SmilePrefab;

        public static UIScene Build()
        {
            var ui = new UIScene();
            ui.AsyncProvider = new GameObject("AsyncProvider").AddComponent<AsyncProvider>();
            // Prefabs must be built before any view, because the chat and logs panels copy their
            // references below. If they were built later, those fields would stay null.
            ui.BuildPrefabs();
            ui.Canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var canvas = ui.Canvas.transform;

            ui.Loading = Add<LoadingPanel>("LoadingPanel", canvas);
            // The loading view gets starting text, which LoadingPanel replaces as status updates
            // arrive.
            ui.Loading.StatusLabel = Label("StatusLabel", ui.Loading.transform, "Loading...");

            var login = ui.Login = Add<LoginPanel>("LoginPanel", canvas);
            login.LoginInput = Add<TMP_InputField>("LoginInput", login.transform);
            login.PasswordInput = Add<TMP_InputField>("PasswordInput", login.transform);
            login.CodeInput = Add<TMP_InputField>("CodeInput", login.transform);
            login.LoginButton = Btn("LoginButton", login.transform, "Login");

            var overlay = ui.Overlay = Add<UIOverlay>("Overlay", canvas);
            var o = overlay.transform;
            overlay.MoveModeSwitch = Add<MoveModeSwitch>("RunToggle", o);
            // The label starts as "Walk", matching MoveModeSwitch's initial false state.
            overlay.MoveModeSwitch.Label = Label("Label", overlay.MoveModeSwitch.transform, "Walk");
            overlay.AutoMoveButton = Btn("AutoMoveButton", o, "Auto move");
            overlay.ScanButton = Btn("ScanButton", o, "Scan");
            overlay.MapButton = Btn("MapButton", o, "Map");
            overlay.ChatButton = Btn("ChatButton", o, "Chat");
            overlay.LogsButton = Btn("LogsButton", o, "Logs");
            overlay.MagicButton = Btn("MagicButton", o, "Magic");
            overlay.AbilsButton = Btn("AbilsButton", o, "Abilities");
            // UIOverlay holds these two as GameObjects, so the buttons' objects are stored, and
            // AllowHeal and AllowBuildInfo toggle them whole.
            overlay.HealButton = Btn("HealButton", o, "Heal").gameObject;
            overlay.BuildInfoButton = Btn("BuildInfoButton", o, "Build info").gameObject;
            overlay.CompassLabel = Label("CompassLabel", o);
            overlay.CoordinatesLabel = Label("CoordinatesLabel", o);

            var map = ui.MapPanel = Add<MapPanel>("MapPanel", canvas);
            map.MapImage = Add<RawImage>("MapImage", map.transform);
            map.CoordsInput = Add<TMP_InputField>("CoordsInput", map.transform);
            map.TeleportButton = Btn("TeleportButton", map.transform, "Teleport");
            map.TeleportToButton = Btn("TeleportToButton", map.transform, "Teleport to");
            map.CloseButton = Btn("MapCloseButton", map.transform, "Close");

            var chat = ui.Chat = Add<ChatPanel>("ChatPanel", canvas);
            var c = chat.transform;
            chat.MessagesScrollRect = Add<ScrollRect>("MessagesScroll", c);
            // Message content is a child of the scroll rect's own object. Users and smiles each
            // get a panel object with a content node inside it.
            chat.MessagesContent = Node("MessagesContent", chat.MessagesScrollRect.transform);
            chat.UsersPanel = Node("UsersPanel", c).gameObject;
            chat.UsersContent = Node("UsersContent", chat.UsersPanel.transform);
            chat.SmilesPanel = Node("SmilesPanel", c).gameObject;
            chat.SmileContent = Node("SmileContent", chat.SmilesPanel.transform);
            chat.CloseButton = Btn("ChatCloseButton", c, "Close");
            chat.UsersButton = Btn("UsersButton", c, "Users");
            chat.SmilesButton = Btn("SmilesButton", c, "Smiles");
            chat.SendButton = Btn("SendButton", c, "Send");
            chat.UsersDropdown = Add<TMP_Dropdown>("UsersDropdown", c);
            // The dropdown starts with a single option at index 0.
            chat.UsersDropdown.options = new List<TMP_Dropdown.OptionData> { new TMP_Dropdown.OptionData("Чат") };
            chat.MessageInput = Add<TMP_InputField>("MessageInput", c);
            // These prefab references are set only because BuildPrefabs ran first. The logs panel
            // reuses the same chat message prefab.
            chat.MessagePrefab = ui.ChatMessagePrefab;
            chat.UserListItem = ui.UserListItemPrefab;
            chat.SmilePrefab = ui.SmilePrefab;
            chat.SmileSprites = Sprites(4);
            chat.PlatformImages = Sprites(5);

            var logs = ui.Logs = Add<LogsPanel>("LogsPanel", canvas);
            logs.MessagesScrollRect = Add<ScrollRect>("LogsScroll", logs.transform);
            logs.MessagesContent = Node("LogsContent", logs.MessagesScrollRect.transform);
            logs.MessagePrefab = ui.ChatMessagePrefab;
            logs.CloseButton = Btn("LogsCloseButton", logs.transform, "Close");

            ui.CraftProgress = Add<CraftProgressPanel>("CraftProgressPanel", canvas);
            ui.CraftProgress.TimerLabel = Label("CraftTimerLabel", ui.CraftProgress.transform);

            var progress = ui.ProgressVisualizer = Add<ProgressVisualizerPanel>("ProgressVisualizerPanel", canvas);
            progress.Label = Label("ProgressTitle", progress.transform);
            progress.ProgressLabel = Label("ProgressLabel", progress.transform);

            var actions = ui.ActionSelector = Add<ActionSelector>("ActionSelector", canvas);
            actions.PlayerLabel = Label("PlayerLabel", actions.transform);
            actions.AttackButton = Btn("AttackButton", actions.transform, "Attack");
            actions.CancelButton = Btn("CancelButton", actions.transform, "Cancel");

            // Deactivating the heal and build-info buttons, the coordinates input and both
            // teleport buttons keeps them hidden even when their panel is shown. They appear only
            // when AllowHeal, AllowBuildInfo, AllowTeleport or AllowTeleportTo turns them on, and
            // MapPanel shows the input only once a teleport button is active.
            foreach (var hidden in new Component[] { login, overlay, overlay.HealButton.transform, overlay.BuildInfoButton.transform,
                         map, map.CoordsInput, map.TeleportButton, map.TeleportToButton, chat, logs, ui.CraftProgress, progress, actions })
            {
                hidden.gameObject.SetActive(false);
            }
            return ui;
        }

        private void BuildPrefabs()
        {
            // The dialog button prefab comes first, because the message panel prefab below stores
            // it as ButtonPrefab to clone for each button.
            MessageButtonPrefab = Asset("MessageButton").AddComponent<MessageDialogButton>();
            MessageButtonPrefab.Label = Label("Label", MessageButtonPrefab.transform);

            MessagePanelPrefab = Asset("MessagePanel").AddComponent<MessagePanel>();
            MessagePanelPrefab.Text = Label("MessageText", MessagePanelPrefab.transform);
            MessagePanelPrefab.ButtonsContent = Node("Buttons", MessagePanelPrefab.transform);
            MessagePanelPrefab.ButtonPrefab = MessageButtonPrefab;

            ChatMessagePrefab = Asset("ChatMessage").AddComponent<ChatMessage>();
            // The text component sits on the prefab's root, so ChatMessage.Refresh resizes the
            // same object that holds the text.
            ChatMessagePrefab.Text = ChatMessagePrefab.gameObject.AddComponent<TextMeshProUGUI>();

            UserListItemPrefab = Asset("UserListItem").AddComponent<UserListItem>();
            // The fixed height of 40 set next is what UserListItem.Refresh reads back as its
            // ItemHeight.
            UserListItemPrefab.NameLabel = Label("Label", UserListItemPrefab.transform);
            (UserListItemPrefab.transform as RectTransform).sizeDelta = new Vector2(300f, 40f);

            SmilePrefab = Asset("Smile").AddComponent<Button>();
            SmilePrefab.gameObject.AddComponent<Image>();
        }

        private static GameObject Asset(string name)
        {
            var asset = Prefab.Create(name);
            // Adding a RectTransform replaces the plain Transform, so the "transform as
            // RectTransform" casts in ChatMessage, UserListItem and MessagePanel get a value
            // instead of null.
            asset.AddComponent<RectTransform>();
            return asset;
        }

        private static RectTransform Node(string name, Transform parent)
        {
            var node = new GameObject(name, typeof(RectTransform));
            // Because worldPositionStays is false, the node keeps its default local position,
            // rotation and scale under the new parent instead of being offset to keep its world
            // pose.
            node.transform.SetParent(parent, false);
            return node.transform as RectTransform;
        }

        private static T Add<T>(string name, Transform parent) where T : Component => Node(name, parent).gameObject.AddComponent<T>();

        /// <summary>
        /// Text defaults to empty, so labels that are filled at runtime start blank.
        /// </summary>
        private static TextMeshProUGUI Label(string name, Transform parent, string text = "")
        {
            var label = Add<TextMeshProUGUI>(name, parent);
            label.text = text;
            return label;
        }

        private static Button Btn(string name, Transform parent, string text)
        {
            var button = Add<Button>(name, parent);
            // Each button's caption is a child label named "Label"; the button itself keeps no
            // reference to it.
            Label("Label", button.transform, text);
            return button;
        }

        /// <summary>
        /// Each entry is a blank new Sprite that only fills the array to the requested count.
        /// </summary>
        private static Sprite[] Sprites(int count) => Enumerable.Range(0, count).Select(_ => new Sprite()).ToArray();
    }
}
