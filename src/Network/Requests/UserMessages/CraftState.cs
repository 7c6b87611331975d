/*
 * User message of type crstate with an item id, a level and done, all as ints.
 */
namespace NorsaVio.Network.Requests.UserMessages
{
    public class CraftState
    {
        public class Message
        {
            public string type = "crstate";
            public int itemid, level, done;
        }

        public string a = "umsg";
        public Message msg;
    }
}
