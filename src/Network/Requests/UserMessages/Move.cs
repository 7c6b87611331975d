/*
 * User message of type move: pos as an x, y, z array plus the map id, sent by
 * LocalPlayerController and read by NetworkPlayerController.
 */
namespace NorsaVio.Network.Requests.UserMessages
{
    public class Move
    {
        public class Message
        {
            public string type = "move";
            public float[] pos;
            public int map;
        }

        public string a = "umsg";
        public Message msg;
    }
}
