/*
 * Map id and starting position of the local player, taken from the room answer.
 */
using UnityEngine;

namespace NorsaVio.Gameplay.Local.Player
{
    public class PlayerSpawnData
    {
        public int MapId;
        public Vector3 Position;
    }
}
