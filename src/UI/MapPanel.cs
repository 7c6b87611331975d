/*
 * Drives the map view: ChangeMap loads a navigation texture from the asset loader, and Close
 * returns the FSM to the gameplay state. The two teleport buttons read the coordinates field; one
 * raises Teleported with a rounded chunk, the other TeleportedTo with the raw point.
 */
using System;
using System.Globalization;
using NorsaVio.Base.AppFSM;
using NorsaVio.ResourceLoading.AssetsBundle.Loader;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace NorsaVio.UI
{
    /// <summary>
    /// Shows a region's navigation texture (4 is the castle view). Admins type "x z" to teleport to
    /// a chunk or to a world point.
    /// </summary>
    public class MapPanel : MonoBehaviour
    {
        [Inject] private readonly LoaderAssetsBundle _loaderAssetsBundle;
        [Inject] private readonly ApplicationFSM _appFsm;
        [Inject] private readonly GameplayState _gameplayState;

        public RawImage MapImage;
        public TMP_InputField CoordsInput;
        public Button TeleportButton;
        public Button TeleportToButton;
        public Button CloseButton;

        public event Action<Vector2Int> Teleported;
        public event Action<Vector2> TeleportedTo;

        private void Awake()
        {
            CloseButton.onClick.AddListener(() => _appFsm.ChangeState(_gameplayState));
            TeleportButton.onClick.AddListener(() =>
            {
                var point = ReadCoords();
                // Rounding uses Mathf.RoundToInt, so "3.6 -4.2" gives chunk (4, -4), and an exact
                // .5 goes to the even neighbour.
                Teleported?.Invoke(new Vector2Int(Mathf.RoundToInt(point.x), Mathf.RoundToInt(point.y)));
            });
            TeleportToButton.onClick.AddListener(() => TeleportedTo?.Invoke(ReadCoords()));
        }

        private Vector2 ReadCoords()
        {
            // Empty entries are dropped, so repeated spaces are accepted. The invariant culture
            // makes a dot the decimal separator. Input with fewer than two numbers, or with a
            // non-number, throws.
            var parts = CoordsInput.text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        public void ChangeMap(int map)
        {
            // The id is narrowed to a byte, so only 0 to 255 name distinct textures.
            MapImage.texture = _loaderAssetsBundle.GetObject<Texture2D>(BundleType.MapNavigation, (byte)map);
        }

        public void AllowTeleport(bool allow)
        {
            TeleportButton.gameObject.SetActive(allow);
            ShowCoordsInput();
        }

        public void AllowTeleportTo(bool allow)
        {
            TeleportToButton.gameObject.SetActive(allow);
            ShowCoordsInput();
        }

        private void ShowCoordsInput()
        {
            // activeSelf reads each button's own flag, which stays accurate while the panel itself
            // is hidden.
            CoordsInput.gameObject.SetActive(TeleportButton.gameObject.activeSelf || TeleportToButton.gameObject.activeSelf);
        }
    }
}
