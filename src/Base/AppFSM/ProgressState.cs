/*
 * Shows the progress visualizer panel while this state is current. The panel's ScanCompleted event
 * is subscribed once, at injection, and switches the FSM to gameplay. That switch exits this
 * state, which hides the panel.
 */
using NorsaVio.UI;
using Zenject;

namespace NorsaVio.Base.AppFSM
{
    public class ProgressState : IAppState
    {
        [Inject] private readonly ApplicationFSM _appFsm;
        [Inject] private readonly GameplayState _gameplayState;
        private ProgressVisualizerPanel _progressPanel;

        [Inject]
        private void Construct(ProgressVisualizerPanel progressPanel)
        {
            _progressPanel = progressPanel;
            progressPanel.ScanCompleted += () => _appFsm.ChangeState(_gameplayState);
        }

        public void Enter() => _progressPanel.gameObject.SetActive(true);
        public void Exit() => _progressPanel.gameObject.SetActive(false);
    }
}
