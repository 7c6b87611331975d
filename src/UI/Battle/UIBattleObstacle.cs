/*
 * Holds per-turn hit and block flags for both sides, and a clickable obstacle image that re-raises
 * button clicks as Clicked and moves by anchored position.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace NorsaVio.UI.Battle
{
    public class TurnData
    {
        public readonly bool[] LeftHit;
        public readonly bool[] RightHit;
        public readonly bool[] LeftBlock;
        public readonly bool[] RightBlock;
        
        /// <summary>
        /// Keeps the caller's arrays by reference, not copies.
        /// </summary>
        public TurnData(bool[] leftHit, bool[] rightHit, bool[] leftBlock, bool[] rightBlock)
        {
            LeftHit = leftHit;
            RightHit = rightHit;
            LeftBlock = leftBlock;
            RightBlock = rightBlock;
        }
    }

    [RequireComponent(typeof(Button), typeof(RawImage))]
    public class UIBattleObstacle : MonoBehaviour
    {
        public Vector2 Position
        {
            // Assumes a RectTransform; otherwise the cast gives null.
            set { (transform as RectTransform).anchoredPosition = value; }
        }

        public event Action Clicked;

        private void Awake()
        {
            // Clicked is read at click time, so subscribers added after Awake still hear clicks.
            GetComponent<Button>().onClick.AddListener(() => { Clicked?.Invoke(); });
        }
    }
}
