/*
 * Shows the logs panel through its Show method while this state is current.
 */
using NorsaVio.UI.Chat;
using Zenject;

namespace NorsaVio.Base.AppFSM
{
    public class UILogsState : IAppState
    {
        [Inject] private readonly LogsPanel _logsPanel;

        public void Enter() => _logsPanel.Show(true);
        public void Exit() => _logsPanel.Show(false);
    }
}
