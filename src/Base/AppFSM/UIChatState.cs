/*
 * Shows the chat panel through its Show method while this state is current.
 */
using NorsaVio.UI.Chat;
using Zenject;

namespace NorsaVio.Base.AppFSM
{
    public class UIChatState : IAppState
    {
        [Inject] private readonly ChatPanel _chatPanel;

        public void Enter() => _chatPanel.Show(true);
        public void Exit() => _chatPanel.Show(false);
    }
}
