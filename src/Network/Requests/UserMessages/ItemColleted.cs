/*
 * User message of type coll naming the collected item id; ItemCollectedMessage reads the same
 * shape.
 */
namespace NorsaVio.Network.Requests.UserMessages
{
    public class ItemColleted
    {
        public class Message
        {
            public string type = "coll";
            public int itemid;
        }

        public string a = "umsg";
        public Message msg;
    }
}
