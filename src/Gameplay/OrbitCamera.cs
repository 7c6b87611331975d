/*
 * Orbits the camera around the local player, but only while the application FSM is in the gameplay
 * state. Dragging with the right mouse button changes the yaw (_x) and pitch (_y) angles, and
 * SetCam rebuilds the rotation and position from them each frame. ScreenPointToRay passes screen
 * points to the attached camera.
 */
using NorsaVio.Base.AppFSM;
using UnityEngine;
using Zenject;

namespace NorsaVio.Gameplay
{
    [RequireComponent(typeof(Camera))]
    public class OrbitCamera : MonoBehaviour
    {
        public float Distance = 5;
        public float XSpeed = 250f;
        public float YMinLimit = -20f;
        public float YMaxLimit = 80f;

        private float _x;
        private float _y;
        private Camera _camera;

        [Inject] private readonly LocalPlayerController _player;
        [Inject] private readonly ApplicationFSM _applicationFsm;
        [Inject] private readonly GameplayState _gameplayState;

        private float pointerX, pointerY;

        void Awake()
        {
            _camera = GetComponent<Camera>();
        }

        public Ray ScreenPointToRay(Vector2 point)
        {
            return _camera.ScreenPointToRay(point);
        }

        /// <summary>
        /// Wraps the angle by 360 at most once and then clamps it. For example, -370 becomes -10,
        /// which stays inside the default -20..80 range.
        /// </summary>
        float ClampAngle(float angle, float min, float max)
        {
            if (angle < -360)
                angle += 360;
            else if (angle > 360)
                angle -= 360;

            return Mathf.Clamp(angle, min, max);
        }

        private void SetCam()
        {
            // Rotation and position use the angles from before this frame's input is added, so new
            // input shows up on the next Update.
            var rotation = Quaternion.Euler(_y, _x, 0);
            // The orbit centre is one unit above the player, and the camera sits Distance units
            // behind it along the rotated view.
            var position = rotation * new Vector3(0.0f, 0.0f, -Distance) + _player.Position + Vector3.up;
                
            // With a full axis value of 1 and XSpeed 250, the angle changes by 5 degrees per
            // frame. Only pitch is clamped; yaw grows without bound.
            _x += pointerX * XSpeed * 0.02f;
            _y -= pointerY * XSpeed * 0.02f;

            _y = ClampAngle(_y, YMinLimit, YMaxLimit);

            transform.rotation = rotation;
            transform.position = position;
        }

        public void Update()
        {
            if (!ReferenceEquals(_applicationFsm.CurrentState, _gameplayState))
                return;

            // Pointer input is read only while the right button is held. It is zeroed after SetCam
            // so it never carries over to the next frame.
            if (Input.GetMouseButton(1))
            {
                pointerX = Input.GetAxis("Mouse X");
                pointerY = Input.GetAxis("Mouse Y");
            }

            SetCam();

            pointerX = 0;
            pointerY = 0;
        }
    }
}
