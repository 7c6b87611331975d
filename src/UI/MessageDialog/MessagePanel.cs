/*
 * A dialog created through its Zenject Factory: the text and button configs given to the factory
 * reach Construct, which sets the message and clones one button per config. Close destroys the
 * panel together with its buttons.
 */
using TMPro;
using UnityEngine;
using Zenject;
using static NorsaVio.UI.MessageDialog.MessageDialogButton;

namespace NorsaVio.UI.MessageDialog
{
    public class MessagePanel : MonoBehaviour
    {
        public class Factory : Factory<string, MessageButtonConfig[], MessagePanel>
        {
        }

        private const float ButtonSpacing = 220f;

        public TextMeshProUGUI Text;
        public RectTransform ButtonsContent;
        public MessageDialogButton ButtonPrefab;

        [Inject]
        private void Construct(string text, MessageButtonConfig[] buttons)
        {
            Text.text = text;
            for (int i = 0; i < buttons.Length; i++)
            {
                // Buttons are laid out left to right, 220 apart, so three buttons sit at x 0, 220
                // and 440.
                var button = Instantiate(ButtonPrefab, ButtonsContent);
                (button.transform as RectTransform).anchoredPosition = new Vector2(ButtonSpacing * i, 0f);
                button.Init(buttons[i]);
            }
        }

        public void Close() => Destroy(gameObject);
    }
}
