/*
 * Incoming relayed user message whose msg holds a chmap payload.
 */
using NorsaVio.Network.Requests.UserMessages;
using NorsaVio.Network.Responses;

namespace NorsaVio.Network.ClientNotifications
{
    public class ChangeMapMessage : APIResponse
    {
        public ChangeMap.Message msg;
    }
}
