using NorsaVio.Network;
using NorsaVio.Network.ClientNotifications;
using NorsaVio.Network.Responses;
using UnityEngine;
using Zenject;

namespace NorsaVio.Gameplay
{
    /// <summary>
    /// Another player's character, driven by the move messages the server relays from that player.
    /// </summary>
    public class NetworkPlayerController
    {
        public class Factory : Factory<string, int, bool, bool, NetworkPlayerController>
        {
        }

        public CharController _character;

        private readonly SessionController _sessionController;

        /// <summary>
        /// sexZero is the list's `sex == 0`; with `male` given as well, it is not needed here.
        /// </summary>
        public NetworkPlayerController(string uid, int race, bool male, bool sexZero,
            CharController.Factory characterFactory, SessionController sessionController)
        {
            Uid = uid;
            _sessionController = sessionController;
            _character = characterFactory.Create(race, 0, male);
            _character.Init();
            sessionController.MessageReceived += OnMessageReceived;
        }

        public string Uid { get; private set; }
        public int Map { get; private set; }
        public bool IsWaiting { get; set; }

        public bool Active
        {
            get => _character.gameObject.activeSelf;
            set => _character.gameObject.SetActive(value);
        }

        public void SetData(string login, string uid)
        {
            Uid = uid;
            _character.SetData(login, uid, true);
        }

        public void Move(Vector3 position)
        {
            _character.Move(position);
        }

        public void SetMoveMode(bool run)
        {
            _character.Run = run;
        }

        public void SetMap(int map)
        {
            Map = map;
        }

        public void Dispose()
        {
            _sessionController.MessageReceived -= OnMessageReceived;
            Object.Destroy(_character.gameObject);
        }

        /// <summary>
        /// The first move places the character; later ones walk it, except while it is hidden,
        /// since a hidden character does not update.
        /// </summary>
        private void OnMessageReceived(string message)
        {
            var response = APIResponse.GetResponseObject(message);
            if (response.cmd != "msg" || response.fid != Uid
                || !APIResponse.GetMessageResponseType(message, out var type) || type != "move")
            {
                return;
            }

            var msg = APIResponse.GetResponseOfType<MoveMessage>(message).msg;
            var position = new Vector3(msg.pos[0], msg.pos[1], msg.pos[2]);
            Map = msg.map;
            if (IsWaiting || !Active)
            {
                IsWaiting = false;
                Move(position);
            }
            else
            {
                _character.SetTarget(position, TargetAction.Move);
            }
        }
    }
}
