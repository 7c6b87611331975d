/*
 * Moves a character toward Target each frame while its action is not None, counting only
 * horizontal distance and snapping each step to the ground. Arrival clears the action and then
 * raises Reached. Craft sets _crafting, which halts walking, keeps Move from clearing the action
 * and makes SetTarget refuse unless forced. The craft's coroutine reports five steps through
 * MiningStateUpdated. Move places the character directly.
 */
using System;
using System.Collections;
using NorsaVio.Helpers;
using UnityEngine;
using Zenject;

namespace NorsaVio.Gameplay
{
    /// <summary>
    /// Walks to its target each frame. On arrival it reports the target and its action; a chop or
    /// a dig then runs as a craft that reports its levels.
    /// </summary>
    public class CharController : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            public CharController[] Prefabs;
        }

        public class Factory : Factory<int, int, bool, CharController>
        {
            [Inject] private readonly DiContainer _container;
            [Inject] private readonly Settings _settings;

            /// <summary>
            /// Takes the first prefab whose Race equals race and instantiates it through the
            /// container, so its injected members are filled.
            /// </summary>
            public override CharController Create(int race, int accLvl, bool male)
            {
                var prefab = Array.Find(_settings.Prefabs, p => p.Race == race);
                return _container.InstantiatePrefabForComponent<CharController>(prefab);
            }
        }

        /// <summary>
        /// A craft's time is split into this many equal waits, with one MiningStateUpdated after
        /// each.
        /// </summary>
        private const int CraftLevels = 5;

        public int Race;
        public float WalkSpeed = 4f;
        public float RunSpeed = 8f;

        public event Action<Vector3, TargetAction> Reached;
        public event Action<Vector3, int, bool> MiningStateUpdated;

        private float _stopDist;
        /// <summary>
        /// Set by Craft until its last step or until a forced SetTarget.
        /// </summary>
        private bool _crafting;

        public string Uid { get; private set; }
        public bool Run { get; set; }
        public Vector3 Target { get; private set; }
        public TargetAction CurrentAction { get; private set; }
        public bool Walking => CurrentAction != TargetAction.None && !_crafting;

        public void Init()
        {
            Move(transform.position);
        }

        /// <summary>
        /// A character that cannot be selected has its collider off, so taps pass through it.
        /// </summary>
        public void SetData(string name, string uid, bool selectable)
        {
            gameObject.name = name;
            Uid = uid;
            GetComponent<CapsuleCollider>().enabled = selectable;
        }

        public void Move(Vector3 position)
        {
            RaycastHelper.SnapToGround(ref position);
            transform.position = position;
            if (!_crafting)
            {
                CurrentAction = TargetAction.None;
            }
        }

        /// <summary>
        /// While a craft runs the target is kept unless force is set, which ends the craft. Returns
        /// whether the target was taken.
        /// </summary>
        public bool SetTarget(Vector3 target, TargetAction action, bool force = false, float stopDist = 0.5f)
        {
            if (_crafting && !force)
            {
                return false;
            }

            // Ends a running Crafting coroutine so it reports no more steps.
            StopAllCoroutines();
            _crafting = false;
            Target = target;
            CurrentAction = action;
            _stopDist = stopDist;
            return true;
        }

        /// <summary>
        /// Target is kept, so the steps are reported for the point last walked to; a time of 5
        /// gives a step each second.
        /// </summary>
        public void Craft(TargetAction action, float time)
        {
            CurrentAction = action;
            _crafting = true;
            StartCoroutine(Crafting(time));
        }

        private IEnumerator Crafting(float time)
        {
            for (var level = 1; level <= CraftLevels; level++)
            {
                yield return new WaitForSeconds(time / CraftLevels);
                var done = level == CraftLevels;
                // The craft is cleared before the last report, so a handler sees the character
                // free and can set a new target.
                if (done)
                {
                    _crafting = false;
                    CurrentAction = TargetAction.None;
                }
                MiningStateUpdated?.Invoke(Target, level, done);
            }
        }

        private void Update()
        {
            if (!Walking)
            {
                return;
            }

            var position = transform.position;
            var way = Target - position;
            // Height is dropped: a target 3 units up and 0.4 across is reached with the default
            // stop distance of 0.5.
            way.y = 0f;
            var distance = Vector3.Distance(Vector3.zero, way);
            if (distance <= _stopDist)
            {
                // The action is cleared before Reached, so Reached fires once per target and a new
                // SetTarget from a handler is not overwritten.
                var action = CurrentAction;
                CurrentAction = TargetAction.None;
                Reached?.Invoke(Target, action);
                return;
            }

            transform.LookAt(position + way);
            // Min keeps the step from passing the target: at speed 4 and a 0.02 frame the step is
            // 0.08, but with 0.05 left it is 0.05.
            position += way.normalized * Mathf.Min(distance, (Run ? RunSpeed : WalkSpeed) * MyTime.DeltaTime);
            RaycastHelper.SnapToGround(ref position);
            transform.position = position;
        }
    }
}
