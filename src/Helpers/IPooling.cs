/*
 * Contract for objects that return to a starting state through ResetState.
 */
namespace NorsaVio.Helpers
{
    public interface IPooling
    {
        void ResetState();
    }
}
