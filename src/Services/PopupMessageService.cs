/*
 * Shows a message panel with one Ok button that closes it; any errors given are appended below the
 * text, one per line.
 */
using NorsaVio.UI.MessageDialog;
using static NorsaVio.UI.MessageDialog.MessageDialogButton;
using Zenject;

namespace NorsaVio.Services
{
    public class PopupMessageService
    {
        [Inject] private readonly MessagePanel.Factory _messageFactory;

        public void ShowMessage(string text, string[] errors = null)
        {
            if (errors != null)
            {
                text += "\n" + string.Join("\n", errors);
            }

            // Declared before Create so that the button's lambda can close the panel it belongs
            // to.
            MessagePanel message = null;
            message = _messageFactory.Create(text, new[] { new MessageButtonConfig("Ok", () => message.Close()) });
        }
    }
}
