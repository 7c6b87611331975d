/*
 * Shape of the list answer: the users, with uid, login, race, sex and more, and the stored chat
 * messages; Users() and Messages() return the arrays as parsed.
 */
namespace NorsaVio.Network.Responses
{
    public class ListResponse : APIResponse
    {
        public class User
        {
            public string key, uid, login, name, platform;
            public int race, sex;
            public bool male;
        }

        public class Message
        {
            public string from, to, sender, reciever, date, message;
        }

        public User[] users;
        public Message[] messages;

        public User[] Users() => users;

        public Message[] Messages() => messages;
    }
}
