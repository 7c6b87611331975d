/*
 * Keeps a zone in front of the local player, facing the camera's direction. Each LateUpdate first
 * copies the camera's yaw and only then moves the zone ahead along its new forward, so position
 * follows the current rotation.
 */
using NorsaVio.Gameplay;
using UnityEngine;
using Zenject;

namespace NorsaVio.Environment.Weather.Lightning
{
    public class OrbitLightningZone : MonoBehaviour
    {
        [Inject] private readonly Settings _settings;
        [Inject] private readonly OrbitCamera _camera;
        [Inject] private readonly LocalPlayerController _localPlayer;

        private float _halfLength;

        private void Awake()
        {
            _halfLength = transform.localScale.z * 0.5f;
        }

        private void LateUpdate()
        {
            SetRotation();
            SetPosition();
        }

        private void SetRotation()
        {
            var eulerAngle = _camera.transform.eulerAngles;
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x,
                eulerAngle.y, transform.eulerAngles.z);
        }

        private void SetPosition()
        {
            // Half the z scale moves the center further out; with distance 100 and z scale 40, the
            // center lands 120 units ahead.
            var distance = transform.forward * (_settings.DistanceFromPlayer + _halfLength);
            var newPosition = _localPlayer.Position + distance;
            transform.position = new Vector3(newPosition.x, _settings.SpawnHeight, newPosition.z);
        }
    }
}
