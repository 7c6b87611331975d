namespace NorsaVio.Base.AppFSM
{
    /// <summary>
    /// Shows nothing itself: AppController opens the message after entering it, and leaving the
    /// previous state hides that state's views.
    /// </summary>
    public class ConnectionErrorState : IAppState
    {
        public void Enter()
        {
        }

        public void Exit()
        {
        }
    }
}
