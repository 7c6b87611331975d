/*
 * Shows or hides the frozen marker and re-raises button clicks as Clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace NorsaVio.UI.Battle
{
    [RequireComponent(typeof(Button))]
    public class UIBattlePlayer : MonoBehaviour
    {
        public GameObject FrozenIcon;

        public event Action Clicked;

        public void Init(bool frozen)
        {
            FrozenIcon.SetActive(frozen);
            // Each Init call adds another listener, so Clicked fires once per call on every click.
            GetComponent<Button>().onClick.AddListener(() => { Clicked?.Invoke(); });
        }
    }
}
