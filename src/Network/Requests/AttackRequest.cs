/*
 * Request with action attack, naming its target in tid.
 */
namespace NorsaVio.Network.Requests
{
    public class AttackRequest
    {
        public string a = "attack";
        public string tid;
    }
}
