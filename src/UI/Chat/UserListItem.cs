using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NorsaVio.UI.Chat
{
    /// <summary>
    /// A user of the chat; clicking the name sends the typed message to that user alone.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class UserListItem : MonoBehaviour
    {
        public TextMeshProUGUI NameLabel;
        private string _uid;

        public float ItemHeight { get; private set; }

        public event Action<string> SendPrivate;

        public void Init(string uid, string name)
        {
            _uid = uid;
            NameLabel.text = name;
            GetComponent<Button>().onClick.AddListener(() => SendPrivate?.Invoke(_uid));
        }

        public void SetVerticalOffset(float offset) => (transform as RectTransform).anchoredPosition = new Vector2(0f, offset);

        public void Refresh() => ItemHeight = (transform as RectTransform).sizeDelta.y;
    }
}
