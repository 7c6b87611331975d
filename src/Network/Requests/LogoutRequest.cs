/*
 * Request with action logout and no other fields.
 */
namespace NorsaVio.Network.Requests
{
    public class LogoutRequest
    {
        public string a = "logout";
    }
}
