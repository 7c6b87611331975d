/*
 * Incoming relayed move; NetworkPlayerController reads its position and map.
 */
using NorsaVio.Network.Requests.UserMessages;
using NorsaVio.Network.Responses;

namespace NorsaVio.Network.ClientNotifications
{
    public class MoveMessage : APIResponse
    {
        public Move.Message msg;
    }
}
