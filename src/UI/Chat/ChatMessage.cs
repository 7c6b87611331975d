/*
 * Holds one chat line: Init sets the text, Refresh sizes the item from its line count, and
 * SetVerticalOffset places it at x 0.
 */
using TMPro;
using UnityEngine;

namespace NorsaVio.UI.Chat
{
    public class ChatMessage : MonoBehaviour
    {
        private const float LineHeight = 30f;

        public TextMeshProUGUI Text;

        public float ItemHeight { get; private set; }

        public void Init(string message) => Text.text = message;

        public void SetVerticalOffset(float offset) => (transform as RectTransform).anchoredPosition = new Vector2(0f, offset);

        public void Refresh()
        {
            // Height is 30 per line, so "hi\nthere" splits into 2 parts and gives 60. ItemHeight
            // stays 0 until Refresh runs after Init.
            ItemHeight = LineHeight * Text.text.Split('\n').Length;
            var rect = transform as RectTransform;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, ItemHeight);
        }
    }
}
