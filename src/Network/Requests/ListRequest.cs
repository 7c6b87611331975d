/*
 * Request with action list; the server answers with users and messages.
 */
namespace NorsaVio.Network.Requests
{
    public class ListRequest
    {
        public string a = "list";
    }
}
