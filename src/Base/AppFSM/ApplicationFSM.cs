/*
 * Tracks the current and previous app state. ChangeState records both first, then exits the old
 * state, enters the new one and raises StateChanged. Passing the current state exits it and enters
 * it again.
 */
using System;

namespace NorsaVio.Base.AppFSM
{
    public class ApplicationFSM
    {
        public IAppState CurrentState { get; private set; }
        public IAppState PrevState { get; private set; }
        public event Action<IAppState> StateChanged;

        public void ChangeState(IAppState state)
        {
            PrevState = CurrentState;
            CurrentState = state;
            PrevState?.Exit();
            state.Enter();
            StateChanged?.Invoke(state);
        }

        public bool EqualsState(IAppState state) => CurrentState == state;
    }
}
