/*
 * Shows the injected UIOverlay while gameplay is current and hides it on leaving.
 */
using NorsaVio.UI;
using Zenject;

namespace NorsaVio.Base.AppFSM
{
    public class GameplayState : IAppState
    {
        [Inject] private readonly UIOverlay _overlay;

        public void Enter() => _overlay.gameObject.SetActive(true);
        public void Exit() => _overlay.gameObject.SetActive(false);
    }
}
