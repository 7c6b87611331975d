/*
 * Incoming relayed user message whose msg names a collected item id.
 */
using NorsaVio.Network.Requests.UserMessages;
using NorsaVio.Network.Responses;

namespace NorsaVio.Network.ClientNotifications
{
    public class ItemCollectedMessage : APIResponse
    {
        public ItemColleted.Message msg;
    }
}
