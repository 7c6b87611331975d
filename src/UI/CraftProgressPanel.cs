/*
 * Counts a craft timer down each frame and shows the remaining time as minutes and seconds.
 */
using System;
using TMPro;
using UnityEngine;

namespace NorsaVio.UI
{
    public class CraftProgressPanel : MonoBehaviour
    {
        public TextMeshProUGUI TimerLabel;
        private float _timeLeft;

        public void SetTimer(float seconds)
        {
            _timeLeft = seconds;
            ShowTime();
        }

        public void Show(bool show) => gameObject.SetActive(show);

        private void Update()
        {
            if (_timeLeft > 0f)
            {
                // Clamping at 0 ends the countdown at the next check instead of letting it go
                // negative.
                _timeLeft = Mathf.Max(0f, _timeLeft - Time.deltaTime);
                ShowTime();
            }
        }

        /// <summary>
        /// Seconds round up, so 75.3 shows 1:16 and 0.4 shows 0:01; 0:00 appears only at zero.
        /// </summary>
        private void ShowTime() => TimerLabel.text = TimeSpan.FromSeconds(Math.Ceiling(_timeLeft)).ToString(@"m\:ss");
    }
}
