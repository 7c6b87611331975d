/*
 * ApplicationFSM calls Exit on the old state before Enter on the new.
 */
namespace NorsaVio.Base.AppFSM
{
    public interface IAppState
    {
        void Enter();
        void Exit();
    }
}
