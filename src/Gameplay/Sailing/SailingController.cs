/*
 * Spawns ships from a prefab and lets the local player board or leave them. Each ship starts with
 * ShipMoving disabled. Its Activated event turns ShipMoving on or off and parents the local
 * character to the ship or frees it, moving the player to the ship's position either way. Showing
 * is set per ship, either for all ships or by distance to a given position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace NorsaVio.Gameplay.Sailing
{
    /// <summary>
    /// Tapping a ship boards it: the ship moves under input and carries the local player's
    /// character. Tapping it again leaves it where it is.
    /// </summary>
    public class SailingController
    {
        [Serializable]
        public class Settings
        {
            public Ship ShipPrefab;
        }

        /// <summary>
        /// Ships farther than 80 units are hidden; a ship exactly 80 away stays shown.
        /// </summary>
        private const float VisibilityDistance = 80f;

        [Inject] private readonly DiContainer _container;
        [Inject] private readonly Settings _settings;
        [Inject] private readonly LocalPlayerController _localPlayer;

        private readonly List<Ship> _ships = new List<Ship>();

        public void SpawnShip(int id, Vector3 pos, float angle)
        {
            var ship = _container.InstantiatePrefabForComponent<Ship>(_settings.ShipPrefab);
            ship.Init(id, pos, angle);
            // Kept still until it is boarded.
            ship.GetComponent<ShipMoving>().enabled = false;
            ship.Activated += OnShipActivated;
            _ships.Add(ship);
        }

        public void ShowShips(bool state)
        {
            foreach (var ship in _ships)
            {
                ship.Show(state);
            }
        }

        public void TrySwitchVisibility(Vector3 playerPosition)
        {
            foreach (var ship in _ships)
            {
                ship.Show(Vector3.Distance(ship.transform.position, playerPosition) <= VisibilityDistance);
            }
        }

        private void OnShipActivated(Ship ship, bool boarded)
        {
            // Needs the local player's character to be set before any ship is tapped.
            var character = _localPlayer.CharacterController.transform;
            ship.GetComponent<ShipMoving>().enabled = boarded;
            if (boarded)
            {
                // The player is moved to the ship first and then parented, so the character rides
                // along with it.
                _localPlayer.Move(ship.transform.position);
                character.SetParent(ship.transform);
            }
            else
            {
                // When leaving, the character is freed first and then moved to wherever the ship
                // now is.
                character.SetParent(null);
                _localPlayer.Move(ship.transform.position);
            }
        }
    }
}
