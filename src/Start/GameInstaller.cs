/*
 * Registers the scene's services with Zenject. Core controllers are bound with their interfaces,
 * so ITickable ones such as SessionController and LocalPlayerController get Tick each frame.
 * Inspector-set settings and scene objects are bound as instances, followed by factories, map and
 * environment services, pools, handlers and the application states. Apart from factories and
 * instances, each binding resolves to one shared object.
 */
using NorsaVio.Base;
using NorsaVio.Base.AppFSM;
using NorsaVio.Environment.Map;
using NorsaVio.Environment.Map.Object.Decoration.Mountain.Provider;
using NorsaVio.Environment.Map.Object.Interactive.Chest;
using NorsaVio.Environment.Map.Object.Interactive.Herb;
using NorsaVio.Environment.Map.Object.Interactive.Mushroom;
using NorsaVio.Environment.Map.Object.Interactive.Stone;
using NorsaVio.Environment.Map.Object.Interactive.Tree;
using NorsaVio.Environment.Map.Provider;
using NorsaVio.Environment.Pools;
using NorsaVio.Gameplay;
using NorsaVio.Gameplay.Sailing;
using NorsaVio.Network;
using NorsaVio.Services;
using NorsaVio.Services.Authorization;
using NorsaVio.UI;
using NorsaVio.UI.Chat;
using NorsaVio.UI.MessageDialog;
using Zenject;
using LightningSettings = NorsaVio.Environment.Weather.Lightning.Settings;

namespace NorsaVio.Start
{
    /// <summary>
    /// Binds AppController and everything it and the scene's objects inject.
    /// </summary>
    public class GameInstaller : MonoInstaller
    {
        /// <summary>
        /// Filled in the inspector and handed to the container as they are in BindSettings and
        /// BindScene.
        /// </summary>
        public AppController.AppSettings AppSettings;
        public SessionController.Settings SessionSettings;
        public LightningSettings LightningSettings;
        public CharController.Settings CharacterSettings;
        public SailingController.Settings SailingSettings;
        public MountainsProvider.Settings MountainsSettings;
        public UIScene Ui;
        public OrbitCamera Camera;
        public TargetPointer TargetPointer;

        public override void InstallBindings()
        {
            // BindInterfacesAndSelfTo makes the type injectable both by itself and by its
            // interfaces; for ITickable that registers it for per-frame Tick.
            Container.BindInterfacesAndSelfTo<AppController>().AsSingle();
            Container.BindInterfacesAndSelfTo<SessionController>().AsSingle();
            Container.BindInterfacesAndSelfTo<InputManager>().AsSingle();
            // One shared object, so SailingController, Authorization and the rest see the same
            // player data.
            Container.BindInterfacesAndSelfTo<LocalPlayerController>().AsSingle();
            BindSettings();
            BindScene();
            BindFactories();
            BindEnvironment();
            BindStates();
            // Anything that injects IAppLogger receives AppLogger.
            Container.Bind<IAppLogger>().To<AppLogger>().AsSingle();
            Container.Bind<PopupMessageService>().AsSingle();
            Container.Bind<Authorization>().AsSingle();
            Container.Bind<SailingController>().AsSingle();
        }

        private void BindSettings()
        {
            // Bound by type, so a class that injects, for example, SailingController.Settings
            // receives this instance.
            Container.BindInstance(AppSettings);
            Container.BindInstance(SessionSettings);
            Container.BindInstance(LightningSettings);
            Container.BindInstance(CharacterSettings);
            Container.BindInstance(SailingSettings);
            Container.BindInstance(MountainsSettings);
        }

        private void BindScene()
        {
            Container.BindInstance(Camera);
            Container.BindInstance(TargetPointer);
            // Each UI panel is bound on its own so that classes can inject it by type.
            Container.BindInstance(Ui.AsyncProvider);
            Container.BindInstance(Ui.Loading);
            Container.BindInstance(Ui.Login);
            Container.BindInstance(Ui.Overlay);
            Container.BindInstance(Ui.MapPanel);
            Container.BindInstance(Ui.Chat);
            Container.BindInstance(Ui.Logs);
            Container.BindInstance(Ui.CraftProgress);
            Container.BindInstance(Ui.ProgressVisualizer);
            Container.BindInstance(Ui.ActionSelector);
        }

        private void BindFactories()
        {
            // MessagePanel.Factory.Create(text, buttons) instantiates Ui.MessagePanelPrefab and
            // passes both arguments; PopupMessageService uses it.
            Container.BindFactory<string, MessageDialogButton.MessageButtonConfig[], MessagePanel, MessagePanel.Factory>()
                .FromComponentInNewPrefab(Ui.MessagePanelPrefab);
            // Tile.Factory takes a byte and delegates the building to TileFactory.
            Container.BindFactory<byte, Tile, Tile.Factory>().FromFactory<TileFactory>();
            // CharController.Factory takes two ints and a bool; NetworkPlayerController calls it
            // with race, 0 and male.
            Container.BindFactory<int, int, bool, CharController, CharController.Factory>();
            // The argument order follows the NetworkPlayerController constructor: uid, race, male,
            // sexZero.
            Container.BindFactory<string, int, bool, bool, NetworkPlayerController, NetworkPlayerController.Factory>();
            Container.Bind<TreeFactory>().AsSingle();
            Container.Bind<StoneFactory>().AsSingle();
            Container.Bind<MushroomFactory>().AsSingle();
            Container.Bind<HerbFactory>().AsSingle();
            Container.Bind<ChestFactory>().AsSingle();
        }

        private void BindEnvironment()
        {
            Container.Bind<MapProvider>().AsSingle();
            // Code asking for IMapNavigationProvider receives RoadNavigationProvider.
            Container.Bind<IMapNavigationProvider>().To<RoadNavigationProvider>().AsSingle();
            Container.Bind<MountainsProvider>().AsSingle();
            // Created as a component on a new GameObject, not looked up in the scene.
            Container.Bind<EnvironmentObjectsPools>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<TilesPool>().AsSingle();
            Container.Bind<TreesPool>().AsSingle();
            Container.Bind<StonesPool>().AsSingle();
            Container.Bind<MushroomsPool>().AsSingle();
            Container.Bind<HerbsPool>().AsSingle();
            Container.Bind<ChestsPool>().AsSingle();
            Container.Bind<TreesHandler>().AsSingle();
            Container.Bind<StonesHandler>().AsSingle();
            Container.Bind<MushroomsHandler>().AsSingle();
            Container.Bind<HerbsHandler>().AsSingle();
            Container.Bind<ChestsHandler>().AsSingle();
        }

        private void BindStates()
        {
            // The state machine plus each state it switches to; Authorization moves between
            // LoadingState and GameplayState.
            Container.Bind<ApplicationFSM>().AsSingle();
            Container.Bind<GameplayState>().AsSingle();
            Container.Bind<PausedState>().AsSingle();
            Container.Bind<LoadingState>().AsSingle();
            Container.Bind<ProgressState>().AsSingle();
            Container.Bind<ConnectionErrorState>().AsSingle();
            Container.Bind<UIMagicState>().AsSingle();
            Container.Bind<UIAbilsState>().AsSingle();
            Container.Bind<UIMapState>().AsSingle();
            Container.Bind<UIChatState>().AsSingle();
            Container.Bind<UILogsState>().AsSingle();
        }
    }
}
