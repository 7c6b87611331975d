/*
 * Login request: action auth with the credential and client fields.
 */
namespace NorsaVio.Network.Requests
{
    public class AuthRequest
    {
        public string a = "auth";
        public string login, pwd, digpwd, client, version;
    }
}
