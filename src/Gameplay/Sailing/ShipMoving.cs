using UnityEngine;

namespace NorsaVio.Gameplay.Sailing
{
    public class ShipMoving : MonoBehaviour
    {
        [SerializeField] private float _moveSpeed;
        [SerializeField] private float _turnSpeed;

        private bool _isActive = true;
        
        private void Update()
        {
            Move();
        }
        
        private void Move()
        {
            if (!_isActive)
                return;
            
            // Frames with no forward input leave the ship untouched.
            var translation = Input.GetAxis("Vertical");
            
            if (translation == 0)
                return;
            
            var velocity = Vector3.forward * translation * _moveSpeed * MyTime.DeltaTime;

            // Moves along the ship's own facing, up to _moveSpeed units per second at full input.
            transform.Translate(velocity);
        }
    }
}
