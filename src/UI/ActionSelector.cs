/*
 * Offers actions on a clicked network player: ShowPlayerActions stores the player's Uid and name
 * and opens the panel. Attack hides the panel and raises AttackPlayer with the stored Uid.
 */
using System;
using NorsaVio.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NorsaVio.UI
{
    public class ActionSelector : MonoBehaviour
    {
        public TextMeshProUGUI PlayerLabel;
        public Button AttackButton;
        public Button CancelButton;
        private string _uid;

        public event Action<string> AttackPlayer;

        private void Awake()
        {
            AttackButton.onClick.AddListener(() =>
            {
                // The panel is hidden before the event runs, so a handler that reopens it leaves
                // it open.
                gameObject.SetActive(false);
                AttackPlayer?.Invoke(_uid);
            });
            CancelButton.onClick.AddListener(() => gameObject.SetActive(false));
        }

        public void ShowPlayerActions(NetworkPlayerController player)
        {
            _uid = player.Uid;
            PlayerLabel.text = player._character.name;
            gameObject.SetActive(true);
        }
    }
}
