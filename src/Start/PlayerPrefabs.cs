/*
 * Creates the player prefabs in code: one character prefab per entry of Races, in the same order,
 * and one ship prefab with a collider, an ObjectActivator, a ShipMoving and the Ship component it
 * returns.
 */
using System;
using NorsaVio.Environment.Map.Object;
using NorsaVio.Gameplay;
using NorsaVio.Gameplay.Sailing;
using UnityEngine;

namespace NorsaVio.Start
{
    /// <summary>
    /// The prefabs the scene's installer hands to CharController.Factory and SailingController.
    /// </summary>
    public static class PlayerPrefabs
    {
        private static readonly int[] Races = { 0, 1, 2, 3, 99 };

        public static CharController[] Characters()
        {
            // ConvertAll keeps the order of Races, so result i has Race equal to Races[i]; entry 2
            // becomes prefab "Character2".
            return Array.ConvertAll(Races, Character);
        }

        public static Ship Ship()
        {
            var ship = Prefab.Create("Ship");
            var box = ship.AddComponent<BoxCollider>();
            // Size 8 by 3 by 8 with center height 1.5 makes the box span heights 0 to 3 above the
            // ship's origin.
            box.size = new Vector3(8f, 3f, 8f);
            box.center = new Vector3(0f, 1.5f, 0f);
            ship.AddComponent<ObjectActivator>();
            GameScene.SetField(ship.AddComponent<ShipMoving>(), "_moveSpeed", 5f);
            return ship.AddComponent<Ship>();
        }

        private static CharController Character(int race)
        {
            var character = Prefab.Create("Character" + race);
            var capsule = character.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 1f, 0f);
            capsule.radius = 0.5f;
            capsule.height = 2f;
            var controller = character.AddComponent<CharController>();
            controller.Race = race;
            return controller;
        }
    }
}
