/*
 * Shows a labelled progress percentage over a set duration and raises ScanCompleted when the
 * duration is reached.
 */
using System;
using TMPro;
using UnityEngine;

namespace NorsaVio.UI
{
    /// <summary>
    /// Counts in Update, so a pause (the panel hidden) stops the count and a return resumes it.
    /// </summary>
    public class ProgressVisualizerPanel : MonoBehaviour
    {
        public TextMeshProUGUI Label;
        public TextMeshProUGUI ProgressLabel;
        private float _duration;
        private float _elapsed;
        private bool _running;

        public event Action ScanCompleted;

        public void StartProgress(string label, float seconds)
        {
            Label.text = label;
            ProgressLabel.text = "0%";
            _duration = seconds;
            _elapsed = 0f;
            _running = true;
        }

        private void Update()
        {
            if (!_running)
            {
                return;
            }

            _elapsed += Time.deltaTime;
            // Progress is capped at 100 and shown without decimals, so 2.5 of 10 seconds shows
            // 25%.
            ProgressLabel.text = $"{Mathf.Min(_elapsed / _duration, 1f) * 100f:f0}%";
            if (_elapsed >= _duration)
            {
                // Clearing _running before raising the event makes ScanCompleted fire once per
                // StartProgress.
                _running = false;
                ScanCompleted?.Invoke();
            }
        }
    }
}
