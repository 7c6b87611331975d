using UnityEngine;

namespace NorsaVio.Environment.Map.Object.Decoration.Castle
{
    /// <summary>
    /// Marks the castle's gate collider: tapping it offers to leave through the portal.
    /// </summary>
    public class CastleGate : MonoBehaviour
    {
    }
}
