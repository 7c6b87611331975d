using UnityEngine;

namespace NorsaVio.Environment.Map.Provider
{
    public interface IMapNavigationProvider
    {
        /// <summary>
        /// The next point for auto-move from pos heading along forward; false when there is none.
        /// </summary>
        bool GetNextPoint(Vector3 pos, Vector3 forward, out Vector3 point);
    }
}
