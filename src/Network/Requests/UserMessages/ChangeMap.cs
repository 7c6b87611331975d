/*
 * User message of type chmap with the new map id, sent by LocalPlayerController.SetMap.
 */
namespace NorsaVio.Network.Requests.UserMessages
{
    public class ChangeMap
    {
        public class Message
        {
            public string type = "chmap";
            public int map;
        }

        public string a = "umsg";
        public Message msg;
    }
}
