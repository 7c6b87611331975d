/*
 * Builds the game scene in code: a SceneContext whose installer list holds the game,
 * resource-loading and territories installers, each given settings and prefabs created here,
 * followed by the light, the lightning zone and the mountains generator. Private serialized fields
 * on these components are written through SetField by reflection. UIScene.Build runs inside this
 * method, so the game installer receives the finished UI as one object. Installers are filled
 * before Build returns.
 */
using System.Collections.Generic;
using System.Reflection;
using NorsaVio.Base;
using NorsaVio.Environment.Map;
using NorsaVio.Environment.Map.Object.Decoration.Mountain.Provider;
using NorsaVio.Environment.Weather.Lightning;
using NorsaVio.Environment.Weather.TimeDay;
using NorsaVio.Gameplay;
using NorsaVio.Gameplay.Sailing;
using NorsaVio.Network;
using NorsaVio.ResourceLoading;
using NorsaVio.ResourceLoading.AssetsBundle.Loader;
using NorsaVio.Territories;
using UnityEngine;
using Zenject;
using LightningSettings = NorsaVio.Environment.Weather.Lightning.Settings;

namespace NorsaVio.Start
{
    /// <summary>
    /// What the game's Unity scene holds, built in code: the SceneContext first, so that it
    /// injects every other object before their Awake.
    /// </summary>
    public static class GameScene
    {
        public static void Build()
        {
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            var installers = new GameObject("Installers");
            var game = installers.AddComponent<GameInstaller>();
            var resources = installers.AddComponent<ResourceLoadInstaller>();
            // The loader lives on its own prefab object and goes into the resource installer's
            // private field; the territories installer gets its port and academy prefabs the same
            // way.
            SetField(resources, "_prefabAssetsBundle", Prefab.Create("LoaderAssetsBundle").AddComponent<LoaderAssetsBundle>());
            var territories = installers.AddComponent<TerritoriesInstaller>();
            SetField(territories, "_portPrefab", EnvironmentPrefabs.Port());
            SetField(territories, "_academyPrefab", EnvironmentPrefabs.Academy());
            context.Installers = new List<MonoInstaller> { game, resources, territories };

            game.AppSettings = new AppController.AppSettings
            {
                StartRobberyPoint = new Vector3(600f, 0f, -600f),
                SpawnEnemyPoint = new Vector3(640f, 0f, -640f),
                WaitingPoint = new Vector3(0f, 0f, -9000f)
            };
            // The session URL is computed once here from the environment, not read again later.
            game.SessionSettings = new SessionController.Settings { Url = SessionUrl() };
            game.CharacterSettings = new CharController.Settings { Prefabs = PlayerPrefabs.Characters() };
            game.SailingSettings = new SailingController.Settings { ShipPrefab = PlayerPrefabs.Ship() };
            game.MountainsSettings = new MountainsProvider.Settings { Prefabs = EnvironmentPrefabs.Mountains() };
            game.LightningSettings = new LightningSettings
            {
                SpawnHeight = 30f, DistanceFromPlayer = 20f, Frequency = 0.5f, LightningPrefab = LightningPrefab()
            };
            // The whole UI, every view and UI prefab, is built in this call and handed over as a
            // single UIScene.
            game.Ui = UIScene.Build();
            game.Camera = new GameObject("Main Camera").AddComponent<OrbitCamera>();
            game.TargetPointer = Pointer();

            new GameObject("Directional Light").AddComponent<LightOfWorld>();
            var zone = new GameObject("LightningZone");
            zone.transform.localScale = new Vector3(60f, 1f, 40f);
            zone.AddComponent<OrbitLightningZone>();
            zone.AddComponent<SpawnerLightning>();
            new GameObject("MountainsGenerator").AddComponent<MountainsGenerator>();
        }

        /// <summary>
        /// The game server stand-in answers on the same origin as the asset stand-in (STUB_WEB).
        /// </summary>
        private static string SessionUrl()
        {
            var web = System.Environment.GetEnvironmentVariable("STUB_WEB") ?? "http://127.0.0.1:8080";
            return "ws" + web.Substring(4).TrimEnd('/') + "/ws";
        }

        private static TargetPointer Pointer()
        {
            // The projector is made a child of the pointer and also stored in the pointer's
            // private _projector field. Hide runs last, so the pointer exists but starts hidden.
            var pointer = new GameObject("TargetPointer").AddComponent<TargetPointer>();
            var projector = new GameObject("Projector");
            projector.transform.SetParent(pointer.transform);
            SetField(pointer, "_projector", projector.transform);
            pointer.Hide();
            return pointer;
        }

        private static GameObject LightningPrefab()
        {
            var prefab = Prefab.Create("Lightning");
            var light = new GameObject("Light");
            light.transform.SetParent(prefab.transform);
            var lightning = prefab.AddComponent<Lightning>();
            SetField(lightning, "_lifetime", 0.5f);
            // The curve starts at 0, peaks at 8 at time 0.2 and falls back to 0 at time 1.
            SetField(lightning, "_curve", new AnimationCurve(new Keyframe { time = 0f, value = 0f },
                new Keyframe { time = 0.2f, value = 8f }, new Keyframe { time = 1f, value = 0f }));
            // The Light component sits on a child object, so it moves with the Lightning prefab.
            SetField(lightning, "_light", light.AddComponent<Light>());
            return prefab;
        }

        /// <summary>
        /// Sets a [SerializeField] private field, as the scene file would.
        /// </summary>
        internal static void SetField(object target, string name, object value)
        {
            // GetField looks up only instance non-public fields of the runtime type. A misspelled
            // or renamed name returns null, and the SetValue call then throws. A private field
            // declared in a base class is not found this way. The value must match the field's
            // type, or SetValue throws.
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
