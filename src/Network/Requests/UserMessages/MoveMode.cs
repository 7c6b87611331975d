/*
 * User message of type mmode carrying the move mode as an int.
 */
namespace NorsaVio.Network.Requests.UserMessages
{
    public class MoveMode
    {
        public class Message
        {
            public string type = "mmode";
            public int mode;
        }

        public string a = "umsg";
        public Message msg;
    }
}
