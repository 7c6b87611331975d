/*
 * Incoming relayed user message whose msg holds an mmode move mode.
 */
using NorsaVio.Network.Requests.UserMessages;
using NorsaVio.Network.Responses;

namespace NorsaVio.Network.ClientNotifications
{
    public class MoveModeMessage : APIResponse
    {
        public MoveMode.Message msg;
    }
}
