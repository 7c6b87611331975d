/*
 * Links the local character, the target pointer and the server for the local player. Move and
 * SetTarget steer the CharController and send a move user message. Tick meters running against
 * PlayerData.WalkTime and resends the position about once per MovePeriod, but only while a
 * character is set. The character's Reached event becomes a take request or a timed craft, and its
 * mining updates are forwarded and end the craft. SetTarget needs SetCharacter to have run, and
 * SetMaxRunTime needs PlayerData.
 */
using System;
using NorsaVio.Environment.Map.Object.Interactive;
using NorsaVio.Gameplay.Local.Player;
using NorsaVio.Network;
using NorsaVio.Network.Requests;
using NorsaVio.Network.Requests.UserMessages;
using UnityEngine;
using Zenject;

namespace NorsaVio.Gameplay
{
    /// <summary>
    /// The local player: drives its character, tells the server where it goes, and turns the
    /// character's arrivals into takes and crafts.
    /// </summary>
    public class LocalPlayerController : ITickable
    {
        /// <summary>
        /// Seconds a fresh chop or dig lasts.
        /// </summary>
        private const float CraftTime = 5f;
        private const float MovePeriod = 1f;

        [Inject] private readonly SessionController _sessionController;
        [Inject] private readonly TargetPointer _targetPointer;

        private CharController _character;
        /// <summary>
        /// Last position given to Move; Position falls back to it while no character is set.
        /// </summary>
        private Vector3 _position;
        /// <summary>
        /// Kept so that a character set later starts in the chosen mode.
        /// </summary>
        private bool _run;
        private float _runTime;
        private float _maxRunTime;
        /// <summary>
        /// Time.time of the last send from any caller, so explicit moves also delay the periodic
        /// resend.
        /// </summary>
        private float _moveSendTs;

        public event Action<Vector3> TakeItem;
        public event Action<Vector3, int, bool> MiningStateUpdated;
        public event Action<bool, float> CraftStateChanged;
        public event Action MaxRunReached;

        public PlayerData PlayerData { get; set; }
        public PlayerSpawnData PlayerSpawnData { get; set; }
        public CraftData CraftData { get; set; }
        public bool IsCrafting { get; set; }
        public int Map { get; private set; }
        public CharController CharacterController => _character;
        public TargetAction CurrentAction => _character ? _character.CurrentAction : TargetAction.None;
        public Vector3 Position => _character ? _character.transform.position : _position;
        public Quaternion Rotation => _character ? _character.transform.rotation : Quaternion.identity;
        public Vector3 Forward => _character ? _character.transform.forward : Vector3.forward;

        /// <summary>
        /// Hands the stored run mode to the new character and hooks its arrival and mining events.
        /// </summary>
        public void SetCharacter(CharController character)
        {
            _character = character;
            character.Run = _run;
            character.Reached += OnReached;
            character.MiningStateUpdated += OnMiningStateUpdated;
        }

        public void SetMap(int map)
        {
            // Stored first so every later move message carries the new map.
            Map = map;
            _sessionController.SendMsg(new ChangeMap { msg = new ChangeMap.Message { map = map } });
        }

        public void Move(Vector3 position)
        {
            _position = position;
            _targetPointer.Hide();
            if (_character)
            {
                _character.Move(position);
            }
            // Reports Position: the character's position after the call, or the given position
            // when no character is set.
            SendMove(Position);
        }

        /// <summary>
        /// force: take the target even while a craft runs (ending it); otherwise a craft is not
        /// interrupted.
        /// </summary>
        public void SetTarget(Vector3 target, TargetAction action, bool force = false, float stopDist = 0.5f)
        {
            // False means the character did not take the target, so the pointer and the server are
            // left as they were.
            if (!_character.SetTarget(target, action, force, stopDist))
            {
                return;
            }

            if (action == TargetAction.Move)
            {
                _targetPointer.SetPosition(target);
            }
            else
            {
                _targetPointer.Hide();
            }
            // The server gets the destination, not the current position.
            SendMove(target);
        }

        public void SetMoveMode(bool run)
        {
            _run = run;
            if (_character)
            {
                _character.Run = run;
            }
        }

        public void SetMaxRunTime()
        {
            // Restarts the meter; with a WalkTime of 10, running stops after 10 s of total
            // running.
            _maxRunTime = PlayerData.WalkTime;
            _runTime = 0f;
        }

        public void Tick()
        {
            if (!_character)
            {
                return;
            }

            // Running time adds up over all runs; reaching the limit turns running off.
            if (_run && _character.Walking)
            {
                // Counts only while running and walking, so 6 s of running, a stop, and 4 s more
                // reach a limit of 10; MyTime.DeltaTime must be current.
                _runTime += MyTime.DeltaTime;
                if (_runTime >= _maxRunTime)
                {
                    _runTime = 0f;
                    SetMoveMode(false);
                    MaxRunReached?.Invoke();
                }
            }

            // For example, a last send at 3.2 and a Time.time of 4.2 trigger one resend: a walking
            // character reports its target, a standing one its position.
            if (Time.time - _moveSendTs >= MovePeriod)
            {
                SendMove(_character.Walking ? _character.Target : Position);
            }
        }

        private void SendMove(Vector3 position)
        {
            // Stamped first so that Tick's timer restarts from every send.
            _moveSendTs = Time.time;
            _sessionController.SendMsg(new Move
            {
                msg = new Move.Message { pos = new[] { position.x, position.y, position.z }, map = Map }
            });
        }

        /// <summary>
        /// A craft restored from the server (IsCrafting already set) lasts the time it had left.
        /// </summary>
        private void OnReached(Vector3 target, TargetAction action)
        {
            switch (action)
            {
                case TargetAction.Move:
                    _targetPointer.Hide();
                    break;
                case TargetAction.TakeItem:
                    TakeItem?.Invoke(target);
                    // The item id is derived from the target's x and z, so those coordinates must
                    // be the ones the item is at.
                    _sessionController.SendMsg(new TakeItemRequest { itemid = ObjectInteractive.GetId(target.x, target.z) });
                    break;
                case TargetAction.ChopTree:
                case TargetAction.DigOre:
                    // IsCrafting is true here only if it was set beforehand, and then CraftData
                    // must be set; the double Tmr is narrowed to float.
                    var time = IsCrafting ? (float)CraftData.Tmr : CraftTime;
                    // Set before the event so that listeners already see the craft running.
                    IsCrafting = true;
                    CraftStateChanged?.Invoke(true, time);
                    _character.Craft(action, time);
                    break;
            }
        }

        private void OnMiningStateUpdated(Vector3 target, int level, bool done)
        {
            MiningStateUpdated?.Invoke(target, level, done);
            // Only a done update ends the craft; lower levels are just forwarded.
            if (done)
            {
                IsCrafting = false;
                CraftStateChanged?.Invoke(false, 0f);
            }
        }
    }
}
