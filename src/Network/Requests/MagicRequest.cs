/*
 * Request with action magic and no other fields.
 */
namespace NorsaVio.Network.Requests
{
    public class MagicRequest
    {
        public string a = "magic";
    }
}
