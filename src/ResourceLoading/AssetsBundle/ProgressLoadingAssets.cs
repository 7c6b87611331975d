/*
 * Relays loading progress through static events: status text while bundles load, and one success
 * signal after the loading pass. Both calls do nothing when there are no subscribers.
 */
using System;
using UnityEngine;

namespace NorsaVio.ResourceLoading.AssetsBundle
{
    public static class ProgressLoadingAssets
    {
        public static event Action OnSuccess;
        public static event Action<string> OnUpdateStatus;

        public static void Success()
        {
            OnSuccess?.Invoke();
        }
        public static void UpdateStatus(string message)
        {
            OnUpdateStatus?.Invoke(message);
        }
    }
}
