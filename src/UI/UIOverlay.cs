/*
 * The in-game overlay: its buttons either raise AutoMove and StartScan for other code or switch
 * the ApplicationFSM to an injected UI state. Its setters show or hide the scan, heal and
 * build-info buttons and update the compass and coordinate labels.
 */
using System;
using NorsaVio.Base.AppFSM;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace NorsaVio.UI
{
    public class UIOverlay : MonoBehaviour
    {
        [Inject] private readonly ApplicationFSM _appFsm;
        [Inject] private readonly GameplayState _gameplayState;
        [Inject] private readonly UIMapState _mapState;
        [Inject] private readonly UIChatState _chatState;
        [Inject] private readonly UILogsState _logsState;
        [Inject] private readonly UIMagicState _magicState;
        [Inject] private readonly UIAbilsState _abilsState;

        public MoveModeSwitch MoveModeSwitch;
        public Button AutoMoveButton;
        public Button ScanButton;
        public Button MapButton;
        public Button ChatButton;
        public Button LogsButton;
        public Button MagicButton;
        public Button AbilsButton;
        public GameObject HealButton;
        public GameObject BuildInfoButton;
        public TextMeshProUGUI CompassLabel;
        public TextMeshProUGUI CoordinatesLabel;

        public event Action AutoMove;
        public event Action StartScan;

        private void Awake()
        {
            AutoMoveButton.onClick.AddListener(() => AutoMove?.Invoke());
            ScanButton.onClick.AddListener(() => StartScan?.Invoke());
            // Map, chat and logs request their own state on every click, while magic and abilities
            // toggle through SwitchState.
            MapButton.onClick.AddListener(() => _appFsm.ChangeState(_mapState));
            ChatButton.onClick.AddListener(() => _appFsm.ChangeState(_chatState));
            LogsButton.onClick.AddListener(() => _appFsm.ChangeState(_logsState));
            MagicButton.onClick.AddListener(() => SwitchState(_magicState));
            AbilsButton.onClick.AddListener(() => SwitchState(_abilsState));
        }

        private void SwitchState(IAppState state)
        {
            // Clicking magic while the magic state is current returns to gameplay; from any other
            // state, the same click opens magic.
            _appFsm.ChangeState(_appFsm.EqualsState(state) ? _gameplayState : state);
        }

        public void ShowScanButton(bool show) => ScanButton.gameObject.SetActive(show);
        public void SetCompassLabel(string label) => CompassLabel.text = label;
        public void AllowHeal(bool allow) => HealButton.SetActive(allow);
        public void AllowBuildInfo(bool allow) => BuildInfoButton.SetActive(allow);

        public void UpdateCoordinates(Vector3 position, Vector2Int chunk)
        {
            // Values print without decimals, so position (12.6, 0, -3.4) in chunk (1, -1) reads "x
            // 13 z -3 chunk 1 -1". The y value is not shown.
            CoordinatesLabel.text = $"x {position.x:f0} z {position.z:f0} chunk {chunk.x} {chunk.y}";
        }
    }
}
