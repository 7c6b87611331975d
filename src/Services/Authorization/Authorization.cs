/*
 * TryProcess takes the parsed response together with its raw JSON. A room answer is parsed again
 * into the private Room shape to read fields that APIResponse lacks. The local player's data,
 * spawn point and craft state are all assigned before the switch to the gameplay state. Nothing
 * happens unless a login request is pending.
 */
using NorsaVio.Base.AppFSM;
using NorsaVio.Gameplay;
using NorsaVio.Gameplay.Local.Player;
using NorsaVio.Network.Requests;
using NorsaVio.Network.Responses;
using UnityEngine;
using Zenject;

namespace NorsaVio.Services.Authorization
{
    /// <summary>
    /// Login answers: a refusal goes back to the login screen; "room" fills the local player's data
    /// and enters the game.
    /// </summary>
    public class Authorization
    {
        private class Room
        {
            public string uid, work;
            public int race, acclvl, map;
            public bool male;
            public float walktime;
            public float[] pos;
            public double tmr;
        }

        [Inject] private readonly ApplicationFSM _appFsm;
        [Inject] private readonly LoadingState _loadingState;
        [Inject] private readonly GameplayState _gameplayState;
        [Inject] private readonly LocalPlayerController _localPlayer;

        // request is the last login attempt; without one there is no answer to take.
        public void TryProcess(APIResponse response, string message, AuthRequest request)
        {
            if (request == null)
            {
                return;
            }

            // A failed auth goes back to the loading state; any other action falls through to the
            // room check.
            if (response.a == "auth" && !response.Success)
            {
                _appFsm.ChangeState(_loadingState);
            }

            if (response.a == "room" && response.Success)
            {
                var room = APIResponse.GetResponseOfType<Room>(message);
                _localPlayer.PlayerData = new PlayerData
                {
                    Uid = room.uid, Race = room.race, AccLvl = room.acclvl, Male = room.male, WalkTime = room.walktime
                };
                _localPlayer.PlayerSpawnData = new PlayerSpawnData
                {
                    MapId = room.map, Position = new Vector3(room.pos[0], room.pos[1], room.pos[2])
                };
                // Work and Tmr describe a craft to restore; LocalPlayerController uses Tmr as its
                // length when IsCrafting is already set.
                _localPlayer.CraftData = new CraftData { Work = room.work, Tmr = room.tmr };
                _appFsm.ChangeState(_gameplayState);
            }
        }
    }
}
