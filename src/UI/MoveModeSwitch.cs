using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NorsaVio.UI
{
    /// <summary>
    /// Walk/run switch: a click flips it; SetState raises StateChanged when the state changes, as a
    /// Toggle does.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class MoveModeSwitch : MonoBehaviour
    {
        public TextMeshProUGUI Label;
        private bool _state;

        public event Action<bool> StateChanged;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => SetState(!_state));
        }

        public void SetState(bool state)
        {
            if (_state == state)
            {
                return;
            }

            _state = state;
            Label.text = state ? "Run" : "Walk";
            StateChanged?.Invoke(state);
        }

        public void SetEnabled(bool enabled) => GetComponent<Button>().interactable = enabled;
    }
}
