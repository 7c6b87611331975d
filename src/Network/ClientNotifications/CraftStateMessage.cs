/*
 * Incoming relayed user message whose msg holds a crstate payload.
 */
using NorsaVio.Network.Requests.UserMessages;
using NorsaVio.Network.Responses;

namespace NorsaVio.Network.ClientNotifications
{
    public class CraftStateMessage : APIResponse
    {
        public CraftState.Message msg;
    }
}
