/*
 * Orbits the camera around a target: the yaw _x and pitch _y build a rotation, and the camera is
 * placed Distance units behind the target along it, facing the target. Pointer deltas nudge the
 * angles each frame, with pitch clamped between the limits. The deltas are then zeroed so each one
 * is applied once.
 */
using UnityEngine;

namespace NorsaVio.WorldSpaceBattle
{
    [RequireComponent(typeof(Camera))]
    public class WorldBattleCamera : MonoBehaviour
    {
        float        _x;
        float        _y;
        Camera       _camera;
        Transform    _target;
        public float Distance    = 5;
        public float XSpeed      = 250.0f;
        public float YMinLimit   = -20.0f;
        public float YMaxLimit   = 80.0f;
        private float pointerX;
        private float pointerY;

        private void Awake()
        {
            _camera = GetComponent<Camera>();
        }

        public void SetTarget(Transform target)
        {
            _target = target;
        }

        public Ray ScreenPointToRay(Vector2 point)
        {
            return _camera.ScreenPointToRay(point);
        }

        /// <summary>
        /// Wraps by 360 only once and only beyond ±360, then clamps: 370 becomes 10, while -400
        /// becomes -40 and is then clamped to -20.
        /// </summary>
        float ClampAngle(float angle, float min, float max)
        {
            if (angle < -360)
                angle += 360;
            else if (angle > 360)
                angle -= 360;
            return Mathf.Clamp(angle, min, max);
        }

        void SetCam()
        {
            if (!_target)
                return;
            // Pose is built from the angles before this frame's input is applied, so input moves
            // the camera one frame later. With all angles at 0 and Distance 5, the camera sits at
            // the target plus (0, 0, -5).
            Quaternion rotation = Quaternion.Euler(_y, _x, 0);
            Vector3 position = rotation * new Vector3(0.0f, 0.0f, -Distance) + _target.localPosition;
            // With a delta of 1 and a speed of 250, the angle changes by 5 degrees; both axes use
            // XSpeed.
            _x += pointerX * XSpeed * 0.02f;
            _y -= pointerY * XSpeed * 0.02f;

            _y = ClampAngle(_y, YMinLimit, YMaxLimit);

            transform.localRotation = rotation;
            transform.localPosition = position;
        }

        public void Update()
        {
            SetCam();

            pointerX = 0f;
            pointerY = 0f;
        }
    }
}
