/*
 * A clickable UI hex cell: Init stores its grid point and hooks the button so that each click
 * raises Clicked with that point, while Size and Position read and write the cell's RectTransform.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace NorsaVio.UI.Battle
{
    [RequireComponent(typeof(Image), typeof(Button))]
    public class UIHexGridCell : MonoBehaviour
    {
        public event Action<Vector2Int> Clicked;
        
        public Vector2Int Point { get; private set; }

        public void Init(Vector2Int point)
        {
            Point = point;

            // The listener reads Point at click time; each Init call adds another listener, so one
            // click then raises Clicked once per call.
            GetComponent<Button>().onClick.AddListener(() =>
            {
                Clicked?.Invoke(Point);
            });
        }
        public Vector2 Size => (transform as RectTransform).sizeDelta;

        public Vector2 Position
        {
            get => (transform as RectTransform).anchoredPosition;
            set => (transform as RectTransform).anchoredPosition = value;
        }
    }
}
