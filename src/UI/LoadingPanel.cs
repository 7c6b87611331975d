/*
 * Shows asset-loading status text while the panel is enabled.
 */
using NorsaVio.ResourceLoading.AssetsBundle;
using TMPro;
using UnityEngine;

namespace NorsaVio.UI
{
    public class LoadingPanel : MonoBehaviour
    {
        public TextMeshProUGUI StatusLabel;

        private void OnEnable() => ProgressLoadingAssets.OnUpdateStatus += OnUpdateStatus;
        /// <summary>
        /// Unsubscribing on disable keeps the static event from holding and calling a disabled or
        /// destroyed panel.
        /// </summary>
        private void OnDisable() => ProgressLoadingAssets.OnUpdateStatus -= OnUpdateStatus;
        private void OnUpdateStatus(string status) => StatusLabel.text = status;
    }
}
