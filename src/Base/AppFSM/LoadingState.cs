using NorsaVio.ResourceLoading.AssetsBundle;
using NorsaVio.UI;
using Zenject;

namespace NorsaVio.Base.AppFSM
{
    /// <summary>
    /// The loading screen until the bundles are loaded, the login panel after that.
    /// </summary>
    public class LoadingState : IAppState
    {
        [Inject] private readonly LoadingPanel _loadingPanel;
        [Inject] private readonly LoginPanel _loginPanel;
        private bool _loaded;
        private bool _active;

        public LoadingState()
        {
            ProgressLoadingAssets.OnSuccess += OnLoaded;
        }

        // Unsubscribes at once: the event is static and the next scene load builds a new state.
        private void OnLoaded()
        {
            ProgressLoadingAssets.OnSuccess -= OnLoaded;
            _loaded = true;
            if (_active)
            {
                Enter();
            }
        }

        public void Enter()
        {
            _active = true;
            _loadingPanel.gameObject.SetActive(!_loaded);
            _loginPanel.gameObject.SetActive(_loaded);
        }

        public void Exit()
        {
            _active = false;
            _loadingPanel.gameObject.SetActive(false);
            _loginPanel.gameObject.SetActive(false);
        }
    }
}
