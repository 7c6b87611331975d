/*
 * Activates the map panel's game object on entering this state and deactivates it on leaving.
 */
using NorsaVio.UI;
using Zenject;

namespace NorsaVio.Base.AppFSM
{
    public class UIMapState : IAppState
    {
        [Inject] private readonly MapPanel _mapPanel;

        public void Enter() => _mapPanel.gameObject.SetActive(true);
        public void Exit() => _mapPanel.gameObject.SetActive(false);
    }
}
