/*
 * Shows a marker at a world position or hides it, and spins _projector while the marker is shown.
 */
using UnityEngine;

namespace NorsaVio.Gameplay
{
    public class TargetPointer : MonoBehaviour
    {
        [SerializeField] private Transform _projector;

        public void SetPosition(Vector3 position)
        {
            gameObject.SetActive(true);
            transform.position = position;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void Update()
        {
            // Rotates 90 degrees per second around local forward. Update stops while the object is
            // inactive, so hiding it stops the spin.
            _projector.Rotate(Vector3.forward * 90 * MyTime.DeltaTime);
        }
    }
}
