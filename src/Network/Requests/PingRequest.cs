/*
 * Request with action ping and no other fields.
 */
namespace NorsaVio.Network.Requests
{
    public class PingRequest
    {
        public string a = "ping";
    }
}
