/*
 * Activates or deactivates this GameObject according to whether a supplied player position lies
 * within a serialized distance of it.
 */
using System;
using UnityEngine;

namespace NorsaVio.Environment.Map.Object.Decoration
{
    public class MapObjectBase : MonoBehaviour
    {
        [SerializeField] private float VisibilityDistance = 80;

        public void TrySwitchVisibility(Vector3 playerPosition)
        {
            // The boundary is inclusive, so at exactly 80 units the object stays shown.
            Show(Vector3.Distance(transform.position, playerPosition) <= VisibilityDistance);
        }

        public void Show(bool state)
        {
            gameObject.SetActive(state);
        }
    }
}
