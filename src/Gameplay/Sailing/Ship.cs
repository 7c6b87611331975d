/*
 * Places a ship at a position and heading, then flips an active flag each time the ObjectActivator
 * on the same GameObject fires. The ship and its new flag are reported through Activated.
 */
using System;
using NorsaVio.Environment.Map.Object;
using UnityEngine;

namespace NorsaVio.Gameplay.Sailing
{
    public class Ship : MonoBehaviour
    {
        public Action<Ship, bool> Activated;
        
        private bool _isActive;
        
        public int Id { get; private set; }
        
        public void Init(int id, Vector3 position, float angle)
        {
            Id = id;
            
            transform.position = position;

            // Only the Y euler angle is replaced, so any X and Z tilt is kept.
            var yAngle = transform.localEulerAngles;
            yAngle.y = angle;
            transform.localEulerAngles = yAngle;
            
            // Each Init call subscribes once more.
            GetComponent<ObjectActivator>().OnActivate += OnActivated;
        }

        private void OnActivated()
        {
            // The first activation reports true.
            _isActive = !_isActive;
            Activated?.Invoke(this, _isActive);
        }

        public void Show(bool state)
        {
            gameObject.SetActive(state);
        }
    }
}
