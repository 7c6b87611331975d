/*
 * A dialog button set up from a MessageButtonConfig: Init writes its caption and makes a click run
 * the config's action.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NorsaVio.UI.MessageDialog
{
    [RequireComponent(typeof(Button))]
    public class MessageDialogButton : MonoBehaviour
    {
        public class MessageButtonConfig
        {
            public readonly string Text;
            public readonly Action Action;

            public MessageButtonConfig(string text, Action action)
            {
                Text = text;
                Action = action;
            }
        }

        public TextMeshProUGUI Label;

        public void Init(MessageButtonConfig config)
        {
            Label.text = config.Text;
            // Each Init call adds another listener rather than replacing the previous one.
            GetComponent<Button>().onClick.AddListener(() => config.Action());
        }
    }
}
