/*
 * Request with action exit, carrying a town string.
 */
namespace NorsaVio.Network.Requests
{
    public class ExitRequest
    {
        public string a = "exit";
        public string town;
    }
}
