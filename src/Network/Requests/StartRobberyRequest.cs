/*
 * Request with action robbery and no other fields.
 */
namespace NorsaVio.Network.Requests
{
    public class StartRobberyRequest
    {
        public string a = "robbery";
    }
}
