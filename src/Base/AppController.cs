/*
 * Runs the client side of the game session by connecting to the server, handling login, and
 * turning each server message into changes to the world, the other players, scanning and crafting.
 * Messages arrive as strings in SessionControllerOnMessageReceived, which parses them once and
 * routes them by their `a` and `cmd` fields into item spawning, item removal, the roster of
 * network players and dialogs. Player input follows a separate path: screen taps are raycast into
 * targets for the local player, and UI events become requests to the server. Zenject calls
 * Initialize once, and that call starts the connection; Tick then runs every frame to send pings,
 * detect a lost connection, move between the four quadrant maps, request map chunks as the player
 * travels, and drive auto-move. Several pieces of state pass between handlers: the pending
 * collected item id, the stored scan result, the last point where map chunks were requested, and
 * the spawn time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NorsaVio.Base.AppFSM;
using NorsaVio.Environment.Map;
using NorsaVio.Environment.Map.Object;
using NorsaVio.Environment.Map.Object.Decoration;
using NorsaVio.Environment.Map.Object.Decoration.Castle;
using NorsaVio.Environment.Map.Object.Decoration.Mountain;
using NorsaVio.Environment.Map.Object.Decoration.Mountain.Provider;
using NorsaVio.Environment.Map.Object.Interactive;
using NorsaVio.Environment.Map.Object.Interactive.Chest;
using NorsaVio.Environment.Map.Object.Interactive.Herb;
using NorsaVio.Environment.Map.Object.Interactive.Mushroom;
using NorsaVio.Environment.Map.Object.Interactive.Stone;
using NorsaVio.Environment.Map.Object.Interactive.Tree;
using NorsaVio.Environment.Map.Provider;
using NorsaVio.Environment.Pools;
using NorsaVio.Gameplay;
using NorsaVio.Gameplay.Local.Player;
using NorsaVio.Gameplay.Sailing;
using NorsaVio.Helpers;
using NorsaVio.Network;
using NorsaVio.Network.ClientNotifications;
using NorsaVio.Network.Requests;
using NorsaVio.Network.Requests.UserMessages;
using NorsaVio.Network.Responses;
using NorsaVio.Services;
using NorsaVio.Services.Authorization;
using NorsaVio.UI;
using NorsaVio.UI.MessageDialog;
using static NorsaVio.UI.MessageDialog.MessageDialogButton;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Random = UnityEngine.Random;

namespace NorsaVio.Base
{
    /// <summary>
    /// Zenject calls Initialize once after injection and Tick on every frame, because the class
    /// implements IInitializable and ITickable.
    /// </summary>
    public class AppController : IInitializable, ITickable
    {
        /// <summary>
        /// Tuning values read by the controller. Distances are in world units, and points are world
        /// positions.
        /// </summary>
        [Serializable]
        public class AppSettings
        {
            public Vector3 SpawnPoint = new Vector3();
            /// <summary>
            /// How far the player must move from _lastExtentPoint before UpdatePlayer requests map
            /// chunks again.
            /// </summary>
            public float ExtentTriggerDistance = 30f;
            /// <summary>
            /// Network players on the same map and within this distance of the local player are
            /// shown; players outside it are hidden.
            /// </summary>
            public float VisibilityDistancePlayers = 80f;
            public float VisibilityDistanceObjects = 150f;
            /// <summary>
            /// Half-width, in chunks, of the square RequestMap asks for. A value of 1 gives indices
            /// -1..1 on each axis, which is 3×3 = 9 MapRequests.
            /// </summary>
            public int ExtentRange = 1;
            public float ScanRange = 10f;
            /// <summary>
            /// When the local player on map 0 is within 15 units of this point during gameplay,
            /// CheckRobberyState spawns the chasing character.
            /// </summary>
            public Vector3 StartRobberyPoint = Vector3.zero;
            /// <summary>
            /// The chasing character is placed here when it is created.
            /// </summary>
            public Vector3 SpawnEnemyPoint = Vector3.zero;
            /// <summary>
            /// Newly listed network players are moved here and flagged IsWaiting until they are
            /// shown.
            /// </summary>
            public Vector3 WaitingPoint = Vector3.zero;
            public NumberFormatInfo NumberFormat = new CultureInfo("en-US").NumberFormat;
        }

        /// <summary>
        /// Quadrant the local player is in. SetMap assigns map ids 0, 1, 2 and 3 to Center, South,
        /// East and Southeast.
        /// </summary>
        enum WorldPlace
        {
            Center,
            South,
            East,
            Southeast,
        }

        /// <summary>
        /// Kept so that every later response can be passed to _authorization.TryProcess together
        /// with the login request that started it. It stays null until OnLogin runs.
        /// </summary>
        private AuthRequest _authRequest;
        
        [Inject] private readonly ApplicationFSM _appFsm;
        [Inject] private readonly GameplayState _gameplayState;
        [Inject] private readonly PausedState _pausedState;
        [Inject] private readonly LoadingState _loadingState;
        [Inject] private readonly UIMagicState _magicState;
        [Inject] private readonly UIAbilsState _abilsState;
        [Inject] private readonly ProgressState _progressState;
        [Inject] private readonly MessagePanel.Factory _messageFactory;
        [Inject] private readonly TreesHandler _treesHandler;
        [Inject] private readonly StonesHandler _stonesHandler;
        [Inject] private readonly MushroomsHandler _mushroomsHandler;
        [Inject] private readonly HerbsHandler _herbsHandler;
        [Inject] private readonly ChestsHandler _chestsHandler;
        [Inject] private readonly EnvironmentObjectsPools _environmentObjectsPools;
        [Inject] private readonly CastlePreparation _castlePreparation;
        [Inject] private readonly PortObject _portObject;
        [Inject] private readonly AcademyObject _academyObj;
        [Inject] private readonly CharController.Factory _characterFactory;
        [Inject] private readonly OrbitCamera _camera;
        [Inject] private readonly SailingController _sailingController;

        private SessionController _sessionController;
        private MapProvider _mapProvider;
        private AppSettings _settings;

        /// <summary>
        /// At the start of every RequestMap, ClearMap destroys each value's game object and empties
        /// the dictionary.
        /// </summary>
        private Dictionary<int, ObjectInteractive> _spawnedObjects = new Dictionary<int, ObjectInteractive>();
        /// <summary>
        /// Item ids produced by scans. OnScanCompleted adds an id only if it is not already
        /// present.
        /// </summary>
        private List<int> _scannedItems = new List<int>();
        private const int MapTileLayer = 8;
        private IInputSource _inputManager;
        [Inject] private readonly ActionSelector _actionSelector;
        /// <summary>
        /// Network players keyed by Uid string. "list" responses add to it and prune it, and
        /// "mmode"/"chmap" messages address entries through the sender id.
        /// </summary>
        private readonly Dictionary<string, NetworkPlayerController> _networkPlayers = new Dictionary<string, NetworkPlayerController>();
        [Inject] private readonly NetworkPlayerController.Factory _networkPlayerFactory;
        [Inject] private readonly ProgressVisualizerPanel _progressVisualizer;
        private LocalPlayerController _localPlayer;
        /// <summary>
        /// Time.time when the "room" response was handled. InputManagerOnActionTap ignores taps
        /// that come within 1 s of it.
        /// </summary>
        private float _spawnTime;
        private UIOverlay _uiOverlay;
        /// <summary>
        /// Toggled from the UI. While it is set, Tick gives the idle player the next navigation
        /// point.
        /// </summary>
        private bool _autoMove;
        /// <summary>
        /// Player position at the last extent-triggered map request, compared against
        /// ExtentTriggerDistance in UpdatePlayer.
        /// </summary>
        private Vector3 _lastExtentPoint;
        /// <summary>
        /// Mountains currently instantiated around the player. UpdateMapObjects rebuilds the list,
        /// and only on map 3.
        /// </summary>
        private List<Mountain> _mountains = new List<Mountain>();
        [Inject] private readonly MountainsProvider _mapObjectsData;
        [Inject] private readonly IMapNavigationProvider _mapNavigation;
        [Inject] private readonly LoginPanel _loginPanel;
        /// <summary>
        /// Lets CheckWorldPlace start only the edge transitions that are valid from the current
        /// quadrant.
        /// </summary>
        private WorldPlace _currentWorldPlace;
        private IAppLogger _logger;
        /// <summary>
        /// Makes the first RequestMap apply the map id from the spawn data before any chunks are
        /// requested.
        /// </summary>
        private bool _mapInitialized;
        [Inject] private readonly PopupMessageService _messageService;
        [Inject] private readonly MapPanel _mapPanel;
        [Inject] private readonly Authorization _authorization;
        /// <summary>
        /// Set by a successful "scan" response and consumed, then cleared, by OnScanCompleted when
        /// the progress visual ends.
        /// </summary>
        private ScanResponse _scanResult;
        [Inject] private readonly CraftProgressPanel _craftProgressPanel;
        [Inject] private readonly AsyncProvider _asyncProvider;
        /// <summary>
        /// Seconds to wait before removing a collected pickup, used both for the local player's own
        /// "get" success and for "coll" messages from others.
        /// </summary>
        private const float ItemTakeDelay = 0.7f;
        /// <summary>
        /// Time.time of the last ping sent and of the last ping answer. Both start at 0, so the
        /// first ping goes out once Time.time passes 20 s. If that ping gets no answer, the 30 s
        /// check against a zero _pingResponseTs fires once Time.time passes 30 s.
        /// </summary>
        private float _pingSendTs = 0f;
        private float _pingResponseTs = 0f;
        private float _countPing = 0f;
        [Inject] ConnectionErrorState _connectionErrorState;

        /// <summary>
        /// The constructor subscribes to input and player events. Those handlers use injected
        /// fields such as _uiOverlay and _appFsm, which Zenject fills after construction, before
        /// any of the events can be handled in play.
        /// </summary>
        public AppController(SessionController sessionController, MapProvider mapProvider, AppSettings settings, IInputSource inputManager,
            LocalPlayerController player, IAppLogger logger,
            NetworkPlayerController.Factory networkPlayerFactory)
        {
            _logger = logger;
            _sessionController = sessionController;
            _mapProvider = mapProvider;
            _settings = settings;
            _inputManager = inputManager;

            _localPlayer = player;
            _networkPlayerFactory = networkPlayerFactory;

            _inputManager.ActionTap += InputManagerOnActionTap;
            _inputManager.EscapePressed += OnEscapePressed;
            _localPlayer.TakeItem += OnPlayerTakeItem;
            _localPlayer.MiningStateUpdated += OnChopTree;
            _localPlayer.CraftStateChanged += LocalPlayerOnCraftStateChanged;
        }

        /// <summary>
        /// While crafting, shows the progress panel with the given duration and hides the scan
        /// button; when crafting ends, it does the reverse.
        /// </summary>
        private void LocalPlayerOnCraftStateChanged(bool state, float craftTm)
        {
            if (state)
            {
                _craftProgressPanel.SetTimer(craftTm);
                _craftProgressPanel.Show(true);
                _uiOverlay.ShowScanButton(false);  
            }
            else
            {
                _craftProgressPanel.Show(false);
                _uiOverlay.ShowScanButton(true);
            }
        }

        /// <summary>
        /// Reports a local mining step to the server and mirrors it locally: a finished step
        /// removes the object, and an unfinished one sets the tree's level.
        /// </summary>
        private void OnChopTree(Vector3 target, int level, bool done)
        {
            // The id comes from the target's x and z only. Scan results and collection messages
            // use the same GetId, so every message about one object agrees on its id.
            var itemId = ObjectInteractive.GetId(target.x, target.z);

            _sessionController.SendMsg(new CraftState
            {
                msg = new CraftState.Message()
                {
                    itemid = itemId,
                    level = level,
                    done = done ? 1 : 0
                }
            });

            // done travels to the server as 1 or 0, and the same flag chooses between removing the
            // object and updating its level.
            if (done)
            {
                Debug.Log($"Remove chop tree");
                // The same event reports both chopping and digging, so the id may belong to either
                // handler and both are asked.
                _treesHandler.TryRemoveObject(itemId);
                _stonesHandler.TryRemoveObject(itemId);
            }
            else
            {
                SetTreeLevel(itemId, level);
            }
        }

        /// <summary>
        /// The `as` cast yields null for a missing id or a non-tree object, and the
        /// null-conditional call then does nothing.
        /// </summary>
        private void SetTreeLevel(int id, int level)
        {
            var tree = _treesHandler.TryGetItemByHash(id) as Tree;
            tree?.SetLevel(level);
        }

        /// <summary>
        /// Opens an exit dialog over the paused state. "Yes" logs out and quits; "Close" returns to
        /// the state that was active before the pause.
        /// </summary>
        private void OnEscapePressed()
        {
            var message = _messageFactory.Create("Exit?", new[]
            {
                new MessageButtonConfig("Yes", delegate { AppQuit(); }),
                new MessageButtonConfig("Close", delegate
                {
                    _appFsm.ChangeState(_appFsm.PrevState);
                })
            });
            // OnResume is assigned before entering the paused state, so the dialog is closed when
            // that state resumes.
            _pausedState.OnResume = delegate { message.Close(); }; 
            _appFsm.ChangeState(_pausedState);
        }

        /// <summary>
        /// Remembers which item the player is taking. The next "get" response uses this id and then
        /// resets it.
        /// </summary>
        private void OnPlayerTakeItem(Vector3 target)
        {
            _lastCollectedItemId = ObjectInteractive.GetId(target.x, target.z);
        }

        /// <summary>
        /// -1 means no collection is pending. Every "get" response sets it back to -1, whether it
        /// succeeded or not.
        /// </summary>
        private int _lastCollectedItemId = -1;

        /// <summary>
        /// Sends a logout before quitting the application.
        /// </summary>
        private void AppQuit()
        {
            _sessionController.SendMsg(new LogoutRequest());
            Application.Quit();
        }

        /// <summary>
        /// A town of -1 is sent as a null town; any other value is sent as its decimal string. The
        /// client then logs out and quits.
        /// </summary>
        private void EnterTown(int town)
        {
            var townId = town != -1 ? town.ToString() : null;
            _sessionController.SendMsg(new ExitRequest()
            {
                town = townId
            });
            _sessionController.SendMsg(new LogoutRequest());
            Application.Quit();
        }

        /// <summary>
        /// Logs out and restarts the client by reloading the active scene through its build index.
        /// </summary>
        private void Logout()
        {
            _sessionController.SendMsg(new LogoutRequest());
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        /// <summary>
        /// Sends an exit request with no town, logs out, and quits.
        /// </summary>
        public void ExitAct()
        {
            _sessionController.SendMsg(new ExitRequest());
            _sessionController.SendMsg(new LogoutRequest());
            Application.Quit();
        }

        /// <summary>
        /// Turns a screen tap into one action, checked by kind in this priority: castle gate (only
        /// while no robbery chaser exists), activator, interactive object, character, walkable
        /// tile. Within each pass the first matching hit in the array wins.
        /// </summary>
        private void InputManagerOnActionTap(Vector3 point)
        {
            // Taps in the first second after spawning are dropped. With a spawn at 12.0 s, a tap
            // at 12.6 s is ignored and one at 13.1 s is handled.
            if (Time.time - _spawnTime < 1f)
            {
                return;
            }

            if (_appFsm.CurrentState != _gameplayState)
            {
                return;
            }

            // Any accepted tap cancels auto-move before a new target is chosen, even if the tap
            // ends up doing nothing.
            StopAutoMove();

            // RaycastAll returns every collider along the ray, in no guaranteed order. Priority
            // therefore comes from the separate passes over the hits, not from distance to the
            // camera.
            var hits = Physics.RaycastAll(_camera.ScreenPointToRay(point));

            // Gate taps are ignored while the robbery chaser exists.
            if (!_npc)
            {
                foreach (var hit in hits)
                {
                    var castleGate = hit.transform.GetComponent<CastleGate>();
                    if (castleGate)
                    {
                        // The first button enters the town with -1, the second runs ExitAct, and
                        // the third returns to the previous state.
                        var message = _messageFactory.Create("Портал в 90-е (в эру модемов и BBC)", new[]
                        {
                            new MessageButtonConfig("Вернуться", delegate { EnterTown(-1); }),
                            new MessageButtonConfig("Выход", delegate { ExitAct(); }),
                            new MessageButtonConfig("Отмена", delegate { _appFsm.ChangeState(_appFsm.PrevState); })
                        });
                        _pausedState.OnResume = delegate { message.Close(); };
                        _appFsm.ChangeState(_pausedState);
                        return;
                    }
                }
            }

            foreach (var hit in hits)
            {
                // An activator anywhere on the ray takes precedence over pickups, characters and
                // movement.
                ObjectActivator activator = hit.transform.GetComponent<ObjectActivator>();
                if (activator != null)
                {
                    activator.Activate();
                    return;
                }
            }

            foreach (var hit in hits)
            {
                var spawnedObj = hit.transform.GetComponent<ObjectInteractive>();

                // Mushrooms, herbs and chests all send the player to the object with TakeItem.
                // OnPlayerTakeItem later records the item's id.
                if (spawnedObj is Mushroom)
                {
                    _localPlayer.SetTarget(hit.transform.position, TargetAction.TakeItem);
                    return;
                }

                if (spawnedObj is Herb)
                {
                    _localPlayer.SetTarget(hit.transform.position, TargetAction.TakeItem);
                    return;
                }

                if (spawnedObj is Chest)
                {
                    _localPlayer.SetTarget(hit.transform.position, TargetAction.TakeItem);
                    return;
                }

                // Trees and stones are targeted only while Active. An inactive one falls through
                // to the later passes.
                if (spawnedObj is Tree tree)
                {
                    if (tree.Active)
                    {
                        _localPlayer.SetTarget(hit.transform.position, TargetAction.ChopTree);
                        return;
                    }
                }

                if (spawnedObj is Stone stone)
                {
                    if (stone.Active)
                    {
                        // Each stone supplies its own stopping distance, which is passed to
                        // SetTarget.
                        var stopDist = stone.GetStoppingDist();
                        _localPlayer.SetTarget(hit.transform.position, TargetAction.DigOre, false, stopDist);
                        return;
                    }
                }
            }

            foreach (var hit in hits)
            {
                // Hitting any character ends the tap. Only a different player closer than 10 units
                // opens the action menu, so taps on the local character or on distant players do
                // nothing.
                var charController = hit.transform.GetComponent<CharController>();
                if (charController)
                {
                    if (charController.Uid != _localPlayer.PlayerData.Uid
                        && Vector3.Distance(_localPlayer.Position, charController.transform.position) < 10.0f)
                    {
                        // The menu receives the NetworkPlayerController stored under the tapped
                        // character's Uid.
                        _actionSelector.ShowPlayerActions(_networkPlayers[charController.Uid]);
                    }

                    return;
                }
            }

            foreach (var hit in hits)
            {
                // GetComponentInParent lets hits on a tile's child colliders count. Non-walkable
                // tiles are skipped, and if no hit qualifies, the tap does nothing.
                Tile tile = hit.transform.GetComponentInParent<Tile>();
                if (tile && tile.Walkable)
                {
                    // The player walks to the exact hit point, not to the tile's centre.
                    _localPlayer.SetTarget(hit.point, TargetAction.Move);
                    return;
                }
            }
        }

        /// <summary>
        /// Handlers are attached before Connect so any event it raises reaches them. The app then
        /// enters the loading state, two ships are spawned, and the screen is kept from sleeping.
        /// </summary>
        public void Initialize()
        {
            _sessionController.Connected += SessionControllerOnConnected;
            _sessionController.MessageReceived += SessionControllerOnMessageReceived;
            _sessionController.ConnectionError += ShowConnectionLostMessage;
            _sessionController.Connect();
            
            _appFsm.StateChanged += OnAppStateChanged;
            _appFsm.ChangeState(_loadingState);

            _actionSelector.AttackPlayer += ActionSelectorOnAttackPlayer;
            _progressVisualizer.ScanCompleted += OnScanCompleted;

            // Ships with ids 1 and 2 are placed at fixed world points on the ground plane.
            _sailingController.SpawnShip(1, new Vector3(-490, 0f, -395), 90);
            _sailingController.SpawnShip(2, new Vector3(-493, 0f, -447), 90);

            Screen.sleepTimeout = SleepTimeout.NeverSleep;

        }

        /// <summary>
        /// Applies the scan stored by the "scan" response. Each item's id is recorded once, then
        /// activated in the trees handler or, failing that, the stones handler. Without a stored
        /// result, the call does nothing.
        /// </summary>
        private void OnScanCompleted()
        {
            if (_scanResult == null)
            {
                return;
            }

            foreach (var item in  _scanResult.Items())
            {
                int itemId = ObjectInteractive.GetId(item.Item1, item.Item2);
                if (!_scannedItems.Contains(itemId))
                {
                    _scannedItems.Add(itemId);
                }
                
                // The stones handler is asked only when the trees handler reports it did not
                // activate the id.
                if (!_treesHandler.TryActivateItem(itemId))
                {
                    _stonesHandler.TryActivateItem(itemId);
                }
            }

            // Cleared so that a later ScanCompleted without a new response does nothing.
            _scanResult = null;
        }

        /// <summary>
        /// Sends an attack request whose target id is the chosen player's Uid.
        /// </summary>
        private void ActionSelectorOnAttackPlayer(string id)
        {
            var request = new AttackRequest
            {
                tid = id
            };
            _sessionController.SendMsg(request);
        }

        /// <summary>
        /// Every entry into the magic or abilities UI state asks the server for magic data again.
        /// </summary>
        private void OnAppStateChanged(IAppState newState)
        {
            if (newState == _magicState || newState == _abilsState)
            {
                _sessionController.SendMsg(new MagicRequest());
            }
        }

        /// <summary>
        /// Zenject calls this injection method after construction. It wires UI events to local
        /// player actions and server requests.
        /// </summary>
        [Inject]
        private void SetupUI(UIOverlay uiOverlay, MapPanel mapPanel)
        {
            _uiOverlay = uiOverlay;
            // The move-mode switch changes the local player's mode and reports it to the server as
            // 1 (on) or 0 (off).
            uiOverlay.MoveModeSwitch.StateChanged += delegate(bool state)
            {
                _localPlayer.SetMoveMode(state);
                var moveModeRequest = new MoveMode()
                {
                    msg = new MoveMode.Message()
                    {
                        mode = state ? 1 : 0
                    }
                };
                _sessionController.SendMsg(moveModeRequest);
            };
            
            // The map panel reports chunk coordinates, which are converted to a world position.
            // The app returns to gameplay first, leaving the map panel's state.
            mapPanel.Teleported += delegate(Vector2Int point)
            {
                _appFsm.ChangeState(_gameplayState);
                _localPlayer.Move(_mapProvider.Transformation.ChunkToWorldPos(point));
            };

            // The 2D point's y becomes world z, and the height is set to 0.
            mapPanel.TeleportedTo += delegate(Vector2 point)
            {
                _localPlayer.Move(new Vector3(point.x, 0f, point.y));
            };
            
            uiOverlay.AutoMove += SwitchAutoMove;

            // A scan request carries the player's position, yaw in degrees, and current map id.
            // The server answers with "scan", which starts the progress visual.
            uiOverlay.StartScan += delegate
            {
                ScanRequest request = new ScanRequest
                {
                    pos = new[] { _localPlayer.Position.x, _localPlayer.Position.y, _localPlayer.Position.z },
                    dir = _localPlayer.Rotation.eulerAngles.y,
                    id = _localPlayer.Map
                };
                _sessionController.SendMsg(request);
            };
        }

        /// <summary>
        /// Flips auto-move; Tick acts on the flag.
        /// </summary>
        private void SwitchAutoMove()
        {
            _autoMove = !_autoMove;
        }

        public void StopAutoMove()
        {
            _autoMove = false;
        }

        /// <summary>
        /// Login input is hooked up only after the session reports a connection.
        /// </summary>
        private void SessionControllerOnConnected()
        {
            _loginPanel.LoginInit += OnLogin;
        }

        /// <summary>
        /// Builds the auth request from the panel input and stores it, so that TryProcess can match
        /// later responses against it.
        /// </summary>
        private void OnLogin(string login, string password, string code)
        {
            _authRequest = new AuthRequest
            {
                login = login,
                pwd = password,
                digpwd = code,
                client = "windows",
                version = Application.version
            };
            _sessionController.SendMsg(_authRequest);
        }

        /// <summary>
        /// Switches to quadrant map 0–3 and shows or hides the landmarks that exist only on map 0.
        /// When the player comes from an adjacent map, the coordinate along the crossed edge is set
        /// to ±2450, just inside the opposite edge and 30 units short of the 2480 trigger, so the
        /// player does not bounce back. Example: walking south from Center past z = -2480 calls
        /// SetMap(1), which places the player at z = 2450 on South. Ids outside 0–3 change nothing.
        /// </summary>
        private void SetMap(int map)
        {
            // Center (map 0): coming from South sets z to -2450, and coming from East sets x to
            // 2450. Castle, port, academy and ships are shown.
            if (map == 0)
            {
                var playerPosition = _localPlayer.Position;
                if (_localPlayer.Map == 1)
                {
                    playerPosition.z = -2450f;
                }

                if (_localPlayer.Map == 2)
                {
                    playerPosition.x = 2450f;
                }
                _mapProvider.ChangeMap(0);
                _localPlayer.Move(playerPosition);
                _currentWorldPlace = WorldPlace.Center;

                _uiOverlay.SetCompassLabel(_mapProvider.GetMapName(0));
                _castlePreparation.Castle.Show(true);
                _portObject.Show(true);
                _academyObj.Show(true);
                _sailingController.ShowShips(true);
                _localPlayer.SetMap(0);
                _mapPanel.ChangeMap(0);
            }

            // South (map 1) lies below Center and to the west of Southeast. Landmarks are hidden.
            if (map == 1)
            {
                var playerPosition = _localPlayer.Position;
                if (_localPlayer.Map == 0)
                {
                    playerPosition.z = 2450f;
                }

                if (_localPlayer.Map == 3)
                {
                    playerPosition.x = 2450f;
                }
                _mapProvider.ChangeMap(1);
                _localPlayer.Move(playerPosition);
                _currentWorldPlace = WorldPlace.South;

                _uiOverlay.SetCompassLabel(_mapProvider.GetMapName(1));
                _castlePreparation.Castle.Show(false);
                _portObject.Show(false);
                _academyObj.Show(false);
                _sailingController.ShowShips(false);
                _localPlayer.SetMap(1);
                _mapPanel.ChangeMap(1);
            }

            // East (map 2) lies to the +x side of Center and north of Southeast. Landmarks are
            // hidden.
            if (map == 2)
            {
                var playerPosition = _localPlayer.Position;
                if (_localPlayer.Map == 0)
                {
                    playerPosition.x = -2450f;
                }

                if (_localPlayer.Map == 3)
                {
                    playerPosition.z = -2450f;
                }
                _mapProvider.ChangeMap(2);
                _localPlayer.Move(playerPosition);
                _currentWorldPlace = WorldPlace.East;
                
                
                _uiOverlay.SetCompassLabel(_mapProvider.GetMapName(2));
                _castlePreparation.Castle.Show(false);
                _portObject.Show(false);
                _academyObj.Show(false);
                _sailingController.ShowShips(false);
                _localPlayer.SetMap(2);
                _mapPanel.ChangeMap(2);
            }

            // Southeast (map 3) is entered from South across x or from East across z. Landmarks
            // are hidden.
            if (map == 3)
            {
                var playerPosition = _localPlayer.Position;
                if (_localPlayer.Map == 1)
                {
                    playerPosition.x = -2450f;
                }

                if (_localPlayer.Map == 2)
                {
                    playerPosition.z = 2450f;   
                }
                _mapProvider.ChangeMap(3);
                _localPlayer.Move(playerPosition);

                _currentWorldPlace = WorldPlace.Southeast;
                _uiOverlay.SetCompassLabel(_mapProvider.GetMapName(3));
                _castlePreparation.Castle.Show(false);
                _portObject.Show(false);
                _academyObj.Show(false);
                _sailingController.ShowShips(false);
                _localPlayer.SetMap(3);
                _mapPanel.ChangeMap(3);
            }
        }

        /// <summary>
        /// The quadrants form a 2×2 grid with Center and East on top and South and Southeast below.
        /// Crossing ±2480 on an axis moves to the neighbour on that side, and the else-if chain
        /// allows at most one switch per call. The panel then shows map 4 over a castle tile, or
        /// otherwise the player's map.
        /// </summary>
        private void CheckWorldPlace()
        {
            if (_localPlayer.Position.z < -2480f &&
                _currentWorldPlace == WorldPlace.Center)
            {
                SetMap(1);
            }
            else if (_localPlayer.Position.z > 2480f &&
                     _currentWorldPlace == WorldPlace.South)
            {
                SetMap(0);
            }
            else if (_localPlayer.Position.x > 2480f &&
                     _currentWorldPlace == WorldPlace.Center)
            {
                SetMap(2);
            }
            else if (_localPlayer.Position.x < -2480f &&
                     _currentWorldPlace == WorldPlace.East)
            {
                SetMap(0);
            }
            else if (_localPlayer.Position.z < -2480f &&
                     _currentWorldPlace == WorldPlace.East)
            {
                SetMap(3);
            }
            else if (_localPlayer.Position.z > 2480f &&
                     _currentWorldPlace == WorldPlace.Southeast)
            {
                SetMap(2);
            }
            else if (_localPlayer.Position.x > 2480f &&
                     _currentWorldPlace == WorldPlace.South)
            {
                SetMap(3);
            }
            else if (_localPlayer.Position.x < -2480f &&
                     _currentWorldPlace == WorldPlace.Southeast)
            {
                SetMap(1);
            }

            // A castle tile under the player overrides the panel with map 4 and skips the refresh
            // below.
            var tile = RaycastHelper.GetTopTile(_localPlayer.Position);

            if (tile != null && tile.TileType == TileType.Castle)
            {
                _mapPanel.ChangeMap(4);
                return;
            }

            // While loading or with the connection lost, the panel keeps whatever SetMap set and
            // is not refreshed to the player's current map.
            if (!_appFsm.EqualsState(_loadingState) && !_appFsm.EqualsState(_connectionErrorState))
            {
                _mapPanel.ChangeMap(_localPlayer.Map);   
            }
        }

        /// <summary>
        /// On its first call it applies the spawn map; every call then clears spawned objects,
        /// recentres the map provider on the tile under center, and requests each chunk of a square
        /// around center's chunk. The square has side 2·ExtentRange+1, and each request carries the
        /// current map id and the chunk's world position at height 0.
        /// </summary>
        private void RequestMap(Vector3 center)
        {
            if (!_mapInitialized)
            {
                _mapInitialized = true;
                SetMap(_localPlayer.PlayerSpawnData.MapId);
                if (_localPlayer.Map == 3)
                {
                    // On map 3, mountains are built here on the first call. Later rebuilds happen
                    // only after extent moves in UpdatePlayer.
                    UpdateMapObjects();
                }
            }
            
            ClearMap();
            
            var centerTile = _mapProvider.Transformation.WorldToTilePos(center);
            _mapProvider.UpdateArea(centerTile);

            var centerChunk = _mapProvider.Transformation.WorldToChunkPos(center);

            // With ExtentRange 1 and a centre chunk of (4, 7), requests go to chunks (3..5, 6..8),
            // nine in all.
            for (int i = -_settings.ExtentRange; i < _settings.ExtentRange + 1; i++)
            {
                for (int j = -_settings.ExtentRange; j < _settings.ExtentRange + 1; j++)
                {
                    var pos = new Vector2Int(centerChunk.x + i, centerChunk.y + j);
                    var worldPos = _mapProvider.Transformation.ChunkToWorldPos(pos);

                    var mapRequest = new MapRequest()
                    {
                        id = _localPlayer.Map,
                        pos = new[] { worldPos.x, 0, worldPos.z }
                    };
                    _sessionController.SendMsg(mapRequest);
                }
            }
        }

        /// <summary>
        /// Destroys the game object of every tracked spawned object and empties the dictionary.
        /// </summary>
        private void ClearMap()
        {
            foreach (var item in _spawnedObjects)
            {
                UnityEngine.Object.Destroy(item.Value.gameObject);
            }
            
            _spawnedObjects.Clear();
        }

        /// <summary>
        /// Item tuples are (x, z, type code). Items over a road, water or castle tile are skipped;
        /// a null tile result does not block spawning. The first letter of the type code picks the
        /// handler, and each prefix is checked on its own.
        /// </summary>
        private void SpawnItem((float, float, string) item)
        {
            var tile = RaycastHelper.GetTileOrObstacle(new Vector3(item.Item1, 0f, item.Item2));
            if (tile != null)
            {
                if (tile.TileType == TileType.Road || tile.TileType == TileType.Water || tile.TileType == TileType.Castle)
                {
                    Debug.Log($"Can't spawn item at position ({item.Item3}, {item.Item1}, {item.Item2})");
                    return;
                }
            }

            // Each handler call is wrapped separately, so an exception is logged and drops only
            // that item, not the rest of the batch. Codes that match no prefix are ignored.
            if (item.Item3.StartsWith("w"))
            {
                try
                {
                    _treesHandler.AddItemData(item);
                }
                catch (Exception e)
                {
                    Debug.Log($"Can't spawn tree for type {item.Item3}");
                }
            }

            if (item.Item3.StartsWith("k"))
            {
                try
                {
                    _stonesHandler.AddItemData(item);
                }
                catch (Exception e)
                {
                    Debug.Log($"Can't spawn stone for type {item.Item3}");
                }
            }

            if (item.Item3.StartsWith("m"))
            {
                try
                {
                    _mushroomsHandler.AddItemData(item);
                }
                catch (Exception e)
                {
                    Debug.Log($"Can't spawn mushroom for type {item.Item3}");
                }
            }

            if (item.Item3.StartsWith("h"))
            {
                try
                {
                    _herbsHandler.AddItemData(item);
                }
                catch (Exception e)
                {
                    Debug.Log($"Can't spawn herb for type {item.Item3}");
                }
            }
            
            if (item.Item3.StartsWith("s"))
            {
                try
                {
                    _chestsHandler.AddItemData(item);
                }
                catch (Exception e)
                {
                    Debug.Log($"Can't spawn chest for type {item.Item3}");
                }
            }
        }

        /// <summary>
        /// Every server message passes through here once. It is parsed, any error or text is shown,
        /// and the message is handed to authorization. The branches that follow are separate `if`s
        /// on `a` and `cmd`, so each message is checked against all of them.
        /// </summary>
        private void SessionControllerOnMessageReceived(string message)
        {
            var response = APIResponse.GetResponseObject(message);
            
            if (!response.Success && !string.IsNullOrEmpty(response.err))
            {
                _messageService.ShowMessage(response.err, response.errors);
            }

            if (response.Success && !string.IsNullOrEmpty(response.txt))
            {
                _messageService.ShowMessage(response.txt);
            }
            
            // Every message is passed along with the stored login request, which is null until
            // OnLogin runs.
            _authorization.TryProcess(response, message, _authRequest);
            
            // A successful "room" response starts play. It requests the map around SpawnPoint,
            // builds and places the local character, restores crafting, asks for the player lists,
            // unlocks level-gated UI, and records the spawn time.
            if (response.a == "room" && response.Success)
            {
                // The first request centres on settings.SpawnPoint, and _lastExtentPoint is set to
                // the same point. If the player's spawn position is more than
                // ExtentTriggerDistance away from it, the next UpdatePlayer requests chunks again
                // around the player.
                RequestMap(_settings.SpawnPoint);
                _lastExtentPoint = _settings.SpawnPoint;

                CharController character = null;

                // A player whose Uid is "19" is created with race 99 instead of their own race.
                // The "list" branch does the same for network players.
                if (_localPlayer.PlayerData.Uid == "19")
                {
                    character = _characterFactory.Create(99, 
                        _localPlayer.PlayerData.AccLvl, 
                        _localPlayer.PlayerData.Male);
                }
                else
                {
                    character = _characterFactory.Create(_localPlayer.PlayerData.Race, 
                        _localPlayer.PlayerData.AccLvl, 
                        _localPlayer.PlayerData.Male);
                }

                character.Init();
                character.SetData("Player", _localPlayer.PlayerData.Uid, false);

                _localPlayer.SetCharacter(character);
                _localPlayer.Move(_localPlayer.PlayerSpawnData.Position);
                _localPlayer.SetMaxRunTime();
                // Crafting is restored two seconds later, after the character has been placed.
                _asyncProvider.StartAsync(RestoreCraftState());
                _localPlayer.MaxRunReached += LocalPlayerOnMaxRunReached;
                
                var listRequest = new ShouldRequestList();
                _sessionController.SendMsg(listRequest);

                var itemsListReq = new ListRequest();
                _sessionController.SendMsg(itemsListReq);

                // An account level of 8 or more unlocks teleport, heal, build info and
                // teleport-to.
                if (_localPlayer.PlayerData.AccLvl >= 8)
                {
                    _mapPanel.AllowTeleport(true);
                }
                
                if (_localPlayer.PlayerData.AccLvl >= 8)
                {
                    _uiOverlay.AllowHeal(true);
                }
                
                if (_localPlayer.PlayerData.AccLvl >= 8)
                {
                    _uiOverlay.AllowBuildInfo(true);
                }
                
                if (_localPlayer.PlayerData.AccLvl >= 8)
                {
                    _mapPanel.AllowTeleportTo(true);
                }

                _spawnTime = Time.time;
            }

            // After a successful "get" with a pending item, the server is told which item was
            // collected, and the pickup is removed after ItemTakeDelay. The pending id is cleared
            // on every "get" response.
            if (response.a == "get")
            {
                if (response.Success)
                {
                    if (_lastCollectedItemId != -1)
                    {
                        var collectItemRequest = new ItemColleted
                        {
                            msg = new ItemColleted.Message()
                            {
                                itemid = _lastCollectedItemId
                            }
                        };
                        _sessionController.SendMsg(collectItemRequest);
                        RemoveItem(_lastCollectedItemId, ItemTakeDelay);
                    }
                }
                _lastCollectedItemId = -1;
            }

            // Each item in the map chunk is spawned, then every handler refreshes its area so that
            // new data is applied.
            if (response.a == "map" && response.Success)
            {
                var responseMessage = APIResponse.GetResponseOfType<MapResponse>(message);
                foreach (var item in responseMessage.Items())
                {
                    SpawnItem(item);
                }

                _treesHandler.UpdateArea();
                _stonesHandler.UpdateArea();
                _mushroomsHandler.UpdateArea();
                _herbsHandler.UpdateArea();
                _chestsHandler.UpdateArea();
            }

            // The result is kept until the progress visual finishes. The progress state runs for
            // the server-given duration tm, and OnScanCompleted then applies the items.
            if (response.a == "scan" && response.Success)
            {
                _scanResult = APIResponse.GetResponseOfType<ScanResponse>(message);
                _appFsm.ChangeState(_progressState);

                _progressVisualizer.StartProgress("ИДЕТ\nПОИСК", _scanResult.tm);
            }

            // Spawn pushes from the server follow the same path as map responses.
            if (response.cmd == "spawn")
            {
                var responseMessage = APIResponse.GetResponseOfType<SpawnItemsResponse>(message);

                foreach (var item in responseMessage.Items())
                {
                    SpawnItem(item);
                }

                _treesHandler.UpdateArea();
                _stonesHandler.UpdateArea();
                _mushroomsHandler.UpdateArea();
                _herbsHandler.UpdateArea();
                _chestsHandler.UpdateArea();
            }

            // "list" carries the full roster. Users not yet known, other than the local player,
            // are created and parked at WaitingPoint with IsWaiting set. Known users missing from
            // the roster are disposed and removed. Example: with {"5","7"} held and a roster of
            // {"7","9"}, "9" is created and "5" is removed.
            if (response.cmd == "list")
            {
                List<string> users = new List<string>();
                var listMessage = APIResponse.GetResponseOfType<ListResponse>(message);
                foreach (var user in listMessage.Users())
                {
                    users.Add(user.key);

                    if (!_networkPlayers.ContainsKey(user.key) && user.key != _localPlayer.PlayerData.Uid)
                    {
                        NetworkPlayerController netPlayer = null;
                        if (user.key == "19")
                        {
                            netPlayer = _networkPlayerFactory.Create(user.key, 
                                99, 
                                user.male, user.sex == 0);
                        }
                        else
                        {
                            netPlayer = _networkPlayerFactory.Create(user.key, 
                                user.race, 
                                user.male, user.sex == 0);
                        }
                        netPlayer.IsWaiting = true;
                        netPlayer.Move(_settings.WaitingPoint);
                        netPlayer.SetData(user.login, user.key);
                        _networkPlayers.Add(user.key, netPlayer);   
                    }    
                }

                // The keys are copied with ToList before removal, because removing from a
                // Dictionary while enumerating it throws.
                var toRemove = _networkPlayers.Where(p => !users.Contains(p.Key)).Select(p => p.Key).ToList();
                foreach (var key in toRemove)
                {
                    _networkPlayers[key].Dispose();
                    _networkPlayers.Remove(key);
                }
            }

            // An answer resets the pending count, so Tick may send the next ping once 20 s have
            // passed since the last one.
            if (response.a == "ping" && response.Success)
            {
                _pingResponseTs = Time.time;
                _countPing = 0f;
            }
            
            // Messages relayed from other clients. GetMessageResponseType reports the subtype, and
            // fid identifies the sender.
            if (response.cmd == "msg" && APIResponse.GetMessageResponseType(message, out var msgType))
            {
                // Another player collected an item, so it is removed locally after the same delay
                // as the player's own pickups.
                if (msgType == "coll")
                {
                    var collectMessage = APIResponse.GetResponseOfType<ItemCollectedMessage>(message);
                    RemoveItem(collectMessage.msg.itemid, ItemTakeDelay);
                }

                // Another player's mining state: a finished step removes the object at once, and
                // an unfinished one updates the tree's level.
                if (msgType == "crstate")
                {
                    var chopState = APIResponse.GetResponseOfType<CraftStateMessage>(message);

                    if (chopState.msg.done == 1)
                    {
                        RemoveItem(chopState.msg.itemid, 0);
                    }
                    else
                    {
                        SetTreeLevel(chopState.msg.itemid, chopState.msg.level);
                    }
                }
                
                // The server asks for the roster to be refreshed, which leads to a new "list"
                // response.
                if (msgType == "reqlst")
                {
                    var listRequest = new ListRequest();
                    _sessionController.SendMsg(listRequest);
                }

                // Move-mode and map changes apply only to senders already in _networkPlayers;
                // messages from others are ignored.
                if (msgType == "mmode")
                {
                    var moveModeMessage = APIResponse.GetResponseOfType<MoveModeMessage>(message);

                    if (_networkPlayers.ContainsKey(response.fid))
                    {
                        _networkPlayers[response.fid].SetMoveMode(moveModeMessage.msg.mode == 1);
                    }
                }
                
                if (msgType == "chmap")
                {
                    var changeMapMessage = APIResponse.GetResponseOfType<ChangeMapMessage>(message);

                    if (_networkPlayers.ContainsKey(response.fid))
                    {
                        _networkPlayers[response.fid].SetMap(changeMapMessage.msg.map);
                        _logger.Log($"Network player {_networkPlayers[response.fid].Uid} changed map to {changeMapMessage.msg.map}");
                    }
                }
                
            }

            // Shows the crafting result text in a dialog over the paused state. "Ok" returns to
            // the previous state.
            if (response.cmd == "finish_craft" && response.txt != string.Empty)
            {
                
                var finishMessage = _messageFactory.Create(response.txt, new[] {
                    new MessageButtonConfig("Ok", ReturnToPreviousState), });
                _pausedState.OnResume = delegate { finishMessage.Close(); }; 
                _appFsm.ChangeState(_pausedState);
            }
        }

        /// <summary>
        /// Waits two seconds, then resumes an interrupted craft from the spawn data. Work code "13"
        /// resumes ChopTree and "14" resumes DigOre at the spawn position. The timer is set from
        /// Tmr in every case.
        /// </summary>
        private IEnumerator RestoreCraftState()
        {
            yield return new WaitForSeconds(2.0f);
            
            if (_localPlayer.CraftData.Work == "13")
            {
                _localPlayer.IsCrafting = true;
                _localPlayer.CharacterController.SetTarget(_localPlayer.PlayerSpawnData.Position,TargetAction.ChopTree, false);
            }
            else if (_localPlayer.CraftData.Work == "14")
            {
                _localPlayer.IsCrafting = true;
                _localPlayer.CharacterController.SetTarget(_localPlayer.PlayerSpawnData.Position,TargetAction.DigOre, false);
            }

            _craftProgressPanel.SetTimer((float)_localPlayer.CraftData.Tmr);
        }

        /// <summary>
        /// When the player hits the run limit, the switch is forced to walking and then locked.
        /// </summary>
        private void LocalPlayerOnMaxRunReached()
        {
            Debug.Log("Temporary prevent fron running...");
            _uiOverlay.MoveModeSwitch.SetState(false);
            _asyncProvider.StartAsync(TempDisableRun());
        }

        /// <summary>
        /// The switch stays disabled for the player's WalkTime seconds, then is enabled again.
        /// </summary>
        private IEnumerator TempDisableRun()
        {
            _uiOverlay.MoveModeSwitch.SetEnabled(false);
            yield return new WaitForSeconds(_localPlayer.PlayerData.WalkTime);
            _uiOverlay.MoveModeSwitch.SetEnabled(true);
        }

        /// <summary>
        /// Tries the pickup handlers first, in the order mushrooms, herbs, chests. If none has the
        /// id shown, it is removed from whichever handler keeps it. A positive delay defers a shown
        /// pickup's removal.
        /// </summary>
        private void RemoveItem(int hash, float delay)
        {
            var pickup = _mushroomsHandler.TryGetItemByHash(hash);
            if (pickup == null)
            {
                pickup = _herbsHandler.TryGetItemByHash(hash);
            }
            
            if (pickup == null)
            {
                pickup = _chestsHandler.TryGetItemByHash(hash);
            }

            // Unity's Object truth test treats a missing or destroyed pickup as absent.
            if (pickup)
            {
                if (delay > 0.0f)
                {
                    _asyncProvider.StartAsync(DelayedItemRemove(hash, delay));
                }
                else
                {
                    if (_mushroomsHandler.TryRemoveObject(hash))
                    {
                        return;
                    }
                    
                    if (_chestsHandler.TryRemoveObject(hash))
                    {
                        return;
                    }
                    
                    _herbsHandler.TryRemoveObject(hash);
                }
            }
            else if (!_treesHandler.TryRemoveObject(hash) && !_stonesHandler.TryRemoveObject(hash)
                && !_mushroomsHandler.TryRemoveObject(hash) && !_chestsHandler.TryRemoveObject(hash))
            {
                _herbsHandler.TryRemoveObject(hash);
            }
        }

        /// <summary>
        /// After waiting, removal is tried in the order mushrooms, chests, herbs, the same as the
        /// immediate path.
        /// </summary>
        private IEnumerator DelayedItemRemove(int hash, float delay)
        {
            yield return new WaitForSeconds(delay);
            
            if (_mushroomsHandler.TryRemoveObject(hash))
            {
                yield break;
            }
            
            if (_chestsHandler.TryRemoveObject(hash))
            {
                yield break;
            }
                    
            _herbsHandler.TryRemoveObject(hash);
        }

        /// <summary>
        /// Runs every frame in every app state. With ExtentTriggerDistance 30, moving 31 units from
        /// the last point requests a new chunk square and moves the reference point there, and on
        /// map 3 it also rebuilds the mountains.
        /// </summary>
        private void UpdatePlayer(LocalPlayerController player)
        {
            CheckWorldPlace();

            TrySwitchVisibilityPlayers();

            if (Vector3.Distance(player.Position, _lastExtentPoint) > _settings.ExtentTriggerDistance)
            {
                _lastExtentPoint = player.Position;
                RequestMap(player.Position);
                
                if (_localPlayer.Map == 3)
                {
                    UpdateMapObjects();
                }
            }
            
            TrySwitchVisibilityObjects();
        }

        /// <summary>
        /// A network player is shown only on the local player's map and within
        /// VisibilityDistancePlayers. A waiting player stays hidden even when in range.
        /// </summary>
        private void TrySwitchVisibilityPlayers()
        {
            foreach (var netPlayer in _networkPlayers)
            {
                var netPlayerController = netPlayer.Value;
                if (netPlayerController.Map == _localPlayer.Map && Vector3.Distance(_localPlayer.Position, netPlayerController._character.transform.position) <=
                    _settings.VisibilityDistancePlayers)
                {
                    netPlayerController.Active = !netPlayerController.IsWaiting;
                }
                else
                {
                    if (netPlayerController.Active)
                    {
                        netPlayer.Value.Active = false;
                    }
                }
            }
        }

        /// <summary>
        /// Landmarks exist only on map 0. On other maps, SetMap has already hidden them.
        /// </summary>
        private void TrySwitchVisibilityObjects()
        {
            if (_localPlayer.Map != 0)
            {
                return;
            }
            
            _castlePreparation.Castle?.TrySwitchVisibility(_localPlayer.Position);
            _portObject.TrySwitchVisibility(_localPlayer.Position);
            _academyObj.TrySwitchVisibility(_localPlayer.Position);
            _sailingController.TrySwitchVisibility(_localPlayer.Position);
        }

        /// <summary>
        /// Removes every current mountain, then instantiates each configured mountain whose point
        /// lies within 80 units of the player.
        /// </summary>
        private void UpdateMapObjects()
        {
            foreach (var mountain in _mountains)
            {
                mountain.Remove();
            }

            _mountains.Clear();

            foreach (var config in _mapObjectsData.Mountains)
            {
                if (Vector3.Distance(_localPlayer.Position, config.Point) < 80f)
                {
                    var mountain = _mapObjectsData.InstantiateObject(0, config.Subtype);
                    mountain.Init(config.Point);
                    _mountains.Add(mountain);
                }
            }
        }

        /// <summary>
        /// Entering the connection error state stops the ping checks in Tick, so the
        /// lost-connection dialog is not raised again every frame.
        /// </summary>
        private void ShowConnectionLostMessage(string message)
        {
            _appFsm.ChangeState(_connectionErrorState);
            _messageFactory.Create(message, new[] { new MessageButtonConfig("Quit", delegate { Application.Quit(); }), });
        }

        /// <summary>
        /// The chasing character of the robbery event. While it exists, taps on the castle gate are
        /// ignored.
        /// </summary>
        private CharController _npc;
        /// <summary>
        /// Set when the chaser spawns. It is cleared only after the player leaves the 15-unit zone,
        /// so a caught player standing in the zone does not get another chaser until they leave and
        /// return.
        /// </summary>
        private bool _robberyAttempt;
        
        /// <summary>
        /// Spawns a chaser near the robbery start point, makes it run to the player every frame,
        /// and on contact destroys it and sends a robbery request. Example: entering within 15
        /// units spawns the chaser at SpawnEnemyPoint, and closing to under 1 unit triggers the
        /// request.
        /// </summary>
        private void CheckRobberyState()
        {
            if (Vector3.Distance(_localPlayer.Position, _settings.StartRobberyPoint) < 15f)
            {
                if (!_robberyAttempt && !_npc)
                {
                    _robberyAttempt = true;
                    _npc = _characterFactory.Create(99, 1, true);
                    // The collider is disabled so the chaser does not catch tap raycasts or block
                    // the player.
                    _npc.GetComponent<CapsuleCollider>().enabled = false;
                    _npc.Move(_settings.SpawnEnemyPoint);
                }
            }
            else
            {
                if (_robberyAttempt)
                {
                    _robberyAttempt = false;
                }
            }

            if (_npc)
            {
                // The target is reset each frame, so the chaser follows the player's current
                // position.
                _npc.SetTarget(_localPlayer.Position, TargetAction.Move, true);
                _npc.Run = true;

                if (Vector3.Distance(_npc.transform.position, _localPlayer.Position) < 1f)
                {
                    UnityEngine.Object.Destroy(_npc.gameObject);
                    _sessionController.SendMsg(new StartRobberyRequest());
                }
            }
        }

        /// <summary>
        /// Per frame: time bookkeeping, ping and timeout checks, player world updates, then
        /// gameplay-only work and auto-move.
        /// </summary>
        public void Tick()
        {
            MyTime.UpdateDeltaTime();

            if (_appFsm.CurrentState != _connectionErrorState)
            {
                // _countPing counts the ping awaiting its answer; the answer resets it.
                if (_countPing < 1.0f)
                {
                    if (Time.time - _pingSendTs > 20.0f)
                    {
                        _pingSendTs = Time.time;
                        _sessionController.SendMsg(new PingRequest());
                        _countPing += 1.0f;    
                    }
                }
                    
                // While a ping is unanswered, 30 s without an answer means the connection is lost.
                if (_countPing >= 1.0f)
                {
                    if (Time.time - _pingResponseTs > 30.0f)
                    {
                        _logger.Log("Connection lost.");
                        ShowConnectionLostMessage("Connection lost.");
                    }
                }    
            }

            // Runs in every state, including loading and paused, so map switching and chunk
            // requests continue behind dialogs.
            UpdatePlayer(_localPlayer);

            // The robbery check runs only during gameplay on map 0, and the coordinate display
            // updates only during gameplay.
            if (_appFsm.CurrentState == _gameplayState)
            {
                if (_localPlayer.Map == 0)
                {
                    CheckRobberyState();
                }
                _uiOverlay.UpdateCoordinates(_localPlayer.Position, _mapProvider.Transformation.WorldToChunkPos(_localPlayer.Position));
            }

            // Auto-move asks for a new navigation point only when the player is idle. When there
            // is no next point, auto-move is turned off.
            if (_autoMove)
            {
                if (_localPlayer.CurrentAction == TargetAction.None)
                {
                    if (_mapNavigation.GetNextPoint(_localPlayer.Position, _localPlayer.Forward, out var point))
                    {
                        _localPlayer.SetTarget(point, TargetAction.Move);
                    }
                    else
                    {
                        StopAutoMove();
                    }
                }
            }
        }

        /// <summary>
        /// The "Ok" handler of the finish-craft dialog.
        /// </summary>
        private void ReturnToPreviousState()
        {
            _appFsm.ChangeState(_appFsm.PrevState);
        }
    }
}
