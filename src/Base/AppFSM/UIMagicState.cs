using NorsaVio.UI;
using Zenject;

namespace NorsaVio.Base.AppFSM
{
    /// <summary>
    /// No panel: the overlay stays, and its button for this state leads back to gameplay.
    /// </summary>
    public class UIMagicState : IAppState
    {
        [Inject] private readonly UIOverlay _overlay;

        public void Enter() => _overlay.gameObject.SetActive(true);
        public void Exit() => _overlay.gameObject.SetActive(false);
    }
}
