/*
 * Entering does nothing; leaving calls OnResume when one is set.
 */
using System;

namespace NorsaVio.Base.AppFSM
{
    public class PausedState : IAppState
    {
        public Action OnResume;

        public void Enter()
        {
        }

        public void Exit() => OnResume?.Invoke();
    }
}
